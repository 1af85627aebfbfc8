/*
 * Holds one process-wide instance of session state: the signed-in user, authentication and account
 * records, order details, a late flag, and two carts. Reset swaps in a fresh instance, so callers
 * must re-read Current afterwards rather than keep an old reference. Most Allow flags need both
 * the account record and the authentication user config, and a missing piece reads as false.
 * TargetServer lives in Preferences instead, so it outlives Reset.
 */
using System.Collections.Generic;
using Mellavio.Model;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Mellavio
{
    /// <summary>
    /// Singleton to carry the current context such as accountNumber, permissions, etc...
    /// </summary>
    internal sealed class AppContext
    {
        private AppContext() { }

        public static AppContext Current { get; private set; } = new AppContext();
        public Cart Cart { get; set; } = new Cart();
        public BomCart BomCart { get; set; } = new BomCart();

        public string User { get; set; }

        public AuthenticationAccount Authentication { get; set; }

        public UserAccount Account { get; set; }

        public List<OrderDetail> OrderDetails { get; set; }

        /// <summary>
        /// Requires Account to be set; with Account null this throws, unlike the null-guarded Allow
        /// properties.
        /// </summary>
        public int AccountNumber => Account.AccountNumber;

        public bool IsLate { get; set; }

        public static void Reset()
        {
            Current = new AppContext();
        }

        public TargetServer TargetServer
        {
            // Stored as an int under the key TargetServer, defaulting to 0 when never set.
            get => (TargetServer)Preferences.Get("TargetServer", 0);
            set => Preferences.Set("TargetServer", (int)value);
        }

        public bool AllowBom => (Account?.AllowBom ?? false)
            && Authentication?.JobManagement?.UserConfig?.AllowBom == true;

        public bool AllowBomRelease => Authentication?.JobManagement?.UserConfig?.AllowBomRelease == true
            && (Account?.AllowBomRelease ?? false);

        public bool AllowVas => (Account?.AllowVas ?? false)
            && Authentication?.JobManagement?.UserConfig?.AllowVas == true;

        /// <summary>
        /// Reads only the user config, whereas AllowBomRelease and AllowVas also need the account
        /// flag.
        /// </summary>
        public bool AllowVasRelease => Authentication?.JobManagement?.UserConfig?.AllowVasRelease == true;

        public bool AllowVasCart => Authentication?.JobManagement?.UserConfig?.AllowVasCart == true;
    }
}
