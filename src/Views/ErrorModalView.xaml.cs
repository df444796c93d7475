using System.Windows;
using System.Windows.Controls;

namespace identity_auth_windows.Views
{
    /// <summary>
    /// Interaction logic for ErrorModalView.xaml
    /// </summary>
    public partial class ErrorModalView : UserControl
    {
        /// <summary>
        /// Constructs the error modal view.
        /// </summary>
        public ErrorModalView()
        {
            // Loads the XAML layout; named elements exist only after this call returns.
            InitializeComponent();
        }
    }
}
