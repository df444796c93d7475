/*
 * A generic command that only calls Navigate on the navigation service it was given, so a button
 * can target any view model type.
 */
using identity_auth_windows.Services;
using identity_auth_windows.ViewModels;

namespace identity_auth_windows.Commands
{
    public class NavigateCommand<TViewModel> : CommandBase where TViewModel : ViewModelBase
    {
        readonly NavigationService<TViewModel> _navigationService;

        public NavigateCommand(NavigationService<TViewModel> navigationService)
        {
            _navigationService = navigationService;
        }

        public override void Execute(object parameter)
        {
            _navigationService.Navigate();
        }
    }
}
