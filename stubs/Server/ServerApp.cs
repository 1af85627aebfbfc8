// Stand-in for the app's job-management back end: routes the app's MagicXPI requests
// (appname=IFSAuth | IFSJobManagement, arguments=-A<program>#<method>) to answers computed from
// the in-memory Store.
using Newtonsoft.Json;

namespace Mellavio.Server;

public static class ServerApp
{
    const string Endpoint = "/MagicXPI/MgWebRequester.dll";

    /// <summary>The store of the server built last (see StoreOf for a given server).</summary>
    public static Store? Store { get; private set; }

    /// <summary>data.json beside the built server.</summary>
    public static string DefaultDataFile => Path.Combine(AppContext.BaseDirectory, "data.json");

    /// <summary>
    /// Loads the store from dataFile (null: DefaultDataFile) and builds the server; url (e.g.
    /// "http://127.0.0.1:0") is where it listens, null leaves it to --urls / ASPNETCORE_URLS.
    /// </summary>
    public static WebApplication Build(string? dataFile = null, string? url = null)
    {
        var store = Mellavio.Server.Store.Load(dataFile ?? DefaultDataFile);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            ApplicationName = typeof(ServerApp).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory,
        });
        if (url != null) builder.WebHost.UseUrls(url);
        builder.Services.AddSingleton(store);

        var app = builder.Build();
        // The ProductionV2 URL has "//MagicXPI/..."; collapse the leading slashes.
        app.Use((ctx, next) =>
        {
            var path = ctx.Request.Path.Value;
            if (path != null && path.StartsWith("//")) ctx.Request.Path = "/" + path.TrimStart('/');
            return next(ctx);
        });
        app.UseRouting(); // after the rewrite, so "//MagicXPI" matches too
        app.MapMethods(Endpoint, new[] { "GET", "POST" }, ctx => Handle(ctx, store));
        Store = store;
        return app;
    }

    public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();

    record Reply(int Status, object? Body);

    static Reply Ok(object body) => new(200, body);
    static Reply Error(int status, string message) => new(status, new { error_message = message });
    static Reply Success(bool ok) => Ok(new { Success = ok });

    static async Task Handle(HttpContext ctx, Store store)
    {
        var post = HttpMethods.IsPost(ctx.Request.Method);
        var body = post ? await new StreamReader(ctx.Request.Body).ReadToEndAsync() : null;
        Reply reply;
        lock (store.Sync)
            reply = Dispatch(ctx, store, post, body);

        ctx.Response.StatusCode = reply.Status;
        if (reply.Body != null)
        {
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(JsonConvert.SerializeObject(reply.Body));
        }
    }

    static Reply Dispatch(HttpContext ctx, Store store, bool post, string? body)
    {
        var q = ctx.Request.Query;
        string appName = q["appname"].ToString();
        string arguments = q["arguments"].ToString();
        if (!arguments.StartsWith("-A")) return Error(404, "Missing arguments=-A<program>#<method>");
        var parts = arguments[2..].Split('#', 2);
        var route = $"{appName}/{parts[0]}#{(parts.Length > 1 ? parts[1] : "")}".ToLowerInvariant();

        // Posts only accept POST; the lists answer GET and POST.
        bool needsPost = route is "ifsauth/v3#authenticateuser" or "ifsauth/uauth#up1" or "ifsauth/uauth#fp1"
            or "ifsjobmanagement/httpjobmanagement#epprocesscart" or "ifsjobmanagement/httpjobmanagement#epprocessbomcart";
        if (needsPost && !post) return Error(405, "POST expected");

        switch (route)
        {
            case "ifsauth/v3#authenticateuser": return Authenticate(ctx, store, body);
            case "ifsauth/uauth#build": return Ok(store.Versions.Where(v => string.Equals(v.Application.Trim(), q["app"].ToString().Trim(), StringComparison.OrdinalIgnoreCase)).ToList());
            case "ifsauth/uauth#up1": return ChangePassword(store, body);
            case "ifsauth/uauth#fp1": return ResetPassword(store, body);
        }
        if (!route.StartsWith("ifsjobmanagement/httpjobmanagement#")) return Error(404, "Unknown request " + route);

        // Job management: signed-in users only.
        string token = ctx.Request.Headers["Token"].ToString();
        if (!store.Sessions.TryGetValue(token, out var session) || session.Expires <= DateTime.UtcNow
            || store.FindUser(session.UserName) is not User user)
        {
            store.Sessions.Remove(token);
            return Error(401, "Invalid or expired token");
        }
        var method = route[(route.IndexOf('#') + 1)..];
        var reachable = store.Reachable(user);

        switch (method)
        {
            case "epgetaccountlist": return AccountList(q, user, reachable);
            case "epprocesscart": return ProcessCart(store, user, reachable, body);
            case "epprocessbomcart": return ProcessBomCart(store, user, reachable, body);
        }

        if (!int.TryParse(q["AN8"], out var an8)) return Error(400, "AN8 expected");
        var acct = reachable.FirstOrDefault(a => a.Number == an8);
        if (acct == null) return Error(403, "Account not available to this user");

        switch (method)
        {
            case "epcheckdelayedcounts":
                return Ok(new[] { 1, 2, 3, 4 }.Select(t => new
                {
                    MatTypeCode = t,
                    Count = acct.Orders.Count(o => o.IsLate && (t == 4 || o.MatType == t.ToString())),
                }).ToList());
            case "epgetorderdetailv2":
                if (!int.TryParse(q["MatType"], out var matType) || !int.TryParse(q["Status"], out var status))
                    return Error(400, "MatType and Status expected");
                return Ok(acct.Orders.Where(o => (matType == 4 || o.MatType == matType.ToString())
                                                 && (status == 0 || o.Status == status.ToString())).ToList());
            case "epgetdellist": return Ok(VasList(acct, s => s.Delivered));
            case "epgetreleasednotdelivered": return Ok(VasList(acct, s => s.ReleasedNotDelivered));
            case "epgetatmellaviolist": return Ok(VasList(acct, s => s.AtMellavio));
            case "epgetalllist": return Ok(acct.VasItems.Select(s => VasAnswer(s, s.AtMellavio)).ToList());
            case "epgethistorylist": return Ok(acct.VasHistory.Select(h => VasHistoryAnswer(acct, h)).ToList());
            case "epgetshiptoinfo": return Ok(acct.ShipTos);
            case "epgetmateriallist": return Ok(acct.BomMaterials);
            case "epgetbomhistory": return Ok(acct.BomHistory);
        }
        return Error(404, "Unknown request " + route);
    }

    static T? Parse<T>(string? body) where T : class
    {
        try { return string.IsNullOrWhiteSpace(body) ? null : JsonConvert.DeserializeObject<T>(body); }
        catch (JsonException) { return null; }
    }

    // ---- IFSAuth ----

    class AuthBody
    {
        [JsonProperty("app_name")] public string? AppName { get; set; }
        [JsonProperty("user_name")] public string? UserName { get; set; }
        [JsonProperty("password")] public string? Password { get; set; }
    }

    static Reply Authenticate(HttpContext ctx, Store store, string? body)
    {
        var req = Parse<AuthBody>(body);
        var user = store.FindUser(req?.UserName);
        if (req == null || user == null || user.Password != req.Password)
            return Ok(new { token = (string?)null, error_message = "Invalid user name or password" });

        var session = new Session { Token = Guid.NewGuid().ToString("N"), UserName = user.UserName, Expires = DateTime.UtcNow + store.TokenLifetime };
        store.Sessions[session.Token] = session;
        return Ok(new
        {
            token = session.Token,
            customer_internal_id = user.CustomerInternalId,
            customer_name = user.CustomerName,
            user_full_name = user.FullName,
            user_email = user.Email,
            user_phone = user.Phone,
            user_security_level = user.SecurityLevel,
            job_management = new
            {
                app_name = "IFSJobManagement",
                base_url = $"{ctx.Request.Scheme}://{ctx.Request.Host}{Endpoint}?",
                user_config = user.Config,
            },
        });
    }

    class PasswordBody
    {
        public string? Application { get; set; }
        public string? User { get; set; }
        public string? OldPass { get; set; }
        public string? NewPass { get; set; }
    }

    static Reply ChangePassword(Store store, string? body)
    {
        var req = Parse<PasswordBody>(body);
        var user = store.FindUser(req?.User);
        if (req == null || user == null || user.Password != req.OldPass || string.IsNullOrEmpty(req.NewPass))
            return Success(false);
        user.Password = req.NewPass;
        foreach (var t in store.Sessions.Where(s => s.Value.UserName == user.UserName).Select(s => s.Key).ToList())
            store.Sessions.Remove(t);
        return Success(true);
    }

    static Reply ResetPassword(Store store, string? body)
    {
        var user = store.FindUser(Parse<PasswordBody>(body)?.User);
        if (user == null) return Success(false);
        user.Password = "tmp" + Random.Shared.Next(100000, 1000000);
        // A real back end e-mails this.
        Console.WriteLine($"[password reset] user '{user.UserName}' ({user.Email}): temporary password {user.Password}");
        return Success(true);
    }

    // ---- IFSJobManagement ----

    static object AccountAnswer(Account a) => new
    {
        account_number = a.Number,
        account_name = a.Name,
        account_type = a.Type,
        allow_BOM = a.AllowBom,
        allow_BOM_release = a.AllowBomRelease,
        allow_VAS = a.AllowVas,
        allow_VAS_release = a.AllowVasRelease,
    };

    static Reply AccountList(IQueryCollection q, User user, List<Account> reachable)
    {
        string number = q["AccountNumber"].ToString(), type = q["AccountType"].ToString();
        if (number == "" && type == "")
            return Ok(user.Accounts.Select(n => reachable.FirstOrDefault(a => a.Number == n)).OfType<Account>().Select(AccountAnswer).ToList());
        if (!int.TryParse(number, out var n)) return Error(400, "AccountNumber expected");
        var parent = reachable.FirstOrDefault(a => a.Number == n && (type == "" || a.Type == type));
        var children = parent?.Children.Select(c => reachable.FirstOrDefault(a => a.Number == c)).OfType<Account>() ?? Enumerable.Empty<Account>();
        return Ok(children.Select(AccountAnswer).ToList());
    }

    static object VasAnswer(VasStock s, int quantity) => new
    {
        Type = s.Type,
        Item = s.Item,
        Description = s.Description,
        Note = s.Note,
        Quantity = quantity,
        mellavio_quantity = s.AtMellavio,
        delivered_quantity = s.Delivered,
        original_order_quantity = s.OriginalOrder,
        released_not_delivered_quantity = s.ReleasedNotDelivered,
        manufacturer_ship_date = s.ManufacturerShipDate,
        release_date = s.ReleaseDate,
        delivered_date = s.DeliveredDate,
        po_number = s.PoNumber,
        cart_quantity = s.CartQuantity,
    };

    static List<object> VasList(Account acct, Func<VasStock, int> figure) =>
        acct.VasItems.Where(s => figure(s) > 0).Select(s => VasAnswer(s, figure(s))).ToList();

    static object VasHistoryAnswer(Account acct, VasRelease h)
    {
        var s = acct.VasItems.FirstOrDefault(i => i.Item == h.Item);
        return new
        {
            Type = s?.Type,
            Item = h.Item,
            Description = s?.Description,
            Note = s?.Note,
            Quantity = h.Quantity,
            original_order_quantity = s?.OriginalOrder ?? 0,
            po_number = s?.PoNumber,
            entered_date = h.EnteredDate,
            released_by = h.ReleasedBy,
            order_number = h.OrderNumber,
            invoice_no = h.InvoiceNo,
            invoice_date = h.InvoiceDate,
            invoice_url = h.InvoiceUrl,
            release_no = h.ReleaseNo,
            release_date = h.DeliverDate,
        };
    }

    /// <summary>One row of CartController.PostReleaseItems.</summary>
    class CartRow
    {
        public int AN8 { get; set; }
        public int? SHAN { get; set; }
        public string? CITM { get; set; }
        public int SOQS { get; set; }
        public string? DEL1 { get; set; }
        public string? DEL2 { get; set; }
        [JsonProperty("release_no")] public string? ReleaseNo { get; set; }
        public int MILSEC { get; set; }
        public string? USER { get; set; }
        public int DLDT { get; set; }
        public string? FRTH { get; set; }
        public string? DSC1 { get; set; }
        [JsonProperty("address_override_flag")] public bool AddressOverride { get; set; }
        [JsonProperty("mailing_name")] public string? MailingName { get; set; }
        [JsonProperty("address_line_1")] public string? AddressLine1 { get; set; }
        [JsonProperty("address_line_2")] public string? AddressLine2 { get; set; }
        [JsonProperty("city")] public string? City { get; set; }
        [JsonProperty("state")] public string? State { get; set; }
        [JsonProperty("zip")] public string? Zip { get; set; }
        [JsonProperty("operation")] public string? Operation { get; set; }
    }

    /// <summary>
    /// "Release" (needs the user's allow_VAS_release) moves each quantity from at Mellavio to
    /// released-not-delivered and records history; "Submit" keeps it as the pending cart_quantity.
    /// Any bad row: Success false and nothing changed.
    /// </summary>
    static Reply ProcessCart(Store store, User user, List<Account> reachable, string? body)
    {
        var rows = Parse<List<CartRow>>(body);
        if (rows == null) return Error(400, "Cart rows expected");
        if (rows.Count == 0 || rows.Any(r => r.SOQS <= 0)) return Success(false);

        var lines = new List<(Account Acct, VasStock Stock, int Qty, List<CartRow> Rows, bool Release)>();
        foreach (var g in rows.GroupBy(r => (r.AN8, r.CITM)))
        {
            var acct = reachable.FirstOrDefault(a => a.Number == g.Key.AN8);
            var stock = acct?.VasItems.FirstOrDefault(s => s.Item == g.Key.CITM);
            var ops = g.Select(r => r.Operation?.ToLowerInvariant()).Distinct().ToList();
            var qty = g.Sum(r => r.SOQS);
            if (acct == null || stock == null || qty > stock.AtMellavio || ops.Count != 1 || ops[0] is not ("release" or "submit"))
                return Success(false);
            var release = ops[0] == "release";
            if (release && !user.Config.AllowVasRelease) return Success(false);
            lines.Add((acct, stock, qty, g.ToList(), release));
        }

        int orderNo = lines.Any(l => l.Release) ? store.NextOrderNumber++ : 0;
        foreach (var (acct, stock, qty, lineRows, release) in lines)
        {
            if (!release)
            {
                stock.CartQuantity = qty;
                continue;
            }
            stock.AtMellavio -= qty;
            stock.ReleasedNotDelivered += qty;
            stock.CartQuantity = 0;
            foreach (var r in lineRows)
            {
                stock.ReleaseDate = r.DLDT;
                acct.VasHistory.Add(new VasRelease
                {
                    Item = stock.Item, Quantity = r.SOQS, EnteredDate = Store.Julian(DateTime.Today),
                    ReleasedBy = r.USER, OrderNumber = orderNo, ReleaseNo = r.ReleaseNo,
                    ShipTo = r.SHAN, DeliverDate = r.DLDT, Freight = r.FRTH, Contact = r.DEL1, Notes = r.DEL2,
                    AddressOverride = r.AddressOverride, MailingName = r.MailingName, AddressLine1 = r.AddressLine1,
                    AddressLine2 = r.AddressLine2, City = r.City, State = r.State, Zip = r.Zip,
                });
            }
        }
        return Success(true);
    }

    /// <summary>
    /// BomTransaction (src/Model/BomTransaction.cs): the fields a BOM history entry keeps, and the
    /// account. The accepted line itself becomes the history entry.
    /// </summary>
    class BomLine : BomHistoryEntry
    {
        [JsonProperty("AN8")] public int An8 { get; set; }
    }

    /// <summary>
    /// Releases BOM lines (needs allow_BOM_release on the user and the account): release_qty up,
    /// remaining down, one history entry per line. Any bad line: Success false, nothing changed.
    /// </summary>
    static Reply ProcessBomCart(Store store, User user, List<Account> reachable, string? body)
    {
        var lines = Parse<List<BomLine>>(body);
        if (lines == null) return Error(400, "BOM transactions expected");
        if (lines.Count == 0 || lines.Any(l => l.Quantity <= 0) || !user.Config.AllowBomRelease) return Success(false);

        var found = new List<(Account Acct, BomMaterial Material, BomLine Line)>();
        foreach (var g in lines.GroupBy(l => (l.An8, l.MellavioItemNo, l.CustomerPo)))
        {
            var acct = reachable.FirstOrDefault(a => a.Number == g.Key.An8);
            var material = acct?.BomMaterials.FirstOrDefault(m => m.MellavioItemNo == g.Key.MellavioItemNo && m.CustomerPo == g.Key.CustomerPo);
            if (acct == null || !acct.AllowBomRelease || material == null || g.Sum(l => l.Quantity) > material.Remaining)
                return Success(false);
            found.AddRange(g.Select(l => (acct, material, l)));
        }

        int orderNo = store.NextOrderNumber++;
        foreach (var (acct, m, l) in found)
        {
            m.ReleaseQty += l.Quantity;
            m.Remaining -= l.Quantity;
            l.OrderDate = Store.Julian(DateTime.Today);
            l.OrderNo = orderNo;
            l.CostCode = m.CostCode;
            l.CustomerItemNo ??= m.CustomerItemNo;
            l.InvoiceNo = "0";
            acct.BomHistory.Add(l);
        }
        return Success(true);
    }
}
