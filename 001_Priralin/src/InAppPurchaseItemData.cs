/*
 * Holds the store-facing fields of one purchasable item as plain strings, with price and currency
 * kept as text.
 */
using UnityEngine;

public class InAppPurchaseItemData
{
    public string itemId;
    public string title;
    public string description;
    public string price;
    public string currency;

    public InAppPurchaseItemData()
    {
    }

    /// <summary>
    /// A field-by-field copy, used by the managers so they keep their own item objects. A null
    /// argument throws NullReferenceException.
    /// </summary>
    public InAppPurchaseItemData(InAppPurchaseItemData other)
    {
        itemId = other.itemId;
        title = other.title;
        description = other.description;
        price = other.price;
        currency = other.currency;
    }

    public InAppPurchaseItemData(string itemId, string title, string description, string price, string currency)
    {
        this.itemId = itemId;
        this.title = title;
        this.description = description;
        this.price = price;
        this.currency = currency;
    }

    public override string ToString()
    {
        string s = "itemId=" + itemId + " title=" + title + " description=" + description + " price=" + price + " currency=" + currency;
        return s;
    }
}
