/*
 * Shows a card that has been read and asks the server to confirm it. Every display property reads
 * from the MyNumberCardInfo passed in. The confirm command is given this view model and a
 * navigation service to the validated screen. The same eKYCLibraryService is passed on to that
 * screen and to the home command.
 */
using System.Windows;
using identity_auth_windows.Commands;
using identity_auth_windows.Models;
using identity_auth_windows.Services;
using identity_auth_windows.Stores;

namespace identity_auth_windows.ViewModels
{
    /// <summary>
    /// カード情報画面：読み取った内容を表示し、署名結果をサーバーで確認する
    /// </summary>
    public class CardInfoViewModel : ViewModelBase
    {
        private readonly MyNumberCardInfo _info;

        public string Name => _info.basic.name;

        /// <summary>
        /// The slash in this format is the current culture's date separator, so 1 April 1990 shows
        /// as 1990/04/01 under a Japanese culture but may show another separator elsewhere.
        /// </summary>
        public string BirthDate => _info.basic.birthdate.ToString("yyyy/MM/dd");

        public string Gender => _info.basic.gender;

        public string Address => _info.basic.address;

        public string ExpiryDate => _info.extra.expiryDate;

        public CommandBase CardInfoConfirmValidityCommand { get; }

        public CommandBase ChangeErrorVisCommand { get; }

        public CardInfoViewModel(NavigationStore navigationStore, eKYCLibraryService lib, MyNumberCardInfo info)
        {
            _info = info;
            CardInfoConfirmValidityCommand = new CardInfoConfirmValidityCommand(
                new NavigationService<CardValidatedViewModel>(navigationStore, () => new CardValidatedViewModel(navigationStore, lib)), this);
            ChangeErrorVisCommand = new ChangeErrorVisCommand<CardInfoViewModel>(this);
            HomeCommand = new HomeCommand(
                new NavigationService<HomeViewModel>(navigationStore, () => new HomeViewModel(navigationStore)), lib);
        }

        /// <summary>
        /// 署名結果をサーバーに送り、有効性の確認結果を返す
        /// </summary>
        public bool SendForConfirmation()
        {
            // The stored token goes out with the card's signed result. The card counts as valid
            // only when a reply arrives and its success flag is true, so a missing reply also
            // gives false.
            var token = (string)Application.Current.Resources["Token"];
            var reply = PostJson<VerifyCardResponseContent>("/card/verify", _info.signed, token);
            return reply != null && reply.success;
        }
    }
}
