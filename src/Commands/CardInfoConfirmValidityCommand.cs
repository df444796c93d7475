/*
 * Runs card confirmation on a worker thread: it marks the view model busy, shows a wait cursor,
 * asks the view model to send the card data for confirmation, and then either moves to the
 * validated screen or shows an error overlay. Cursor changes go through the dispatcher because
 * Mouse.OverrideCursor belongs to the UI thread. The busy flag is cleared after either outcome.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using identity_auth_windows.Services;
using identity_auth_windows.ViewModels;

namespace identity_auth_windows.Commands
{
    public class CardInfoConfirmValidityCommand : CommandBase
    {
        private readonly CardInfoViewModel _viewModel;
        private readonly NavigationService<CardValidatedViewModel> _navigationService;

        public CardInfoConfirmValidityCommand(NavigationService<CardValidatedViewModel> navigationService,
            CardInfoViewModel viewModel)
        {
            _navigationService = navigationService;
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            Task.Run(() =>
            {
                _viewModel.TaskRunning = true;
                Application.Current!.Dispatcher.Invoke(() => { Mouse.OverrideCursor = Cursors.Wait; });

                var result = _viewModel.SendForConfirmation();

                // Navigate runs on this worker thread, so the store's CurrentViewModelChanged
                // handlers also run here.
                if (result)
                    _navigationService.Navigate();
                else
                {
                    _viewModel.ModalErrorMessage = "無効な操作が行われました。\nまたはカードの有効期限が切れています。";
                    _viewModel.ErrorIsVisible = true;
                }

                Application.Current!.Dispatcher.Invoke(() => { Mouse.OverrideCursor = null; });
                _viewModel.TaskRunning = false;
            });
        }
    }
}
