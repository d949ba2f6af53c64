// Stand-in for the company framework (PriveLio): the Wallet, the player's items (coin, coin2x,
// adfree, ...) kept as counts in Wallet.json in the data folder, and InventoryItem, one held item.
// The items only a store purchase grants (coin2x, adfree) are not read back from the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace PriveLio
{
	/// <summary>One item the player holds and how many.</summary>
	public class InventoryItem
	{
		public string id;
		public int count;
	}

	public static class Wallet
	{
		/// <summary>Called after every change with the item and its new count.</summary>
		public static Action<InventoryItem, int> itemChangedCallback;

		static Dictionary<string, InventoryItem> items;

		static Wallet()
		{
			Engine.Resetting += () =>
			{
				items = null;
				itemChangedCallback = null;
			};
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "Wallet.json"); }
		}

		/// <summary>Read from the file on first use (and again after Engine.Reset), but for the store-only items.</summary>
		static Dictionary<string, InventoryItem> Items
		{
			get
			{
				if (items == null)
				{
					items = new Dictionary<string, InventoryItem>();
					if (File.Exists(FilePath))
					{
						try
						{
							var counts = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath));
							if (counts != null)
							{
								// What only a store purchase grants (a non-consumable) holds for the run that paid for it.
								foreach (var pair in counts.Where(p => !ShopCatalog.Items.Any(s => !s.consumable && s.rewards.Any(r => r.itemId == p.Key))))
								{
									items[pair.Key] = new InventoryItem { id = pair.Key, count = pair.Value };
								}
							}
						}
						catch (Exception e)
						{
							Debug.LogError("Wallet: cannot read " + FilePath + ": " + e.Message);
						}
					}
				}
				return items;
			}
		}

		static void Save()
		{
			var counts = new SortedDictionary<string, int>();
			foreach (var item in Items.Values)
			{
				counts[item.id] = item.count;
			}
			File.WriteAllText(FilePath, JsonSerializer.Serialize(counts, new JsonSerializerOptions { WriteIndented = true }));
		}

		/// <summary>The item held under that id, or null when the player never had one.</summary>
		public static InventoryItem Get(string itemId)
		{
			InventoryItem item;
			return itemId != null && Items.TryGetValue(itemId, out item) ? item : null;
		}

		public static int GetItemCount(string itemId)
		{
			InventoryItem item = Get(itemId);
			return item == null ? 0 : item.count;
		}

		/// <summary>Adds delta (negative to spend).</summary>
		public static void Gain(string itemId, int delta, string reason)
		{
			if (delta == 0)
			{
				return;
			}
			InventoryItem item = Get(itemId);
			int before = item == null ? 0 : item.count;
			if (item == null)
			{
				item = new InventoryItem { id = itemId };
				Items[itemId] = item;
			}
			item.count = before + delta;
			Save();
			Debug.Log(string.Format("Wallet: {0} {1:+#;-#} ({2}) -> {3}", itemId, delta, reason, item.count));
			if (itemChangedCallback != null)
			{
				itemChangedCallback(item, item.count);
			}
		}

		/// <summary>Grants every reward package of a shop item.</summary>
		public static void Gain(ShopItem shopItem, string reason)
		{
			if (shopItem == null || shopItem.rewards == null)
			{
				Debug.LogError("Wallet.Gain: no shop item (" + reason + ")");
				return;
			}
			foreach (var package in shopItem.rewards)
			{
				Gain(package.itemId, package.count, reason);
			}
		}

		/// <summary>Moves the old PlayerPrefs int "wallet_balance" into that item and deletes the key.</summary>
		public static void MigrationFromBalanceToInventory(string itemId)
		{
			const string balanceKey = "wallet_balance";
			if (!PlayerPrefs.HasKey(balanceKey))
			{
				return;
			}
			int balance = PlayerPrefs.GetInt(balanceKey, 0);
			Debug.Log("Wallet: migrating balance " + balance + " into " + itemId);
			if (balance > 0)
			{
				Gain(itemId, balance, "migration");
			}
			PlayerPrefs.DeleteKey(balanceKey);
			PlayerPrefs.Save();
		}
	}
}
