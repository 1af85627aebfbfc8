// Stand-in for Rg.Plugins.Popup's PopupPage, which no registry here serves: a ContentPage shown
// above the current page; PopupNavigation calls the overridable members as a popup appears and goes.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        protected virtual void OnAppearingAnimationEnd()
        {
        }

        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        /// <summary>
        /// True closes the popup when the background around it is tapped.
        /// </summary>
        protected virtual bool OnBackgroundClicked() => true;

        internal void AppearingAnimationEnd() => OnAppearingAnimationEnd();

        internal void DisappearingAnimationBegin() => OnDisappearingAnimationBegin();

        public bool SendBackgroundClick() => OnBackgroundClicked();
    }
}
