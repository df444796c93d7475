using System.Windows.Controls;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomePageView : UserControl
    {
        /// <summary>
        /// Constructs the home view.
        /// </summary>
        public HomePageView()
        {
            // Loads the XAML layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
