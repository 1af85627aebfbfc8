/*
 * Runs the sign-in, password reset, password change, log out and session expiry flows on the login
 * screens by control number, checking each toast and the page reached. Typed text stays in its
 * entry between commands, so later steps type only the field that changes. The server's Store is
 * read under its Sync lock to confirm a reset, or changed to expire sessions.
 */
using System;
using Xunit;

namespace Mellavio.Tests
{
    public class SignInTests : AppSession
    {
        [Fact]
        public void LogInChecksInputAndCredentialsAndSuffixPicksServer()
        {
            Start();
            // Checks run in order: username first, then password, then the credentials. Each toast
            // stops the attempt.
            Assert.Contains("* toast: Please enter username", Do("tap 3"));
            Assert.Contains("* toast: Please enter password", Do("type 1 solo", "tap 3"));
            Assert.Contains("* toast: Error Authenticating", Do("type 2 wrong", "tap 3"));

            // Controls 1, 2 and 3 are username, password and sign-in. The +92 suffix selects
            // ProductionV2 and is dropped from the stored user.
            var screen = Do("type 1 multi+92", "type 2 multi123", "tap 3");
            Assert.Contains("== SelectAccountPage", screen);
            Assert.Contains("Northwind Builders", screen);
            Assert.Contains("Pat Lee", screen);
            Assert.Equal(TargetServer.ProductionV2, AppContext.Current.TargetServer);
            Assert.Equal("multi", AppContext.Current.User);

            // The solo user has one job account, so sign-in skips the chooser and opens the
            // material menu.
            screen = LogIn("solo+dev", "solo123");
            Assert.Contains("== MaterialTypePage", screen);
            Assert.Contains("- label: Harbor View Tower", screen);
            Assert.Equal(TargetServer.Development, AppContext.Current.TargetServer);
            Assert.Equal("solo", AppContext.Current.User);
        }

        [Fact]
        public void ForgotPasswordChecksUserAndResetsIt()
        {
            Start();
            var screen = Tap("Forgot Password");
            Assert.Contains("== ForgotPasswordPage", screen);
            // An empty username is refused first. An unknown username then gets the wrong-username
            // toast.
            Assert.Contains("* toast: Please specify username", Tap("Reset Password"));
            Do("type 2 nobody");
            Assert.Contains("* toast: Wrong username", Tap("Reset Password"));

            // Enter in the username field submits the reset like the button and returns to login.
            screen = Do("type 2 solo", "enter 2");
            Assert.Contains("== LoginPage", screen);
            Assert.Contains("* toast: Successfully reset password.", screen);
            // The stored password changed, so the reset reached the server.
            lock (Store.Sync)
                Assert.NotEqual("solo123", Store.FindUser("solo").Password);
        }

        [Fact]
        public void ChangePasswordChecksFieldsInOrderThenNewPasswordLogsIn()
        {
            Start();
            Tap("Update Password");
            // Fields are checked top to bottom, and each missing one is named. Controls 2 to 6 are
            // user, password, new, confirm and Update.
            Assert.Contains("* toast: Please specify username", Tap("button: Update"));
            Assert.Contains("* toast: Please specify password", Do("type 2 solo", "tap 6"));
            Assert.Contains("* toast: Please specify new password", Do("type 3 solo123", "tap 6"));
            Assert.Contains("* toast: Please confirm new password", Do("type 4 new1", "tap 6"));

            var screen = Do("type 5 new2", "tap 6");
            // A mismatch clears both new-password entries but keeps the user and the current
            // password.
            Assert.Contains("* toast: Passwords don't match", screen);
            Assert.Contains("entry \"New Password\": \n", screen);
            Assert.Contains("entry \"Confirm New Password\": \n", screen);

            // A wrong current password is reported only once the local checks pass, so the new
            // fields are filled to match first.
            Assert.Contains("* toast: Wrong username or password", Do("type 3 bad", "type 4 new1", "type 5 new1", "tap 6"));

            // Enter in the confirm field submits, and the new password then signs in.
            screen = Do("type 3 solo123", "enter 5");
            Assert.Contains("== LoginPage", screen);
            Assert.Contains("* toast: Successfully changed password", screen);
            screen = Do("type 1 solo", "type 2 new1", "tap 3");
            Assert.Contains("== MaterialTypePage", screen);
        }

        [Fact]
        public void LogOutAsksAndYesResetsTheSession()
        {
            LogIn("solo", "solo123");
            // Logout only asks. "no" keeps the session and dismisses the alert.
            Assert.Contains("! alert: Log out", Tap("logout"));
            var screen = Do("no");
            Assert.Contains("== MaterialTypePage", screen);
            Assert.DoesNotContain("! alert", screen);
            Assert.NotNull(AppContext.Current.Authentication);

            // "yes" clears Authentication and Account and returns to login.
            Tap("logout");
            Assert.Contains("== LoginPage", Do("yes"));
            Assert.Null(AppContext.Current.Authentication);
            Assert.Null(AppContext.Current.Account);
        }

        [Fact]
        public void ExpiredSessionReturnsToRootPageAndLogin()
        {
            LogIn("solo", "solo123");
            // Every server session is expired, so the next request fails authentication.
            lock (Store.Sync)
                foreach (var session in Store.Sessions.Values)
                    session.Expires = DateTime.UtcNow.AddMinutes(-1);

            // The failed download opens nothing: no exception escapes on the main thread.
            var errors = new System.IO.StringWriter();
            var stderr = Console.Error;
            Console.SetError(errors);
            // The download behind Gear fails, and the app ends at login instead of the status
            // page.
            var screen = Tap("Gear");
            Console.SetError(stderr);
            Assert.Contains("== LoginPage", screen);
            Assert.DoesNotContain("Unhandled exception", errors.ToString());
        }
    }
}
