using System.Windows;
using System.Windows.Controls;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for CardReaderView.xaml
    /// </summary>
    public partial class CardReaderView : UserControl
    {
        /// <summary>
        /// Constructs the card reader view.
        /// </summary>
        public CardReaderView()
        {
            // Loads the XAML layout; named elements and their handlers are wired only after this
            // call.
            InitializeComponent();
        }

        private void readCardBtn_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
