/*
 * Start shows login while the build passes the Android cutoff. Raising the cutoff to 2 blocks the
 * app at the root page and offers the store link instead.
 */
using Xunit;

namespace Mellavio.Tests
{
    public class StartTests : AppSession
    {
        [Fact]
        public void UsableBuildGoesToLoginAndOldBuildOffersTheStore()
        {
            Assert.Contains("== LoginPage", Start());

            Store.Versions[0].AndroidBuildCutoff = 2;
            var screen = Start();
            Assert.Contains("== RootPage", screen);
            screen = Tap("Update");
            Assert.Contains("* opened " + Store.Versions[0].AndroidStoreUrl, screen);
        }
    }
}
