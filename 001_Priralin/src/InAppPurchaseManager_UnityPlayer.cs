/*
 * Simulates a store for editor and desktop play. Items appear only after a random 5 to 15 seconds
 * since startup. Purchase requests are queued and granted one at a time by a countdown in Update.
 * Granted counts persist in PlayerPrefs under numbered keys built from playerPrefsPrefix, each
 * holding "itemId;count". The keys run from 0 upward without gaps, and every reader finds the end
 * by the first missing key.
 */
using UnityEngine;
using System.Collections.Generic;

public class InAppPurchaseManager_UnityPlayer : InAppPurchaseManager
{
    InAppPurchaseItemData[] itemList;
    float timer;
    string playerPrefsPrefix = "_____fgciap_";
    List<string> requestedIaps = new List<string>();
    float randomInitDelay = Random.Range(5f, 15f);

    public InAppPurchaseManager_UnityPlayer()
        : base()
    {
    }

    override public void InitWithItems(InAppPurchaseItemData[] items)
    {
        if (items != null)
        {
            itemList = new InAppPurchaseItemData[items.Length];
            int i = 0;
            foreach (InAppPurchaseItemData d in items)
            {
                itemList[i] = new InAppPurchaseItemData(d);
                i++;
            }
        }
        else
        {
            Debug.LogError("items is null!");
        }
    }

    /// <summary>
    /// Compares against real time since startup, so the delay also counts time before this object
    /// was created.
    /// </summary>
    bool IsAvailable()
    {
        if (Time.realtimeSinceStartup > randomInitDelay)
        {
            return true;
        }
        return false;
    }

    override public int GetAvailableItemCount()
    {
        if (IsAvailable())
        {
            return itemList.Length;
        }
        return 0;
    }

    override public InAppPurchaseItemData GetAvailableItemData(int n)
    {
        if (IsAvailable())
        {
            if (n < itemList.Length)
            {
                return itemList[n];
            }
        }
        return null;
    }

    /// <summary>
    /// Logs, but still queues, when the store is not yet visible. A non-empty id is queued and the
    /// countdown is reset to 5 seconds, which also delays any grant already pending. The return is
    /// always true.
    /// </summary>
    override public bool RequestPurchase(string itemId)
    {
        if (!IsAvailable())
        {
            Debug.LogError("How did you get here? Investigate.");
        }

        if (itemId != null)
        {
            if (itemId.Length > 0)
            {
                timer = 5f;
                requestedIaps.Add(itemId);
            }
        }

        return true;
    }

    override public void RestorePurchases()
    {
        Debug.Log("RestorePurchases()");
    }

    /// <summary>
    /// Scans numbered keys up to the first missing one. A malformed entry is logged and skipped.
    /// </summary>
    override public int GetPurchasedQuantity(string itemId)
    {
        for (int i = 0; PlayerPrefs.HasKey(playerPrefsPrefix + i); i++)
        {
            string valueString = PlayerPrefs.GetString(playerPrefsPrefix + i);
            string[] items = valueString.Split(";"[0]);

            if (items.Length != 2)
            {
                Debug.LogError("items.Length != 2");
            }
            else
            {
                if (items[0].CompareTo(itemId) == 0)
                {
                    int value = int.Parse(items[1]);
                    return value;
                }
            }
        }
        return 0;
    }

    override public int GetTotalNumberOfPurchasedItems()
    {
        int n = 0;

        for (int i = 0; PlayerPrefs.HasKey(playerPrefsPrefix + i); i++)
        {
            string valueString = PlayerPrefs.GetString(playerPrefsPrefix + i);
            string[] items = valueString.Split(";"[0]);

            if (items.Length != 2)
            {
                Debug.LogError("items.Length != 2");
            }
            else
            {
                int value = int.Parse(items[1]);
                n += value;
            }
        }

        return n;
    }

    override public int CountPendingTransactions()
    {
        return requestedIaps.Count;
    }

    /// <summary>
    /// Writes count+1 at the item's entry, or count 1 at the first free index when there is no
    /// entry. With 0 = "gems;2" and 1 = "coins;1", granting gems stores "gems;3" at 0 and granting
    /// lives stores "lives;1" at 2. A malformed entry makes it return false with nothing written.
    /// </summary>
    bool GrandIAP(string itemId)
    {
        int i;
        int value = 0;
        for (i = 0; PlayerPrefs.HasKey(playerPrefsPrefix + i); i++)
        {
            string valueString = PlayerPrefs.GetString(playerPrefsPrefix + i);
            string[] items = valueString.Split(";"[0]);

            if (items.Length != 2)
            {
                Debug.LogError("items.Length != 2");
                return false;
            }
            else
            {
                if (items[0].CompareTo(itemId) == 0)
                {
                    value = int.Parse(items[1]);
                    break;
                }
            }
        }

        PlayerPrefs.SetString(playerPrefsPrefix + i, itemId + ";" + (value+1));
        return true;
    }

    /// <summary>
    /// Grants the most recently requested item first, then waits 4 seconds for each one still
    /// queued.
    /// </summary>
    override public void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                if (requestedIaps.Count > 0)
                {
                    GrandIAP(requestedIaps[requestedIaps.Count - 1]);
                    requestedIaps.RemoveAt(requestedIaps.Count - 1);

                    if (requestedIaps.Count > 0)
                    {
                        timer = 4;
                    }
                }
            }
        }
    }
	
	override public void Shutdown() {}
	override public void Pause(){}
	override public void Resume(){}
}
