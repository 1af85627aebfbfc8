/*
 * Base class for page controllers that pages use as their binding context. The PropertyChanged
 * weaver attribute adds change notification to properties, and SetProperty raises it by hand. Each
 * instance subscribes to its own PropertyChanged, so subclasses react to changes by overriding
 * WhenPropertyChanged. Back navigation pops the app's main navigation stack by default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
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
                // Ordinal comparison, so titles differing only in case still count as a change.
                if (String.Equals(_pageTitle, value, StringComparison.Ordinal)) return;
                _pageTitle = value;
            }
        }

        protected BasePageController()
        {
            // Self-subscription routes every notification on this instance into the overridable
            // hook.
            PropertyChanged += WhenPropertyChanged;
        }

        public virtual async void OnBackPressed()
        {
            await App.Instance.MainNavigationPage.PopAsync();
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs from the field.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values leave the field untouched and raise nothing; for example, setting 5
            // over 5 returns false.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Empty by default; override to react to property changes.
        /// </summary>
        protected virtual void WhenPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
