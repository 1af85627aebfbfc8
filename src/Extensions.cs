/*
 * Extension helpers used across pages: fire-and-forget tasks, case-insensitive matching, labels
 * for VasType and time-of-day maths. The cart lookups compare a VasItem with the shared cart in
 * AppContext.
 */
using System;
using System.Threading.Tasks;
using Mellavio.Model;

public static class Extensions
{
    public static void Forget(this Task t)
    {
        // Empty so compiler stops warning about 
        // non-awaited Task objects.
    }

    /// <summary>
    /// Case-insensitive ordinal search; a null text gives false rather than throwing.
    /// </summary>
    public static bool ContainsString(this string text, string value) =>
        text != null && text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;

    /// <summary>
    /// Display labels differ from member names, for example NotDelivered shows as "Released For
    /// Delivery"; unlisted values give "Unknown".
    /// </summary>
    public static string PrintedName(this Mellavio.VasType type) =>
        type switch
        {
            Mellavio.VasType.Delivered => "Delivered",
            Mellavio.VasType.NotDelivered => "Released For Delivery",
            Mellavio.VasType.AtMellavio => "At Mellavio",
            Mellavio.VasType.AllItems => "All Items",
            Mellavio.VasType.ReleaseCart => "Release Cart",
            Mellavio.VasType.History => "History",
            _ => "Unknown",
        };

    public static int MillisecondsSinceMidnight(this DateTime date)
    {
        var midnight = date.Date;
        var delta = date - midnight;
        // At most about 86,400,000, which fits an int; for example 01:00:00.500 gives 3,600,500.
        return (int)delta.TotalMilliseconds;
    }

    public static int CurrentQuantity(this VasItem vasItem, Mellavio.VasType type)
    {
        int currentQuantity = 0;

        // Cart entries match on the Item field; Find returns the first match or null.
        var item = Mellavio.AppContext.Current.Cart.Items.Find(x => x.Item.Item == vasItem.Item);

        switch (type)
        {
            case Mellavio.VasType.AtMellavio:
                // With Quantity 10 and 3 already in the cart this gives 7; without a cart entry it
                // is the full Quantity.
                currentQuantity = item != null ? vasItem.Quantity - item.Quantity : vasItem.Quantity;
                break;
            case Mellavio.VasType.ReleaseCart:
                currentQuantity = item?.Quantity ?? 0;
                break;
            case Mellavio.VasType.AllItems:
                 currentQuantity = item != null ? vasItem.MellavioQuantity - item.Quantity : vasItem.MellavioQuantity;
                 break;
            default:
                currentQuantity = vasItem.Quantity;
                break;
        }

        return currentQuantity;
    }

    public static int CartQuantity(this VasItem vasItem)
    {
        int cartQuantity = 0;
        var item = CartItem(vasItem);
        if (item != null)
        {
            cartQuantity = item.Quantity;
        }

        return cartQuantity;
    }

    public static CartItem CartItem(this VasItem vasItem)
    {
        return Mellavio.AppContext.Current.Cart.Items.Find(x => x.Item.Item == vasItem.Item);
    }

    /// <summary>
    /// Removes one trailing occurrence only, ignoring case by default: "Report.PDF" with ".pdf"
    /// gives "Report". A null argument returns the input unchanged.
    /// </summary>
    public static string TrimEnd(this string input, string suffixToRemove, StringComparison comparisonType = StringComparison.CurrentCultureIgnoreCase)
    {
        if (input != null && suffixToRemove != null && input.EndsWith(suffixToRemove, comparisonType))
        {
            return input.Substring(0, input.Length - suffixToRemove.Length);
        }

        return input;
    }
}
