using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The flag tiers are the store's items whose Id starts with FLAGS_TIER_PREFIX, in Id order.
/// </summary>
public static class UnibillUtility
{
    public const string FLAGS_TIER_PREFIX = "flags.tier";

    private static IEnumerable<PurchasableItem> FlagTiers()
    {
        return Unibiller.AllPurchasableItems
            .Where(x => x.Id.StartsWith(FLAGS_TIER_PREFIX))
            .OrderBy(x => x.Id, StringComparer.Ordinal);
    }

    public static int OwnedFlagTiers()
    {
        return FlagTiers().Count(x => Unibiller.GetPurchaseCount(x) > 0);
    }

    /// <summary>
    /// The first tier not bought, or null when every tier is bought.
    /// </summary>
    public static PurchasableItem GetNextFlagsTier()
    {
        return FlagTiers().FirstOrDefault(x => Unibiller.GetPurchaseCount(x) == 0);
    }

    /// <summary>
    /// Empty for no item, as when every tier is bought.
    /// </summary>
    public static string ItemToPrice(PurchasableItem item)
    {
        return item == null ? string.Empty : item.localizedPriceString;
    }
}
