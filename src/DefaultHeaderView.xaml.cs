/*
 * A reusable header view with a title and optional left and right image buttons, each exposed as a
 * bindable property with a default. Each property setter ignores unchanged values. The two public
 * click handlers raise the matching events. When nothing subscribes, the left button falls back to
 * popping the app's main navigation page, while the right button does nothing.
 */
using System;
using Xamarin.Forms;

namespace Mellavio
{
    public partial class DefaultHeaderView : ContentView
    {
        /// <summary>
        /// Until a value is set or bound, Title reads as "No Title".
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(DefaultHeaderView), "No Title");
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                // Ordinal comparison is case-sensitive, so setting "Home" over "Home" returns
                // early, while "home" over "Home" counts as a change.
                if (string.Equals(this.Title, value, StringComparison.Ordinal))
                    return;
                SetValue(TitleProperty, value);
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Defaults to true, so the left button is shown unless a page turns it off.
        /// </summary>
        public static readonly BindableProperty LeftButtonVisibleProperty = BindableProperty.Create("LeftButtonVisible", typeof(bool), typeof(DefaultHeaderView), true);
        public bool LeftButtonVisible
        {
            get
            {
                return (bool)GetValue(LeftButtonVisibleProperty);
            }
            set
            {
                // Skips SetValue and the extra notification when the value is unchanged.
                if (this.LeftButtonVisible == value)
                    return;
                SetValue(LeftButtonVisibleProperty, value);
                OnPropertyChanged(nameof(LeftButtonVisible));
            }
        }

        /// <summary>
        /// The default image name is used until a page sets or binds another one.
        /// </summary>
        public static readonly BindableProperty LeftButtonImageProperty = BindableProperty.Create("LeftButtonImage", typeof(string), typeof(DefaultHeaderView), "chevron_left_white");
        public string LeftButtonImage
        {
            get
            {
                return (string)GetValue(LeftButtonImageProperty);
            }
            set
            {
                if (string.Equals(this.LeftButtonImage, value, StringComparison.Ordinal))
                    return;
                SetValue(LeftButtonImageProperty, value);
                OnPropertyChanged(nameof(LeftButtonImage));
            }
        }

        /// <summary>
        /// Raised when the left button has been clicked.
        /// </summary>
        public event EventHandler LeftButtonClicked;

        /// <summary>
        /// A subscriber replaces the default back navigation entirely rather than running alongside
        /// it. The original sender is passed on, not this view.
        /// </summary>
        public async void OnLeftButtonClicked(object sender, EventArgs e)
        {
            if (LeftButtonClicked != null)
                LeftButtonClicked(sender, e);
            else
                await App.Instance.MainNavigationPage.PopAsync();
        }

        /// <summary>
        /// Defaults to false, so the right button is hidden until a page enables it.
        /// </summary>
        public static readonly BindableProperty RightButtonVisibleProperty = BindableProperty.Create("RightButtonVisible", typeof(bool), typeof(DefaultHeaderView), false);
        public bool RightButtonVisible
        {
            get
            {
                return (bool)GetValue(RightButtonVisibleProperty);
            }
            set
            {
                if (this.RightButtonVisible == value)
                    return;
                SetValue(RightButtonVisibleProperty, value);
                OnPropertyChanged(nameof(RightButtonVisible));
            }
        }

        public static readonly BindableProperty RightButtonImageProperty = BindableProperty.Create("RightButtonImage", typeof(string), typeof(DefaultHeaderView), "chevron_left_white");
        public string RightButtonImage
        {
            get
            {
                return (string)GetValue(RightButtonImageProperty);
            }
            set
            {
                if (string.Equals(this.RightButtonImage, value, StringComparison.Ordinal))
                    return;
                SetValue(RightButtonImageProperty, value);
                OnPropertyChanged(nameof(RightButtonImage));
            }
        }

        /// <summary>
        /// Raised when the right button has been clicked.
        /// </summary>
        public event EventHandler RightButtonClicked;

        /// <summary>
        /// Unlike the left button, there is no fallback, so a click with no subscriber has no
        /// effect.
        /// </summary>
        public void OnRightButtonClicked(object sender, EventArgs e)
        {
            if (RightButtonClicked != null)
                RightButtonClicked(sender, e);
        }

        /// <summary>
        /// The bindable properties start from the defaults given in their static Create calls.
        /// </summary>
        public DefaultHeaderView()
        {
            InitializeComponent();
        }
    }
}
