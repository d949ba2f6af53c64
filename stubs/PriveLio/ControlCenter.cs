// Stand-in for the company framework (PriveLio): a plain stand-in for the push-message server,
// ControlCenter. It delivers the messages found in ControlCenter.json in the data folder, once per
// start, at the first frame tick after someone subscribes to OnMessageArrived; UseMessage marks a
// message used in that file, so it is not delivered again, and grants its coins.
// The file is a JSON array: [ { "id": "welcome", "desc": "URL%20escaped%20text", "amount": 100 } ],
// a used message gets "used": true. No file, no messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class ControlCenter
{
	/// <summary>A message from the server: its text (URL-escaped) and the coins it brings.</summary>
	public class Msg
	{
		public string id;
		public string desc;
		public int amount;
	}

	static Action<Msg[]> handlers;
	static bool subscribed;
	static bool delivered;
	static readonly List<Msg> arrived = new List<Msg>();

	static ControlCenter()
	{
		Engine.Updated += Deliver;
		Engine.Resetting += () =>
		{
			handlers = null;
			subscribed = false;
			delivered = false;
			arrived.Clear();
		};
	}

	/// <summary>Raised once per start with the file's unused messages, if there are any.</summary>
	public static event Action<Msg[]> OnMessageArrived
	{
		add
		{
			handlers += value;
			subscribed = true;
		}
		remove
		{
			handlers -= value;
		}
	}

	/// <summary>True while delivered messages are waiting to be used.</summary>
	public static bool IsMessageArrived
	{
		get { return arrived.Count > 0; }
	}

	/// <summary>Marks the message used in the file (never delivered again) and grants its coins.</summary>
	public static void UseMessage(Msg msg)
	{
		if (msg == null || !arrived.Remove(msg))
		{
			Debug.LogWarning("ControlCenter: UseMessage of a message not delivered" + (msg != null ? " (" + msg.id + ")" : ""));
			return;
		}
		PriveLio.ControlCenter.MessageFile.MarkUsed(msg.id);
		Debug.Log("ControlCenter: message " + msg.id + " used");
		if (msg.amount > 0)
		{
			PriveLio.Wallet.Gain("coin", msg.amount, "push");
		}
	}

	static void Deliver()
	{
		if (!subscribed || delivered || handlers == null)
		{
			return;
		}
		delivered = true;
		Msg[] messages = PriveLio.ControlCenter.MessageFile.ReadUnused();
		if (messages.Length == 0)
		{
			return;
		}
		arrived.AddRange(messages);
		Debug.Log("ControlCenter: " + messages.Length + " message(s) arrived");
		handlers(messages);
	}
}

namespace PriveLio.ControlCenter
{
	/// <summary>The message file, ControlCenter.json in the data folder.</summary>
	static class MessageFile
	{
		class Entry
		{
			public string id { get; set; }
			public string desc { get; set; }
			public int amount { get; set; }
			public bool used { get; set; }
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "ControlCenter.json"); }
		}

		static List<Entry> Read()
		{
			if (!File.Exists(FilePath))
			{
				return new List<Entry>();
			}
			try
			{
				var list = JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(FilePath)) ?? new List<Entry>();
				list.RemoveAll(e => e == null);
				for (int i = 0; i < list.Count; i++)
				{
					if (string.IsNullOrEmpty(list[i].id))
					{
						list[i].id = "msg" + i;
					}
				}
				return list;
			}
			catch (Exception e)
			{
				Debug.LogError("ControlCenter: cannot read " + FilePath + ": " + e.Message);
				return null;
			}
		}

		internal static global::ControlCenter.Msg[] ReadUnused()
		{
			var list = Read() ?? new List<Entry>();
			return list.Where(e => !e.used)
				.Select(e => new global::ControlCenter.Msg { id = e.id, desc = e.desc ?? "", amount = e.amount })
				.ToArray();
		}

		internal static void MarkUsed(string id)
		{
			var list = Read();
			if (list == null)
			{
				return;
			}
			foreach (var e in list.Where(e => e.id == id))
			{
				e.used = true;
			}
			File.WriteAllText(FilePath, JsonSerializer.Serialize(list, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
