/*
 * Connects purchases to a Java plugin through Unity's JNI wrappers and copies each item's owned
 * count into PlayerPrefs. Update creates the Java object lazily, choosing the Amazon or Google
 * Play class from Middleware.GetAppStore. After that, each Update asks the plugin for every item's
 * inventory and stores it under the item id. Counts read from this class come from those stored
 * values, so they can lag the plugin by up to one Update.
 */
using UnityEngine;

public class InAppPurchaseManager_Android : InAppPurchaseManager
{
    AndroidJavaClass m_UnityPlayerClass;
    AndroidJavaObject m_UnityActivity;
    AndroidJavaObject m_InAppPlugin;
    InAppPurchaseItemData[] m_Items;

    public InAppPurchaseManager_Android()
        : base()
    {
    }
    

    override public void Update()
    {
        CheckInitialised();
        UpdatePurchasedItems();
    }

    override public int CountPendingTransactions()
    {
        return 0;
    }

    /// <summary>
    /// Runs on every Update until the plugin exists. With an unsupported store it logs and returns,
    /// so the check and the error repeat on each call.
    /// </summary>
    void CheckInitialised()
    {
        if (m_InAppPlugin == null)
        {
            Middleware.Log("Creating unity->java iap interface");
            m_UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            Middleware.Log("Creating unity->java iap interface(1)");
            m_UnityActivity = m_UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            Middleware.Log("Creating unity->java iap interface(2)");
            
            string interfaceClassPath = null;

            if (Middleware.GetAppStore() == AppStore.Amazon)
                interfaceClassPath = "com.priralin.inapp.amazon.Plugin";
            else
            if (Middleware.GetAppStore() == AppStore.GooglePlay)
                interfaceClassPath = "com.priralin.inapp.google.Plugin";
            else
            {
                Middleware.LogError("Unsupported store!");
                return;
            }

            m_InAppPlugin = new AndroidJavaObject(interfaceClassPath, m_UnityActivity);
            Middleware.Log("Creating unity->java iap interface(3)");

            if (m_InAppPlugin != null)
            {
                Middleware.Log("Unity->java iap interface created successfully.");
            }
        }
    }
	
	
	
	/// <summary>
	/// Clearing the reference means the next Update creates a new plugin.
	/// </summary>
	override public void Shutdown()
	{
		if (m_InAppPlugin != null)
		{
			m_InAppPlugin.Call("Shutdown");
			m_InAppPlugin = null;
		}		
	}
	
	/// <summary>
	/// InitWithItems must have run before the plugin exists, because m_Items is read directly. The
	/// stored count, 0 when missing, is passed to GetInventory and replaced by whatever it returns.
	/// </summary>
	void UpdatePurchasedItems()
	{
		if (m_InAppPlugin != null)
		{
			for (int i=0; i<m_Items.Length; i++)
			{
				int previousValue = PlayerPrefs.GetInt(m_Items[i].itemId);
				int latestValue = m_InAppPlugin.Call<int>("GetInventory", m_Items[i].itemId, previousValue);
				
				PlayerPrefs.SetInt(m_Items[i].itemId, latestValue);
			}
		}
	}

    override public void Pause()
    {
        if (m_InAppPlugin != null)
        {
            m_InAppPlugin.Call("Pause");
        }
        Middleware.Log("InApp plugin paused");
    }

    override public void Resume()
    {
        if (m_InAppPlugin != null)
        {
            m_InAppPlugin.Call("Resume");
        }
        Middleware.Log("InApp plugin resumed");
    }

    override public void InitWithItems(InAppPurchaseItemData[] itemIdList)
    {
        if (itemIdList != null)
        {
            m_Items = new InAppPurchaseItemData[itemIdList.Length];
            for (int i = 0; i < itemIdList.Length; i++)
            {
                m_Items[i] = new InAppPurchaseItemData(itemIdList[i]);
            }
        }
    }

    override public int GetAvailableItemCount()
    {
        return m_Items.Length;
    }

    override public InAppPurchaseItemData GetAvailableItemData(int n)
    {
        if (n < m_Items.Length)
        {
            return m_Items[n];
        }
        return null;
    }

    /// <summary>
    /// Returns true as soon as the plugin exists and the call is made. The new count appears only
    /// after a later Update reads the inventory.
    /// </summary>
    override public bool RequestPurchase(string itemId)
    {
        if (m_InAppPlugin != null)
        {
            Middleware.Log("RequestPurchase place 2");
            m_InAppPlugin.Call("BuyItem", itemId);
            return true;
        }
        return false;
    }

    override public void RestorePurchases()
    {

    }
	
	override public int GetPurchasedQuantity(string itemId)
	{
		return PlayerPrefs.GetInt(itemId, 0);
	}
	
	override public int GetTotalNumberOfPurchasedItems()
	{
		int n = 0;
		for (int i=0; i<m_Items.Length; i++)
		{
			n += GetPurchasedQuantity(m_Items[i].itemId);
		}
		return n;
	}
}
