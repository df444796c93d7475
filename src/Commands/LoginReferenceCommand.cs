/*
 * Checks the entered reference number on a background task. When ValidateReferenceNumber returns
 * true, it navigates home through the injected service, and the busy flag and wait cursor surround
 * the check.
 */
using identity_auth_windows.Services;
using identity_auth_windows.ViewModels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace identity_auth_windows.Commands
{
    public class LoginReferenceCommand : CommandBase
    {
        readonly LoginReferenceViewModel _viewModel;
        readonly NavigationService<HomeViewModel> _navigationService;

        public LoginReferenceCommand(NavigationService<HomeViewModel> navigationService, LoginReferenceViewModel viewModel)
        {
            _viewModel = viewModel;
            _navigationService = navigationService;
        }

        public override void Execute(object parameter)
        {
            Task.Run(() =>
            {
                _viewModel.TaskRunning = true;
                // The worker task changes Mouse.OverrideCursor through the dispatcher because that
                // cursor must be set on the UI thread.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                });
                if (_viewModel.ValidateReferenceNumber())
                {
                    _navigationService.Navigate();
                }
                // Runs whether or not the number passed, so a rejected number still restores the
                // cursor and busy flag.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    Mouse.OverrideCursor = null;
                });
                _viewModel.TaskRunning = false;
            });
        }
    }
}
