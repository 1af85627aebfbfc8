/*
 * Wraps an inner entry, exposing its text as a notifying Text property and re-raising text changes
 * as TextChanged with this view as sender.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchView : ContentView
    {

		public event EventHandler TextChanged;

		public SearchView()
        {
            InitializeComponent();

        }

		private void OnTextChanged(object sender, EventArgs eventArgs)
		{
			TextChanged?.Invoke(this, eventArgs);
		}

		public string Text
		{
			get
			{
				return entry.Text;
			}
			set
			{
				// An ordinal match, including null to null, skips the write and the notification.
				if (string.Equals(Text, value, StringComparison.Ordinal)) return;
				entry.Text = value;
				OnPropertyChanged("Text");
			}
		}
    }

}
