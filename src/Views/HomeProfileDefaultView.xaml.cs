using System.Windows.Controls;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for HomeProfileDefaultView.xaml
    /// </summary>
    public partial class HomeProfileDefaultView : UserControl
    {
        /// <summary>
        /// Constructs the default home profile view.
        /// </summary>
        public HomeProfileDefaultView()
        {
            // Loads the XAML layout; named elements exist only after this call returns.
            InitializeComponent();
        }
    }
}
