/*
 * The home screen after sign-in. It reads the login type, profile and reference number from the
 * application's dictionaries. It offers commands to connect the card reader, log out, and show
 * errors or modals.
 */
using System.Windows;
using identity_auth_windows.Commands;
using identity_auth_windows.Models;
using identity_auth_windows.Stores;

namespace identity_auth_windows.ViewModels
{
    /// <summary>
    /// ホーム画面：ログインで保存したプロフィールを表示し、カードリーダーに接続する
    /// </summary>
    public class HomeViewModel : ViewModelBase
    {
        //カードリーダーのライブラリのファイル名
        private const string CardLibraryName = "ekyc";

        public CommandBase CardReaderInitCommand { get; }

        public CommandBase ChangeErrorVisCommand { get; }

        public CommandBase ChangeModalVisCommand { get; }

        //個人ログインの場合は個人プロフィール、それ以外は既定のプロフィールを表示する
        public bool IsPersonal { get; }

        public PersonalAccount PersonalAccount { get; }

        public string ReferenceNumber { get; }

        public HomeViewModel(NavigationStore navigationStore)
        {
            CardReaderInitCommand = new CardReaderInitCommand(CardLibraryName, navigationStore, this);
            LogoutCommand = new LogoutCommand(navigationStore);
            ChangeErrorVisCommand = new ChangeErrorVisCommand<HomeViewModel>(this);
            ChangeModalVisCommand = new ChangeModalVisCommand<HomeViewModel>(this);

            // LoginType comes from Properties, while the other two values come from Resources.
            // Only the exact string "personal" gives true, and a missing value gives false.
            IsPersonal = "personal".Equals(Application.Current.Properties["LoginType"]);
            // Both values are read once, when this view model is built. Through as, a missing
            // value or one of another type becomes null.
            PersonalAccount = Application.Current.Resources["PersonalAccount"] as PersonalAccount;
            ReferenceNumber = Application.Current.Resources["ReferenceNumber"] as string;
        }
    }
}
