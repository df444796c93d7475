using System.Windows.Controls;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for HeaderView.xaml
    /// </summary>
    public partial class HeaderView : UserControl
    {
        /// <summary>
        /// Constructs the header view.
        /// </summary>
        public HeaderView()
        {
            // Loads the XAML layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
