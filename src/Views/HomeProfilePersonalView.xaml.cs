using System.Windows.Controls;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for HomeProfilePersonalView.xaml
    /// </summary>
    public partial class HomeProfilePersonalView : UserControl
    {
        /// <summary>
        /// Constructs the personal home profile view.
        /// </summary>
        public HomeProfilePersonalView()
        {
            // Loads the XAML layout; named elements exist only after this call returns here.
            InitializeComponent();
        }
    }
}
