/*
 * Toggles a view model's modal and sets TaskRunning to the same value. Opening the modal marks the
 * screen busy, and closing it clears the busy flag, whatever the flag was before.
 */
using identity_auth_windows.ViewModels;

namespace identity_auth_windows.Commands
{
    public class ChangeModalVisCommand<TViewModel> : CommandBase where TViewModel : ViewModelBase
    {
        private readonly TViewModel _viewModel;

        public ChangeModalVisCommand(TViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            if (_viewModel.ModalIsVisible)
            {
                _viewModel.ModalIsVisible = false;
                _viewModel.TaskRunning = false;
            }
            else
            {
                _viewModel.ModalIsVisible = true;
                _viewModel.TaskRunning = true;
            }
        }
    }
}
