using System.Windows.Controls;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for CardValidatedView.xaml
    /// </summary>
    public partial class CardValidatedView : UserControl
    {
        /// <summary>
        /// Constructs the card validated view.
        /// </summary>
        public CardValidatedView()
        {
            // Loads the XAML layout; named elements exist only after this call returns.
            InitializeComponent();
        }
    }
}
