/*
 * Defines the in-app purchase API and returns one shared implementation, chosen by platform on
 * first use: Android, iOS, or a simulated store everywhere else. Game code calls Get, then
 * InitWithItems, then calls Update regularly. Pause, Resume and Shutdown follow the app lifecycle.
 */
using UnityEngine;

public abstract class InAppPurchaseManager
{
    public abstract void InitWithItems(InAppPurchaseItemData[] itemIdList);
    public abstract int GetAvailableItemCount();
    public abstract InAppPurchaseItemData GetAvailableItemData(int n);
    public abstract bool RequestPurchase(string itemId);
    public abstract void RestorePurchases();
    public abstract int GetPurchasedQuantity(string itemId);
    public abstract int GetTotalNumberOfPurchasedItems();
    public abstract void Update();
    public abstract void Shutdown();
    public abstract void Pause();
    public abstract void Resume();
    public abstract int CountPendingTransactions();

    protected InAppPurchaseManager()
    {
    }

    private static InAppPurchaseManager s_InAppPurchase = null;

    /// <summary>
    /// Searches linearly through the index-based overrides. Returns null when no item matches,
    /// which includes any time an implementation reports zero available items.
    /// </summary>
    public InAppPurchaseItemData GetAvailableItemData(string id)
    {
        for (int i = 0; i < GetAvailableItemCount(); i++)
        {
            InAppPurchaseItemData d = GetAvailableItemData(i);
            if (d.itemId == id)
            {
                return d;
            }
        }
        return null;
    }

    /// <summary>
    /// The instance is created lazily and cached, so the platform check runs only on the first
    /// call.
    /// </summary>
    public static InAppPurchaseManager Get()
    {
        if (s_InAppPurchase == null)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                s_InAppPurchase = new InAppPurchaseManager_Android();
                Middleware.Log("iOS In-App Purchase instantiated");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                s_InAppPurchase = new InAppPurchaseManager_iOS();
                Middleware.Log("iOS In-App Purchase instantiated");
            }
            else
            {
                s_InAppPurchase = new InAppPurchaseManager_UnityPlayer();
                Middleware.Log("Unity player (Placeholder) In-App Purchase instantiated");
            }
        }
        return s_InAppPurchase;
    }
}
