/*
 * Toggles a view model's error overlay and sets TaskRunning to the same value. Showing the error
 * marks the screen busy, and dismissing it clears the busy flag, whatever the flag was before.
 */
using identity_auth_windows.ViewModels;

namespace identity_auth_windows.Commands
{
    public class ChangeErrorVisCommand<TViewModel> : CommandBase where TViewModel : ViewModelBase
    {
        private readonly TViewModel _viewModel;

        public ChangeErrorVisCommand(TViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            if (_viewModel.ErrorIsVisible)
            {
                _viewModel.ErrorIsVisible = false;
                _viewModel.TaskRunning = false;
            }
            else
            {
                _viewModel.ErrorIsVisible = true;
                _viewModel.TaskRunning = true;
            }
        }
    }
}
