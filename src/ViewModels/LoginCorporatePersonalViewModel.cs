/*
 * The member sign-in that follows a corporate sign-in. It keeps the base class's fields and
 * ValidateCredentials, but its Authenticate adds the stored token and posts to a different path.
 */
using System.Windows;
using identity_auth_windows.Commands;
using identity_auth_windows.Services;
using identity_auth_windows.Stores;

namespace identity_auth_windows.ViewModels
{
    /// <summary>
    /// 法人アカウントでログインした後の、メンバー個人のログイン画面（LoginAccountViewで表示）
    /// </summary>
    public class LoginCorporatePersonalViewModel : LoginAccountViewModel
    {
        public LoginCorporatePersonalViewModel(NavigationStore navigationStore) : base(navigationStore)
        {
            // The base constructor has already set both commands. These replace them, so login
            // leads home and return goes back to the account login rather than to the landing
            // page.
            LoginCommand = new LoginPersonalCommand(
                new NavigationService<HomeViewModel>(navigationStore, () => new HomeViewModel(navigationStore)), this);
            NavigateReturnCommand = new NavigateCommand<LoginAccountViewModel>(
                new NavigationService<LoginAccountViewModel>(navigationStore, () => new LoginAccountViewModel(navigationStore)));
        }

        /// <summary>
        /// 法人ログインのトークンでメンバーを認証する
        /// </summary>
        protected override bool Authenticate()
        {
            var token = (string)Application.Current.Resources["Token"];
            return SignIn("/login/personal", new { username = Username, password = Password }, token);
        }
    }
}
