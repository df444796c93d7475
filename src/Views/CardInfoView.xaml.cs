using System.Windows;
using System.Windows.Controls;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for CardInfoView.xaml
    /// </summary>
    public partial class CardInfoView : UserControl
    {
        /// <summary>
        /// Constructs the card info view.
        /// </summary>
        public CardInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The validate button is enabled only while this check box is ticked.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            validateBtn.IsEnabled = true;
        }

        /// <summary>
        /// Unticking disables the button again, so validation cannot start without the box ticked.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            validateBtn.IsEnabled = false;
        }
    }
}
