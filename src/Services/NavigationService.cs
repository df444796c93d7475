/*
 * Switches screens by building a new view model from the given factory and storing it as the
 * current one. Each Navigate call creates a fresh instance, so no view model state carries over
 * between visits.
 */
using System;
using identity_auth_windows.Stores;
using identity_auth_windows.ViewModels;

namespace identity_auth_windows.Services
{
    public class NavigationService<TViewModel> where TViewModel : ViewModelBase
    {
        private readonly Func<TViewModel> _createViewModel;
        private readonly NavigationStore _navigationStore;

        public NavigationService(NavigationStore navigationStore, Func<TViewModel> createViewModel)
        {
            _navigationStore = navigationStore;
            _createViewModel = createViewModel;
        }

        public void Navigate()
        {
            _navigationStore.CurrentViewModel = _createViewModel();
        }
    }
}
