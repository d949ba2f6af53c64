// Stand-in for the company framework (PriveLio): DataContainer<T>, one saved object per type,
// read from T's JSON file in the data folder on first use and written back by Save.
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class DataContainer<T> where T : class, new()
{
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
	static T data;

	static DataContainer()
	{
		Engine.Resetting += () => data = null;
	}

	static string File { get { return Path.Combine(Application.persistentDataPath, typeof(T).Name + ".json"); } }

	public static T Data
	{
		get
		{
			if (data == null)
				data = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<T>(System.IO.File.ReadAllText(File), options) : new T();
			return data;
		}
	}

	public static void Save()
	{
		System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Data, options));
	}
}
