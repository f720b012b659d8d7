// Stand-in for the Soomla Unity store SDK (v1): store assets, in-memory item balances, market purchases that go unpaid unless a test approves them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla
{
    public abstract class VirtualItem
    {
        public string Name;
        public string Description;
        public string ItemId;

        protected VirtualItem(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId)
        {
        }
    }

    public abstract class PurchaseType
    {
    }

    public class PurchaseWithMarket : PurchaseType
    {
        public string ProductId;
        public double Price;

        public PurchaseWithMarket(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }
    }

    public class NonConsumableItem : PurchasableVirtualItem
    {
        public NonConsumableItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class VirtualCategory
    {
    }

    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
        NonConsumableItem[] GetNonConsumableItems();
    }

    public class VirtualItemNotFoundException : Exception
    {
        public VirtualItemNotFoundException(string itemId) : base("Virtual item was not found: " + itemId)
        {
        }
    }

    public static class Events
    {
        public static event Action<PurchasableVirtualItem> OnItemPurchased;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
        public static event Action<bool> OnRestoreTransactions;
        public static event Action<string> OnUnexpectedErrorInStore;

        internal static void ItemPurchased(PurchasableVirtualItem item) { OnItemPurchased?.Invoke(item); }
        internal static void MarketPurchaseCancelled(PurchasableVirtualItem item) { OnMarketPurchaseCancelled?.Invoke(item); }
        internal static void RestoreTransactions(bool success) { OnRestoreTransactions?.Invoke(success); }
    }

    public static class StoreController
    {
        // Stand-in only, for tests: when true the market approves every purchase. Default false;
        // nothing in the game or the player sets it.
        public static bool TestApprovesPurchases;

        internal static IStoreAssets Assets;

        /// <summary>
        /// Only keeps the reference for the lookups in Find: nothing is stored or checked against
        /// GetVersion, and the currencies and categories are never read. The Soomla SDK saves the
        /// assets and starts its market billing here.
        /// </summary>
        public static void Initialize(IStoreAssets storeAssets)
        {
            Assets = storeAssets;
        }

        // Nothing was bought from a market account here, so there is nothing to restore.
        public static void RestoreTransactions()
        {
            Engine.Post(() => Events.RestoreTransactions(true));
        }

        internal static PurchasableVirtualItem Find(string itemId)
        {
            if (Assets != null)
            {
                foreach (VirtualCurrencyPack pack in Assets.GetCurrencyPacks())
                {
                    if (pack.ItemId == itemId) return pack;
                }
                foreach (NonConsumableItem item in Assets.GetNonConsumableItems())
                {
                    if (item.ItemId == itemId) return item;
                }
                foreach (VirtualGood good in Assets.GetGoods())
                {
                    if (good.ItemId == itemId) return good;
                }
            }
            throw new VirtualItemNotFoundException(itemId);
        }
    }

    public static class StoreInventory
    {
        internal static readonly Dictionary<string, int> Balances = new Dictionary<string, int>();

        public static void BuyItem(string itemId)
        {
            PurchasableVirtualItem item = StoreController.Find(itemId);
            bool approved = StoreController.TestApprovesPurchases;
            Debug.Log("Soomla BuyItem " + itemId + (approved ? ": approved by the test" : ": not paid"));
            Engine.Post(() =>
            {
                if (!approved)
                {
                    Events.MarketPurchaseCancelled(item);
                    return;
                }
                VirtualCurrencyPack pack = item as VirtualCurrencyPack;
                if (pack != null)
                {
                    GiveItem(pack.CurrencyItemId, pack.CurrencyAmount);
                }
                else
                {
                    // Non-consumables and goods alike are set to 1 rather than added to, so a good
                    // bought twice still reads 1. Soomla adds to the balance of a single-use good
                    // on each purchase.
                    Balances[item.ItemId] = 1;
                }
                Events.ItemPurchased(item);
            });
        }

        public static int GetItemBalance(string itemId)
        {
            int balance;
            Balances.TryGetValue(itemId, out balance);
            return balance;
        }

        public static void GiveItem(string itemId, int amount)
        {
            Balances[itemId] = GetItemBalance(itemId) + amount;
        }

        public static void TakeItem(string itemId, int amount)
        {
            Balances[itemId] = Math.Max(0, GetItemBalance(itemId) - amount);
        }
    }
}
