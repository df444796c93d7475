/*
 * Validates the corporate personal login on a background task and navigates home through the
 * injected service only when validation succeeds. The view model's busy flag and a wait cursor
 * surround the check.
 */
using identity_auth_windows.Services;
using identity_auth_windows.ViewModels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace identity_auth_windows.Commands
{
    public class LoginPersonalCommand : CommandBase
    {
        readonly LoginCorporatePersonalViewModel _viewModel;
        readonly NavigationService<HomeViewModel> _navigationService;

        public LoginPersonalCommand(NavigationService<HomeViewModel> navigationService, LoginCorporatePersonalViewModel viewModel)
        {
            _viewModel = viewModel;
            _navigationService = navigationService;
        }

        public override void Execute(object parameter)
        {
            Task.Run(() =>
            {
                _viewModel.TaskRunning = true;
                // The cursor belongs to the UI thread, so setting and clearing it both go through
                // the dispatcher.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                });
                if(_viewModel.ValidateCredentials())
                {
                    _navigationService.Navigate();
                }
                // Reached whether validation passed or failed, so a rejected login still clears
                // the busy flag and cursor.
                _viewModel.TaskRunning = false;
                Application.Current.Dispatcher.Invoke(delegate
                {
                    Mouse.OverrideCursor = null;
                });
            });
        }
    }
}
