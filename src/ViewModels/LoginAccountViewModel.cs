/*
 * Signs in with a username and password. The login command is given this view model.
 * ValidateCredentials checks the input and then calls the virtual Authenticate, which posts to the
 * login endpoint. LoginCorporatePersonalViewModel reuses all of this but replaces the commands and
 * Authenticate.
 */
using identity_auth_windows.Commands;
using identity_auth_windows.Services;
using identity_auth_windows.Stores;

namespace identity_auth_windows.ViewModels
{
    /// <summary>
    /// アカウント（個人または法人）のログイン画面
    /// </summary>
    public class LoginAccountViewModel : ViewModelBase
    {
        private string _username;
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                RaisePropertyChanged("Username");
            }
        }

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// The setter is protected so that LoginCorporatePersonalViewModel can put its own command
        /// here after this constructor has run.
        /// </summary>
        public CommandBase LoginCommand { get; protected set; }

        public CommandBase ChangeErrorVisCommand { get; }

        public LoginAccountViewModel(NavigationStore navigationStore)
        {
            LoginCommand = new LoginAccountCommand(navigationStore, this);
            ChangeErrorVisCommand = new ChangeErrorVisCommand<LoginAccountViewModel>(this);
            NavigateReturnCommand = new NavigateCommand<LandingPageViewModel>(
                new NavigationService<LandingPageViewModel>(navigationStore, () => new LandingPageViewModel(navigationStore)));
        }

        /// <summary>
        /// 入力を確認してからログインAPIで認証する
        /// </summary>
        public bool ValidateCredentials()
        {
            // When either field is null or empty, the error is shown and nothing is sent. A value
            // of only spaces is not empty, so it passes on to Authenticate.
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
            {
                ModalErrorMessage = "ユーザー名とパスワードを入力してください。";
                ErrorIsVisible = true;
                return false;
            }

            return Authenticate();
        }

        /// <summary>
        /// ログインAPIで認証する
        /// </summary>
        protected virtual bool Authenticate()
        {
            return SignIn("/login", new { username = Username, password = Password });
        }
    }
}
