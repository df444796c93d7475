/*
 * Signs in with a reference number alone. The login command is given this view model and a
 * navigation service to the home screen. ValidateReferenceNumber checks the input and then posts
 * the number.
 */
using identity_auth_windows.Commands;
using identity_auth_windows.Services;
using identity_auth_windows.Stores;

namespace identity_auth_windows.ViewModels
{
    /// <summary>
    /// 参照番号のログイン画面
    /// </summary>
    public class LoginReferenceViewModel : ViewModelBase
    {
        private string _referenceNumber;
        public string ReferenceNumber
        {
            get => _referenceNumber;
            set
            {
                _referenceNumber = value;
                RaisePropertyChanged("ReferenceNumber");
            }
        }

        public CommandBase LoginCommand { get; }

        public CommandBase ChangeErrorVisCommand { get; }

        public LoginReferenceViewModel(NavigationStore navigationStore)
        {
            LoginCommand = new LoginReferenceCommand(
                new NavigationService<HomeViewModel>(navigationStore, () => new HomeViewModel(navigationStore)), this);
            ChangeErrorVisCommand = new ChangeErrorVisCommand<LoginReferenceViewModel>(this);
            NavigateReturnCommand = new NavigateCommand<LandingPageViewModel>(
                new NavigationService<LandingPageViewModel>(navigationStore, () => new LandingPageViewModel(navigationStore)));
        }

        /// <summary>
        /// 入力を確認してから参照番号で認証する
        /// </summary>
        public bool ValidateReferenceNumber()
        {
            // Null or empty input stops here with a message and false. Input of only spaces is not
            // empty, so it is sent as is.
            if (string.IsNullOrEmpty(ReferenceNumber))
            {
                ModalErrorMessage = "参照番号を入力してください。";
                ErrorIsVisible = true;
                return false;
            }

            // Only the reference field is posted, and no token is passed, in the same way as the
            // account login.
            return SignIn("/login/reference", new { reference = ReferenceNumber });
        }
    }
}
