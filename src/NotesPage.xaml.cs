/*
 * Shows a block of note text, set once from the constructor argument, on a page without a
 * navigation bar; its own back handler pops it off the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotesPage : ContentPage
    {
        private string notesText;
        private string NotesText
        {
            get { return notesText; }
            set
            {
                // Ordinal comparison means only an exact character-for-character change raises a
                // property notification.
                if (string.Equals(notesText, value, StringComparison.Ordinal))
                    return;

                notesText = value;
                OnPropertyChanged();
            }
        }

        public NotesPage(string notes)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            NotesLabel.Text = notes;
        }

        private async void OnBackPressed(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
