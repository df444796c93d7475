using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for LoginReferenceView.xaml
    /// </summary>
    public partial class LoginReferenceView : UserControl
    {
        /// <summary>
        /// Constructs the reference login view.
        /// </summary>
        public LoginReferenceView()
        {
            // Loads the XAML layout; ReferenceTextbox exists only after this call.
            InitializeComponent();
        }

        /// <summary>
        /// Modifies the reference textbox input to be alphanumeric only
        /// </summary>
        private void ReferenceTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // empty the user input of any non-alphanumeric characters
            // The caret goes back after the same kept character, so only what is removed before it counts.
            int cursorPosition = Regex.Replace(ReferenceTextbox.Text.Substring(0, ReferenceTextbox.SelectionStart),
                "[^a-zA-Z0-9]", "").Length;
            // Drops every character outside ASCII letters and digits, e.g. "ab-12 c" becomes
            // "ab12c". Setting Text raises TextChanged again, but that pass finds nothing to
            // remove.
            ReferenceTextbox.Text = Regex.Replace(ReferenceTextbox.Text, "[^a-zA-Z0-9]", "");
            // Replacing Text resets the caret, so the index worked out before the change is put back.
            ReferenceTextbox.SelectionStart = cursorPosition;
        }
    }
}
