/*
 * The screen shown once the card is confirmed. Its only command returns home, built with the same
 * eKYCLibraryService that the earlier screens passed along.
 */
using identity_auth_windows.Commands;
using identity_auth_windows.Services;
using identity_auth_windows.Stores;

namespace identity_auth_windows.ViewModels
{
    /// <summary>
    /// カードの有効性が確認された画面
    /// </summary>
    public class CardValidatedViewModel : ViewModelBase
    {
        public CardValidatedViewModel(NavigationStore navigationStore, eKYCLibraryService lib)
        {
            HomeCommand = new HomeCommand(
                new NavigationService<HomeViewModel>(navigationStore, () => new HomeViewModel(navigationStore)), lib);
        }
    }
}
