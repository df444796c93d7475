/*
 * Runs the account login on a background task: it marks the view model busy, shows a wait cursor
 * and validates the credentials. On success it builds a navigation service for the next view,
 * chosen by the stored login type. The cursor and busy flag are reset afterwards whether or not
 * validation passed.
 */
using identity_auth_windows.Services;
using identity_auth_windows.Stores;
using identity_auth_windows.ViewModels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace identity_auth_windows.Commands
{
    public class LoginAccountCommand : CommandBase
    {
        readonly LoginAccountViewModel _viewModel;
        readonly NavigationStore _navigationStore;

        public LoginAccountCommand(NavigationStore navigationStore, LoginAccountViewModel viewModel)
        {
            _viewModel = viewModel;
            _navigationStore = navigationStore;
        }

        public override void Execute(object parameter)
        {
            Task.Run(() =>
            {
                _viewModel.TaskRunning = true;
                // Mouse.OverrideCursor is UI-thread state, so the worker task sets it through the
                // application dispatcher instead of directly.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                });
                if (_viewModel.ValidateCredentials())
                {
                    // A LoginType of "personal" goes straight to the home view, and any other
                    // value leads to the corporate personal login view.
                    if (Application.Current.Properties["LoginType"].Equals("personal"))
                    {
                        NavigationService<HomeViewModel> navigationService = new NavigationService<HomeViewModel>(_navigationStore, () => new HomeViewModel(_navigationStore));
                        navigationService.Navigate();
                    }
                    else
                    {
                        NavigationService<LoginCorporatePersonalViewModel> navigationService = new NavigationService<LoginCorporatePersonalViewModel>(_navigationStore, () => new LoginCorporatePersonalViewModel(_navigationStore));
                        navigationService.Navigate();
                    }
                }
                Application.Current.Dispatcher.Invoke(delegate
                {
                    Mouse.OverrideCursor = null;
                });
                _viewModel.TaskRunning = false;
            });
        }
    }
}
