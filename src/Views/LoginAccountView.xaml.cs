/*
 * Code-behind for the account login form: the password box pushes every change into the data
 * context's Password property and shows its placeholder only when empty, and border colors follow
 * focus first and mouse hover second.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for LoginAccountView.xaml
    /// </summary>
    public partial class LoginAccountView : UserControl
    {
        /// <summary>
        /// Constructs the account login view.
        /// </summary>
        public LoginAccountView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // With dynamic dispatch, a DataContext lacking a writable Password member throws at
            // run time; a null DataContext just skips the copy.
            if (DataContext != null)
                ((dynamic)DataContext).Password = ((PasswordBox)sender).Password;

            if (((PasswordBox)sender).SecurePassword.Length > 0)
                PasswordBoxPlaceholder.Visibility = Visibility.Hidden;
            else
                PasswordBoxPlaceholder.Visibility = Visibility.Visible;
        }

        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus and MouseLeave share one resting color, so leaving either state returns
            // the border to the same look.
            PasswordBoxBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#DD3490DC"));
        }

        private void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            PasswordBoxBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA0A0A2"));
        }

        private void PasswordBox_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!PasswordBox.IsFocused)
                PasswordBoxBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#AA3490DC"));
        }

        private void PasswordBox_MouseLeave(object sender, MouseEventArgs e)
        {
            // When focused, leaving with the mouse keeps the focus border; it is reset only by
            // LostFocus.
            if (!PasswordBox.IsFocused)
                PasswordBoxBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA0A0A2"));
        }
    }
}
