using System.Windows;
using System.Windows.Controls;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for LandingPageView.xaml
    /// </summary>
    public partial class LandingPageView : UserControl
    {
        /// <summary>
        /// Constructs the landing page view.
        /// </summary>
        public LandingPageView()
        {
            // Loads the XAML layout; named elements exist only after this call returns.
            InitializeComponent();
        }
    }
}
