// Stand-in for the company framework (PriveLio): a plain stand-in for the billing service.
// Shop items come from the catalog file ShopCatalog.json that ships beside this file (copied to
// the output folder as PriveLio/ShopCatalog.json). Every purchase answers unpaid and grants
// nothing; only a test's own call to StoreService.TestHook_ApproveNextPurchase makes the next
// purchase pay. Nothing read from a file, a setting or the start changes that.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace PriveLio
{
	/// <summary>An item of the shop catalog and what buying it grants.</summary>
	public class ShopItem
	{
		/// <summary>One reward: count of the wallet item itemId.</summary>
		public class Package
		{
			public string itemId;
			public int count;
		}

		internal string id;
		internal string priceId;
		internal string price;
		public string name;
		public bool consumable;
		public Package[] rewards;

		/// <summary>The price as the store shows it; here, the catalog's.</summary>
		public string GetServerPrice()
		{
			return price;
		}
	}

	/// <summary>The shop items read from the catalog file.</summary>
	static class ShopCatalog
	{
		static List<ShopItem> items;

		static ShopCatalog()
		{
			Engine.Resetting += () => items = null;
		}

		internal static List<ShopItem> Items
		{
			get
			{
				if (items == null)
				{
					items = Read(Path.Combine(AppContext.BaseDirectory, "PriveLio", "ShopCatalog.json"));
				}
				return items;
			}
		}

		static List<ShopItem> Read(string file)
		{
			using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				return doc.RootElement.GetProperty("items").EnumerateArray().Select(e => new ShopItem
				{
					id = e.GetProperty("id").GetString(),
					priceId = e.GetProperty("priceId").GetString(),
					name = e.GetProperty("name").GetString(),
					price = e.GetProperty("price").GetString(),
					consumable = e.GetProperty("consumable").GetBoolean(),
					rewards = e.GetProperty("rewards").EnumerateArray()
						.Select(r => new ShopItem.Package { itemId = r.GetProperty("itemId").GetString(), count = r.GetProperty("count").GetInt32() })
						.ToArray(),
				}).ToList();
			}
		}
	}
}

namespace PriveLio.Context
{
	/// <summary>Looks up the catalog's shop items.</summary>
	public static class UncleBill
	{
		/// <summary>By the shop's own id (the store rows' object names), or null.</summary>
		public static ShopItem GetShopItemByID(string id)
		{
			return ShopCatalog.Items.FirstOrDefault(i => i.id == id);
		}

		/// <summary>By the store's product id (what a restore answers), or null.</summary>
		public static ShopItem GetShopItemByPriceID(string priceId)
		{
			return ShopCatalog.Items.FirstOrDefault(i => i.priceId == priceId);
		}
	}
}

namespace PriveLio.Store
{
	/// <summary>The billing facade: whether the player bought ad removal, the store page, restore.</summary>
	public static class UncleBill
	{
		/// <summary>Product ids of the non-consumables paid in this run (through the test hook only).</summary>
		static readonly List<string> paidNonConsumables = new List<string>();

		static UncleBill()
		{
			Engine.Resetting += () => paidNonConsumables.Clear();
		}

		/// <summary>True once the wallet holds "adfree" (ad removal bought).</summary>
		public static bool IsRich
		{
			get { return Wallet.GetItemCount("adfree") > 0; }
		}

		/// <summary>Opens the game's page in the store (to rate it); logged.</summary>
		public static void OpenStore(string appId = null, bool review = false)
		{
			Debug.Log("UncleBill: open store page" + (appId != null ? " " + appId : "") + (review ? " (review)" : ""));
		}

		/// <summary>Answers the product ids the store would restore: in the unpaid stand-in, none.</summary>
		public static void RestoreAllPurchases(Action<string[]> callback)
		{
			string[] found = paidNonConsumables.ToArray();
			Debug.Log("UncleBill: restore finds " + found.Length + " purchase(s)");
			if (callback != null)
			{
				callback(found);
			}
		}

		internal static void RecordPaid(ShopItem item)
		{
			if (!item.consumable && !paidNonConsumables.Contains(item.priceId))
			{
				paidNonConsumables.Add(item.priceId);
			}
		}
	}
}

/// <summary>Buys a shop item. The stand-in answers unpaid unless a test approved the purchase.</summary>
public static class StoreService
{
	static bool approveNext;

	static StoreService()
	{
		Engine.Resetting += () => approveNext = false;
	}

	/// <summary>Test hook: the next ProcessBuyItem pays (once). Only a test calls this.</summary>
	public static void TestHook_ApproveNextPurchase()
	{
		approveNext = true;
		Debug.Log("StoreService: test hook approves the next purchase");
	}

	/// <summary>
	/// Unpaid: calls back false and grants nothing. Paid (test hook): grants the item's rewards
	/// into the Wallet, then calls back true.
	/// </summary>
	public static void ProcessBuyItem(PriveLio.ShopItem item, Action<bool> callback)
	{
		bool paid = approveNext;
		approveNext = false;
		if (!paid)
		{
			Debug.Log("StoreService: purchase of " + item.id + " not paid (billing stand-in)");
		}
		else
		{
			Debug.Log("StoreService: purchase of " + item.id + " paid");
			PriveLio.Wallet.Gain(item, "purchase");
			PriveLio.Store.UncleBill.RecordPaid(item);
		}
		if (callback != null)
		{
			callback(paid);
		}
	}
}
