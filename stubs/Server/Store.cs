// Stand-in for the app's job-management back end: the in-memory store, loaded from the JSON data
// file. JSON names follow the app's models (src/Model, src/OrderDetail.cs), so most records are
// answered as they are stored. Dates are Julian ints: 1000 * (year - 1900) + day of year.
using Newtonsoft.Json;

namespace Mellavio.Server;

public class Store
{
    [JsonProperty("next_order_number")] public int NextOrderNumber { get; set; } = 90001;
    [JsonProperty("versions")] public List<VersionSummary> Versions { get; set; } = new();
    [JsonProperty("users")] public List<User> Users { get; set; } = new();
    [JsonProperty("accounts")] public List<Account> Accounts { get; set; } = new();

    /// <summary>Sign-in tokens; a test may set Expires to the past to expire one.</summary>
    [JsonIgnore] public Dictionary<string, Session> Sessions { get; } = new();
    [JsonIgnore] public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(12);
    /// <summary>Every request runs under this lock; take it too when touching the store from a test.</summary>
    [JsonIgnore] public object Sync { get; } = new();

    public static Store Load(string path) =>
        JsonConvert.DeserializeObject<Store>(File.ReadAllText(path))
        ?? throw new InvalidDataException("Empty data file: " + path);

    public User? FindUser(string? name) =>
        Users.FirstOrDefault(u => string.Equals(u.UserName, name?.Trim(), StringComparison.OrdinalIgnoreCase));

    public Account? FindAccount(int number) => Accounts.FirstOrDefault(a => a.Number == number);

    /// <summary>The user's own accounts and everything under them (C -> CJ, E -> C -> CJ).</summary>
    public List<Account> Reachable(User user)
    {
        var seen = new List<Account>();
        var todo = new Queue<int>(user.Accounts);
        while (todo.Count > 0)
        {
            var acct = FindAccount(todo.Dequeue());
            if (acct == null || seen.Contains(acct)) continue;
            seen.Add(acct);
            foreach (var child in acct.Children) todo.Enqueue(child);
        }
        return seen;
    }

    public static int Julian(DateTime d) => 1000 * (d.Year - 1900) + d.DayOfYear;
}

public class Session
{
    public string Token { get; set; } = "";
    public string UserName { get; set; } = "";
    public DateTime Expires { get; set; }
}

public class VersionSummary
{
    [JsonProperty("application")] public string Application { get; set; } = "";
    [JsonProperty("ios_latest_build")] public int IosLatestBuild { get; set; }
    [JsonProperty("ios_build_cutoff")] public int IosBuildCutoff { get; set; }
    [JsonProperty("ios_store_url")] public string? IosStoreUrl { get; set; }
    [JsonProperty("android_latest_build")] public int AndroidLatestBuild { get; set; }
    [JsonProperty("android_build_cutoff")] public int AndroidBuildCutoff { get; set; }
    [JsonProperty("android_store_url")] public string? AndroidStoreUrl { get; set; }
    [JsonProperty("notes")] public string? Notes { get; set; }
}

public class User
{
    [JsonProperty("user_name")] public string UserName { get; set; } = "";
    [JsonProperty("password")] public string Password { get; set; } = "";
    [JsonProperty("customer_name")] public string? CustomerName { get; set; }
    [JsonProperty("customer_internal_id")] public long CustomerInternalId { get; set; }
    [JsonProperty("user_full_name")] public string? FullName { get; set; }
    [JsonProperty("user_email")] public string? Email { get; set; }
    [JsonProperty("user_phone")] public string? Phone { get; set; }
    [JsonProperty("user_security_level")] public long SecurityLevel { get; set; }
    [JsonProperty("user_config")] public UserConfig Config { get; set; } = new();
    /// <summary>Top-level account numbers, as EPGetAccountList answers them unfiltered.</summary>
    [JsonProperty("accounts")] public List<int> Accounts { get; set; } = new();
}

public class UserConfig
{
    [JsonProperty("allow_BOM")] public bool AllowBom { get; set; }
    [JsonProperty("allow_BOM_release")] public bool AllowBomRelease { get; set; }
    [JsonProperty("allow_VAS")] public bool AllowVas { get; set; }
    [JsonProperty("allow_VAS_release")] public bool AllowVasRelease { get; set; }
    [JsonProperty("allow_VAS_cart")] public bool AllowVasCart { get; set; }
}

public class Account
{
    [JsonProperty("account_number")] public int Number { get; set; }
    [JsonProperty("account_name")] public string Name { get; set; } = "";
    /// <summary>"C" parent, "E" employee, "CJ" job account.</summary>
    [JsonProperty("account_type")] public string Type { get; set; } = "CJ";
    [JsonProperty("allow_BOM")] public bool AllowBom { get; set; }
    [JsonProperty("allow_BOM_release")] public bool AllowBomRelease { get; set; }
    [JsonProperty("allow_VAS")] public bool AllowVas { get; set; }
    [JsonProperty("allow_VAS_release")] public bool AllowVasRelease { get; set; }
    /// <summary>Accounts under this one: a "C" account's job accounts, an "E" account's customers.</summary>
    [JsonProperty("accounts")] public List<int> Children { get; set; } = new();
    [JsonProperty("orders")] public List<OrderLine> Orders { get; set; } = new();
    [JsonProperty("vas_items")] public List<VasStock> VasItems { get; set; } = new();
    [JsonProperty("vas_history")] public List<VasRelease> VasHistory { get; set; } = new();
    [JsonProperty("ship_tos")] public List<ShipTo> ShipTos { get; set; } = new();
    [JsonProperty("bom_materials")] public List<BomMaterial> BomMaterials { get; set; } = new();
    [JsonProperty("bom_history")] public List<BomHistoryEntry> BomHistory { get; set; } = new();
}

/// <summary>One order line; Status "1" Late, "2" Schedule, "3" Shipped, "4" Credits; MatType "1" Gear, "2" Lighting, "3" Misc.</summary>
public class OrderLine
{
    [JsonProperty("Sequence")] public int Sequence { get; set; }
    [JsonProperty("Item")] public string? Item { get; set; }
    [JsonProperty("Description")] public string? Description { get; set; }
    [JsonProperty("Quantity")] public int Quantity { get; set; }
    [JsonProperty("Mark")] public string? Mark { get; set; }
    [JsonProperty("Supplier")] public string? Supplier { get; set; }
    [JsonProperty("ShipDate")] public int ShipDate { get; set; }
    [JsonProperty("ManShipDate")] public int ManShipDate { get; set; }
    [JsonProperty("PromisedShipDate")] public int PromisedShipDate { get; set; }
    [JsonProperty("CarrierName")] public string? CarrierName { get; set; }
    [JsonProperty("TrackingNumber")] public string? TrackingNumber { get; set; }
    [JsonProperty("TrackingURL")] public string? TrackingUrl { get; set; }
    [JsonProperty("Hold")] public string? Hold { get; set; }
    [JsonProperty("InvoiceNumber")] public string InvoiceNumber { get; set; } = "0";
    [JsonProperty("InvoiceURL")] public string? InvoiceUrl { get; set; }
    [JsonProperty("PONumber")] public string? PONumber { get; set; }
    [JsonProperty("DOCO")] public string? Doco { get; set; }
    [JsonProperty("DCTO")] public string? Dcto { get; set; }
    [JsonProperty("Status")] public string Status { get; set; } = "2";
    [JsonProperty("MatType")] public string MatType { get; set; } = "1";
    [JsonProperty("L2CommCode")] public string? L2CommCode { get; set; }
    [JsonProperty("L2CommCodeDesc")] public string? L2CommCodeDesc { get; set; }
    [JsonProperty("Notes")] public string? Notes { get; set; }
    [JsonProperty("Original_Quantity")] public int OriginalQuantity { get; set; }

    [JsonIgnore] public bool IsLate => Status == "1";
}

/// <summary>A VAS item and its quantities; each VAS list is computed from these.</summary>
public class VasStock
{
    [JsonProperty("Type")] public string? Type { get; set; }
    [JsonProperty("Item")] public string Item { get; set; } = "";
    [JsonProperty("Description")] public string? Description { get; set; }
    [JsonProperty("Note")] public string? Note { get; set; }
    [JsonProperty("po_number")] public string? PoNumber { get; set; }
    [JsonProperty("mellavio_quantity")] public int AtMellavio { get; set; }
    [JsonProperty("released_not_delivered_quantity")] public int ReleasedNotDelivered { get; set; }
    [JsonProperty("delivered_quantity")] public int Delivered { get; set; }
    [JsonProperty("original_order_quantity")] public int OriginalOrder { get; set; }
    [JsonProperty("manufacturer_ship_date")] public int ManufacturerShipDate { get; set; }
    [JsonProperty("release_date")] public int ReleaseDate { get; set; }
    [JsonProperty("delivered_date")] public int DeliveredDate { get; set; }
    /// <summary>Quantity submitted ("Submit") and not yet released.</summary>
    [JsonProperty("cart_quantity")] public int CartQuantity { get; set; }
}

/// <summary>One released VAS item line, as the History list answers it.</summary>
public class VasRelease
{
    [JsonProperty("item")] public string Item { get; set; } = "";
    [JsonProperty("quantity")] public int Quantity { get; set; }
    [JsonProperty("entered_date")] public int EnteredDate { get; set; }
    [JsonProperty("released_by")] public string? ReleasedBy { get; set; }
    [JsonProperty("order_number")] public int OrderNumber { get; set; }
    [JsonProperty("release_no")] public string? ReleaseNo { get; set; }
    [JsonProperty("invoice_no")] public int InvoiceNo { get; set; }
    [JsonProperty("invoice_date")] public int InvoiceDate { get; set; }
    [JsonProperty("invoice_url")] public string? InvoiceUrl { get; set; }
    // What the release asked for (kept for tests; not answered).
    [JsonProperty("shipto")] public int? ShipTo { get; set; }
    [JsonProperty("deliver_date")] public int DeliverDate { get; set; }
    [JsonProperty("freight")] public string? Freight { get; set; }
    [JsonProperty("contact")] public string? Contact { get; set; }
    [JsonProperty("notes")] public string? Notes { get; set; }
    [JsonProperty("address_override_flag")] public bool AddressOverride { get; set; }
    [JsonProperty("mailing_name")] public string? MailingName { get; set; }
    [JsonProperty("address_line_1")] public string? AddressLine1 { get; set; }
    [JsonProperty("address_line_2")] public string? AddressLine2 { get; set; }
    [JsonProperty("city")] public string? City { get; set; }
    [JsonProperty("state")] public string? State { get; set; }
    [JsonProperty("zip")] public string? Zip { get; set; }
}

public class ShipTo
{
    [JsonProperty("shipto")] public int Number { get; set; }
    [JsonProperty("address")] public string? Address { get; set; }
    /// <summary>How the back end reports a ship-to lookup failure: one entry carrying only this.</summary>
    [JsonProperty("error_message")] public string? ErrorMessage { get; set; }
}

public class BomMaterial
{
    [JsonProperty("cost_code")] public string? CostCode { get; set; }
    [JsonProperty("customer_po")] public string? CustomerPo { get; set; }
    [JsonProperty("po_line_no")] public string? PoLineNo { get; set; }
    [JsonProperty("customer_item_no")] public string? CustomerItemNo { get; set; }
    [JsonProperty("customer_item_desc")] public string? Description { get; set; }
    [JsonProperty("mellavio_item_no")] public string MellavioItemNo { get; set; } = "";
    [JsonProperty("original_bom_qty")] public int OriginalBomQty { get; set; }
    [JsonProperty("changed_bom_qty")] public int ChangedBomQty { get; set; }
    [JsonProperty("total_bom_qty")] public int TotalBomQty { get; set; }
    [JsonProperty("release_qty")] public int ReleaseQty { get; set; }
    [JsonProperty("remaining")] public int Remaining { get; set; }

    /// <summary>Computed on every answer, e.g. "40%".</summary>
    [JsonProperty("percent_used")]
    public string PercentUsed => TotalBomQty <= 0 ? "0%" : $"{(int)Math.Round(100.0 * ReleaseQty / TotalBomQty)}%";
}

public class BomHistoryEntry
{
    [JsonProperty("order_date")] public int OrderDate { get; set; }
    [JsonProperty("order_no")] public int OrderNo { get; set; }
    [JsonProperty("cost_code")] public string? CostCode { get; set; }
    [JsonProperty("customer_po")] public string? CustomerPo { get; set; }
    [JsonProperty("po_override")] public string? PoOverride { get; set; }
    [JsonProperty("quantity")] public int Quantity { get; set; }
    [JsonProperty("customer_item_no")] public string? CustomerItemNo { get; set; }
    [JsonProperty("mellavio_item_no")] public string? MellavioItemNo { get; set; }
    [JsonProperty("invoice_no")] public string InvoiceNo { get; set; } = "0";
    [JsonProperty("invoice_url")] public string? InvoiceUrl { get; set; }
    [JsonProperty("release_no")] public string? ReleaseNo { get; set; }
    // What the release asked for (answered too; the app ignores them).
    [JsonProperty("po_line_no")] public string? PoLineNo { get; set; }
    [JsonProperty("freight_code")] public string? FreightCode { get; set; }
    [JsonProperty("requested_date")] public int RequestedDate { get; set; }
    [JsonProperty("shipto")] public int ShipTo { get; set; }
    [JsonProperty("DEL1")] public string? Contact { get; set; }
    [JsonProperty("DEL2")] public string? Notes { get; set; }
    [JsonProperty("user")] public string? User { get; set; }
}
