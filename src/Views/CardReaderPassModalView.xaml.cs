/*
 * Code-behind for a password modal: each edit of the password box is copied onto the data
 * context's Password property and toggles a placeholder, while focus and mouse events recolor the
 * box's border, with focus taking precedence over hover.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for CardReaderPassModalView.xaml
    /// </summary>
    public partial class CardReaderPassModalView : UserControl
    {
        /// <summary>
        /// Constructs the card reader password modal view.
        /// </summary>
        public CardReaderPassModalView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The DataContext is reached through dynamic binding, so it must expose a settable
            // Password property at run time or the assignment throws; with no DataContext the copy
            // is skipped.
            if (DataContext != null)
                ((dynamic)DataContext).Password = ((PasswordBox)sender).Password;

            // The placeholder shows only while the box is empty, so it reappears when the last
            // character is deleted.
            if (((PasswordBox)sender).SecurePassword.Length > 0)
                PasswordBoxPlaceholder.Visibility = Visibility.Hidden;
            else
                PasswordBoxPlaceholder.Visibility = Visibility.Visible;
        }

        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PasswordBoxBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#DD3490DC"));
        }

        private void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            PasswordBoxBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA0A0A2"));
        }

        private void PasswordBox_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover recolors only an unfocused box, so the GotFocus border stays while the user
            // types.
            if (!PasswordBox.IsFocused)
                PasswordBoxBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#AA3490DC"));
        }

        private void PasswordBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!PasswordBox.IsFocused)
                PasswordBoxBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA0A0A2"));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
