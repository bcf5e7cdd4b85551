/*
 * Passes purchase calls to native functions linked into the iOS player, converting between C#
 * objects and delimited strings at the boundary. The native side owns the product list, purchases
 * and pending transactions, so the per-frame and lifecycle methods are empty here.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class InAppPurchaseManager_iOS : InAppPurchaseManager
{
    public InAppPurchaseManager_iOS()
        : base()
    {
    }

    [DllImport("__Internal")]
    public static extern bool _InitWithItems(string itemList);
    /// <summary>
    /// Joins the item ids with ';', so ids "a", "b" and "c" become "a;b;c". Only the ids are
    /// passed, and an empty result is logged but still sent.
    /// </summary>
    public override void InitWithItems(InAppPurchaseItemData[] itemList)
    {
        if (itemList != null)
        {
            string s = string.Empty;
            foreach (InAppPurchaseItemData d in itemList)
            {
                if (s.Length != 0)
                {
                    s += ";" + d.itemId;
                }
                else
                {
                    s = d.itemId;
                }
            }
            if (s.Length == 0)
            {
                Middleware.LogError("s.Length == 0!");
            }
            _InitWithItems(s);
        }
        else
        {
            Middleware.LogError("itemList is null!");
        }
    }

    [DllImport("__Internal")]
    public static extern int _GetAvailableItemCount();
    public override int GetAvailableItemCount()
    {
        return _GetAvailableItemCount();
    }

    [DllImport("__Internal")]
    public static extern string _GetAvailableItemData(int n);
    /// <summary>
    /// Expects exactly five '|'-separated fields in the order id, title, price, currency,
    /// description, which differs from the constructor's order. Any other field count logs and
    /// returns null, and so does a null string from native code.
    /// </summary>
    public override InAppPurchaseItemData GetAvailableItemData(int n)
    {
        string s = _GetAvailableItemData(n);

        if (s != null)
        {
            string[] p = s.Split("|"[0]);
            if (p.Length != 5)
            {
                Middleware.LogError("GetAvailableItemData: s.Length != 5");
                return null;
            }
            return new InAppPurchaseItemData() {
                itemId = p[0], title = p[1], price = p[2], currency = p[3], description = p[4] };
        }

        return null;
    }
    

    [DllImport("__Internal")]
    public static extern bool _RequestPurchase(string itemId, int quantity);
    /// <summary>
    /// Always asks for a quantity of 1.
    /// </summary>
    public override bool RequestPurchase(string itemId)
    {
        return _RequestPurchase(itemId, 1);
    }

    [DllImport("__Internal")]
    public static extern void _RestorePurchases();
    public override void RestorePurchases()
    {
        _RestorePurchases();
    }

    [DllImport("__Internal")]
    public static extern int _GetPurchasedQuantity(string itemId);
    /// <summary>
    /// Counts come from native code on each call, with no caching here.
    /// </summary>
    public override int GetPurchasedQuantity(string itemId)
    {
        return _GetPurchasedQuantity(itemId);
    }

    [DllImport("__Internal")]
    public static extern int _GetTotalNumberOfPurchasedItems();
    public override int GetTotalNumberOfPurchasedItems()
    {
        return _GetTotalNumberOfPurchasedItems();
    }

    [DllImport("__Internal")]
    public static extern int _CountPendingTransactions();
    public override int CountPendingTransactions()
    {
        return _CountPendingTransactions();
    }

    public override void Update()
    {
    }
    public override void Shutdown()
    {
    }
    public override void Pause()
    {
    }
    public override void Resume()
    {
    }
}
