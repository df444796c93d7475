/*
 * Holds the current screen's view model and announces changes to it. The event fires only when a
 * different instance is assigned; assigning the same one again does nothing. Handlers run on
 * whichever thread made the assignment.
 */
using System;
using identity_auth_windows.ViewModels;

namespace identity_auth_windows.Stores
{
    public class NavigationStore
    {
        private ViewModelBase _currentViewModel;

        public event Action CurrentViewModelChanged;

        public ViewModelBase CurrentViewModel
        {
            get => _currentViewModel;
            set
            {
                if (_currentViewModel != value)
                {
                    _currentViewModel = value;
                    OnCurrentViewModelChanged();
                }
            }
        }

        private void OnCurrentViewModelChanged()
        {
            CurrentViewModelChanged?.Invoke();
        }
    }
}
