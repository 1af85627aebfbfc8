/*
 * Signs a user in against a server chosen from a suffix on the username, then routes the app to an
 * account page; it also wraps password change, password reset and build-version lookups.
 * Authenticate strips the suffix, records the chosen server and, on a non-blank token, stores the
 * account and bare user name on AppContext.Current. Login chains Authenticate, cache clearing,
 * database creation and the account fetch, then hands off to AccountSelected, which picks the page
 * from the account type.
 */
using Mellavio.Controllers;
using Mellavio.Model;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Mellavio
{
    class AuthenticationController : BaseController
    {
        const string DEBUG_SUFFIX = "+dev";
        const string SERVER2_SUFFIX = "+92";

        public static async Task<bool> Authenticate(string rawUsername, string password)
        {
            // Trimming comes first so trailing spaces do not hide a suffix; e.g. "jsmith+DEV "
            // becomes "jsmith+DEV", matches DEBUG_SUFFIX case-insensitively and leaves user
            // "jsmith" on the Development server.
            rawUsername = rawUsername.Trim();

            var server = TargetServer.Production;
            String user = rawUsername;
            if (rawUsername.EndsWith(DEBUG_SUFFIX, StringComparison.CurrentCultureIgnoreCase))
            {
                server = TargetServer.Development;
                user = rawUsername.Substring(0, rawUsername.Length - DEBUG_SUFFIX.Length);
            }
            else if (rawUsername.EndsWith(SERVER2_SUFFIX, StringComparison.CurrentCultureIgnoreCase))
            {
                // This suffix is only checked when the debug suffix is absent; a match goes to
                // ProductionV2 with the suffix cut off, and any other name is sent unchanged to
                // Production. The server choice is stored even if the request later fails.
                server = TargetServer.ProductionV2;
                user = rawUsername.Substring(0, rawUsername.Length - SERVER2_SUFFIX.Length);
            }

            AppContext.Current.TargetServer = server;

            var requestUri = BASE_URL + "appname=IFSAuth&prgname=HTTP&arguments=-AV3%23AuthenticateUser";
            var authRequest = new AuthRequest
            {
            	AppName = Constants.APP_NAME,
            	Username = user,
            	Password = password
            };

            try
            {
                var authenticationAccount = await Post<AuthenticationAccount>(requestUri, authRequest);
                // Success needs a non-null account with a non-blank Token; a null response or an
                // empty token falls through to false without touching the stored authentication.
                if (!String.IsNullOrWhiteSpace(authenticationAccount?.Token))
                {
                    AppContext.Current.Authentication = authenticationAccount;
                    AppContext.Current.User = user;
                    return true;
                }
            }
            catch (Exception ex)
            {
				Crashes.TrackError(ex);
            }

            return false;
        }

        public static async Task<VersionSummary> GetVersionSummary()
        {
            var requestUri = BASE_URL + "appname=IFSAuth&prgname=HTTP&arguments=-AUAuth%23build&app=" + Constants.APP_NAME;
            var response = await Get<System.Collections.Generic.List<VersionSummary>>(requestUri);
            // A null or empty list yields null; otherwise only the first summary is used. Errors
            // from Get are not caught here.
            return response?.Count > 0 ? response[0] : null;
        }

        public static async Task<bool> ChangePassword(string user, string oldPassword, string newPassword)
        {
            var requestUri = BASE_URL + "appname=IFSAuth&prgname=HTTP&arguments=-AUAuth%23up1";
            var changePasswordRequest = new ChangePasswordRequest
            {
                Application = Constants.APP_NAME,
                User = user,
                OldPass = oldPassword,
                NewPass = newPassword
            };
            try
            {
                var response = await Post<SuccessResponse>(requestUri, changePasswordRequest);
                // Any exception, including one from reading Success on a null response, is tracked
                // below and turned into false.
                return response.Success;
            }
            catch (Exception ex)
            {
				Crashes.TrackError(ex);
                return false;
            }
        }

        public static async Task<bool> ResetPassword(string user)
        {
            var requestUri = BASE_URL + "appname=IFSAuth&prgname=HTTP&arguments=-AUAuth%23fp1";
            var resetPasswordRequest = new ResetPasswordRequest
            {
                Application = Constants.APP_NAME,
                User = user
            };
            try
            {
                var response = await Post<SuccessResponse>(requestUri, resetPasswordRequest);
                return response.Success;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        public static async Task Login(string username, string password)
        {
            // A false result becomes an exception, so callers must catch it; the steps below run
            // only after the token is stored.
            if (!await Authenticate(username, password))
                throw new Exception("Error Authenticating");

            Cache.ClearCache();
			await DBController.CreateDataBase();
			var accounts = await UserAccountController.GetAccounts();
            Hud.Dismiss();
            // Exactly one account is opened directly; zero or several pass null so the user
            // chooses on SelectAccountPage.
            UserAccount account = accounts.Count == 1 ? accounts[0] : null;
            AccountSelected(account, null);
        }

        public static void AccountSelected(UserAccount account, INavigation navigation)
        {
            ContentPage page;
            if (account == null)
            {
                page = new ContentPages.SelectAccountPage(null);
            }
            else
            {
                // C and E accounts still go to SelectAccountPage, seeded with that account; only
                // CJ becomes the current account, with the cache cleared before MaterialTypePage,
                // and any other type throws.
                switch (account.AccountType)
                {
                    case "C":
                    case "E":
                        page = new ContentPages.SelectAccountPage(account);
                        break;
                    case "CJ":
                        AppContext.Current.Account = account;
                        Cache.ClearCache();
                        page = new MaterialTypePage();
                        break;
                    default:
                        throw new Exception("Invalid account type");
                }
            }

            // Without a navigation stack the page becomes the root of a new NavigationPage,
            // replacing prior history; otherwise it is pushed onto the given stack.
            if (navigation == null)
                App.Instance.MainPage = new NavigationPage(page);
            else
                navigation.PushAsync(page);
        }
    }
}
