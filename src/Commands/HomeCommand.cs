/*
 * Returns to the home view: a background task first calls Close on the shared library service and
 * then navigates through the injected home navigation service.
 */
using identity_auth_windows.Services;
using identity_auth_windows.ViewModels;
using System.Threading.Tasks;

namespace identity_auth_windows.Commands
{
    public class HomeCommand : CommandBase
    {
        readonly NavigationService<HomeViewModel> _navigationService;
        readonly eKYCLibraryService _lib;

        public HomeCommand(NavigationService<HomeViewModel> navigationService, eKYCLibraryService lib)
        {
            _navigationService = navigationService;
            _lib = lib;
        }

        public override void Execute(object parameter)
        {
            // Task.Run moves both calls off the calling thread, so Execute returns at once and
            // Close always finishes before navigation starts.
            Task.Run(() =>
            {
                _lib.Close();
                _navigationService.Navigate();
            });
        }
    }
}
