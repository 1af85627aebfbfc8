/*
 * Holds the app's single instance and swaps its root page: a RootPage at start-up and after
 * logout, or a NavigationPage wrapping the main or login page. Other code reaches it through the
 * static Instance.
 */
using Mellavio.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    public partial class App : Application
    {
        public static App Instance { get; private set; }
        /// <summary>
        /// The cast holds only while MainPage is one of the NavigationPage instances set by
        /// ShowMainPage or ShowLoginPage.
        /// </summary>
        public NavigationPage MainNavigationPage => (NavigationPage)MainPage;

        public App()
        {
            InitializeComponent();
            // Assigned before the first page is built, so anything that page runs can already use
            // App.Instance.
            Instance = this;
            ShowRootPage();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        public void ShowMainPage()
        {
            MainPage = new NavigationPage(new MaterialTypePage())
            {
                BarTextColor = Color.White,
            };
        }

        public void ShowLoginPage()
        {
            MainPage = new NavigationPage(new LoginPage())
            {
                BarTextColor = Color.White,
            };
        }

        public void ShowRootPage()
        {
            MainPage = new RootPage();
        }

        public async void RequestLogout(ContentPage sender)
        {
            var logout = await sender.DisplayAlert("Log out", "Are you sure you want to log out?", "Yes", "No");
            if (logout)
            {
                AppContext.Reset();
                ShowRootPage();
            }
        }
    }
}
