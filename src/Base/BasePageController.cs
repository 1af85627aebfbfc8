using System;
using System.ComponentModel;
using PropertyChanged;
using Xamarin.Forms;

namespace Mellavio.Base
{
    [AddINotifyPropertyChangedInterface]
    public abstract class BasePageController : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _pageTitle;
        public string PageTitle
        {
            get { return _pageTitle; }
            protected set
            {
                // Ordinal comparison, so a title that differs only by case counts as a change.
                if (String.Equals(_pageTitle, value, StringComparison.Ordinal)) return;
                _pageTitle = value;
            }
        }

        protected BasePageController()
        {
            // Hooked once here, so subclasses can react to any property change by overriding
            // WhenPropertyChanged.
            PropertyChanged += WhenPropertyChanged;
        }

        public virtual async void OnBackPressed()
        {
            // Pops the top page of the main navigation stack.
            await App.Instance.MainNavigationPage.PopAsync();
        }

        protected virtual void WhenPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
