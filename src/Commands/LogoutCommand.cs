/*
 * Logs the user out by removing the session entries kept in application resources and the
 * LoginType property. It then returns to the login view that matches how the user signed in. The
 * target navigation service is chosen once, when the command is constructed.
 */
using identity_auth_windows.Services;
using identity_auth_windows.Stores;
using identity_auth_windows.ViewModels;
using System.Windows;

namespace identity_auth_windows.Commands
{
    public class LogoutCommand : CommandBase
    {
        /// <summary>
        /// Declared as object because it holds one of two NavigationService generic types, and
        /// Execute casts it back using the same _loginType test.
        /// </summary>
        readonly object _navigationService;
        readonly string _loginType;
        public LogoutCommand(NavigationStore navigationStore)
        {
            _loginType = (string)Application.Current.Properties["LoginType"];
            if (_loginType.Equals("reference"))
            {
                _navigationService = new NavigationService<LoginReferenceViewModel>(navigationStore, () => new LoginReferenceViewModel(navigationStore));
            }
            else
            {
                _navigationService = new NavigationService<LoginAccountViewModel>(navigationStore, () => new LoginAccountViewModel(navigationStore));
            }
        }

        public override void Execute(object parameter)
        {
            if (Application.Current.Resources.Contains("CorporateAccount"))
            {
                Application.Current.Resources.Remove("CorporateAccount");
            }
            if (Application.Current.Resources.Contains("ReferenceNumber"))
            {
                Application.Current.Resources.Remove("ReferenceNumber");
            }

            Application.Current.Resources.Remove("User");
            Application.Current.Resources.Remove("PersonalAccount");
            Application.Current.Resources.Remove("Token");

            Application.Current.Properties.Remove("LoginType");

            // Uses the login type captured at construction, because the LoginType property was
            // removed just above.
            if (_loginType.Equals("reference"))
            {
                ((NavigationService<LoginReferenceViewModel>)_navigationService).Navigate();
            }
            else
            {
                ((NavigationService<LoginAccountViewModel>)_navigationService).Navigate();
            }
        }
    }
}
