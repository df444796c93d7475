/*
 * The first screen, with one command for each sign-in route, leading to the account login or the
 * reference number login. Each target is given as a lambda, so this view model builds neither
 * login screen itself.
 */
using identity_auth_windows.Commands;
using identity_auth_windows.Services;
using identity_auth_windows.Stores;

namespace identity_auth_windows.ViewModels
{
    public class LandingPageViewModel : ViewModelBase
    {
        public CommandBase NavigateLoginAccountCommand { get; }

        public CommandBase NavigateLoginReferenceCommand { get; }

        public LandingPageViewModel(NavigationStore navigationStore)
        {
            NavigateLoginAccountCommand = new NavigateCommand<LoginAccountViewModel>(
                new NavigationService<LoginAccountViewModel>(navigationStore, () => new LoginAccountViewModel(navigationStore)));
            NavigateLoginReferenceCommand = new NavigateCommand<LoginReferenceViewModel>(
                new NavigationService<LoginReferenceViewModel>(navigationStore, () => new LoginReferenceViewModel(navigationStore)));
        }
    }
}
