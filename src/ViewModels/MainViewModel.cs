/*
 * Keeps the main window's view model in step with the shared NavigationStore. It copies the
 * store's current view model on construction and again each time the store reports a change.
 */
using identity_auth_windows.Stores;

namespace identity_auth_windows.ViewModels
{
    /// <summary>
    /// The main window's view model: it shows NavigationStore's current view model.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private readonly NavigationStore _navigationStore;

        public MainViewModel(NavigationStore navigationStore)
        {
            _navigationStore = navigationStore;
            CurrentViewModel = _navigationStore.CurrentViewModel;
            _navigationStore.CurrentViewModelChanged += OnCurrentViewModelChanged;
        }

        private void OnCurrentViewModelChanged()
        {
            CurrentViewModel = _navigationStore.CurrentViewModel;
            // The string must match the property name for the window's binding to update.
            RaisePropertyChanged("CurrentViewModel");
        }
    }
}
