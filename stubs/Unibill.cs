// Stand-in for the Unibill billing library and the store behind it. The catalogue is
// UnibillCatalogue.txt beside the build, one item a line: its id and its price. The store answers
// unpaid: a purchase fails, unless a test's own call has set acceptPayment. Nothing else sets it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class PurchasableItem
{
    public string Id { get; private set; }

    public string localizedPriceString { get; private set; }

    internal PurchasableItem(string id, string price)
    {
        Id = id;
        localizedPriceString = price;
    }
}

public static class Unibiller
{
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem> onPurchaseFailed;

    /// <summary>For tests alone.</summary>
    public static bool acceptPayment;

    private static PurchasableItem[] items = new PurchasableItem[0];
    private static readonly Dictionary<string, int> purchases = new Dictionary<string, int>();

    public static PurchasableItem[] AllPurchasableItems { get { return items; } }

    /// <summary>Reads the catalogue. The store holds no purchase yet.</summary>
    public static void Initialise()
    {
        items = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "UnibillCatalogue.txt"))
            .Where(line => line.Trim().Length > 0)
            .Select(line => line.Split(' '))
            .Select(fields => new PurchasableItem(fields[0], fields[1]))
            .ToArray();
        purchases.Clear();
    }

    public static int GetPurchaseCount(PurchasableItem item)
    {
        int count;
        purchases.TryGetValue(item.Id, out count);
        return count;
    }

    public static void initiatePurchase(PurchasableItem item)
    {
        if (!acceptPayment)
        {
            Debug.Log(string.Format("Store: {0} was not paid for", item.Id));
            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(item);
            }
            return;
        }

        purchases[item.Id] = GetPurchaseCount(item) + 1;
        Debug.Log(string.Format("Store: {0} bought", item.Id));
        if (onPurchaseComplete != null)
        {
            onPurchaseComplete(item);
        }
    }
}
