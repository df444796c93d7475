/*
 * Reads the card's basic personal details on a worker thread and, when they come back, opens the
 * card information screen with them. The library service given to this command is handed on to the
 * new CardInfoViewModel, so the same reader session carries over. While reading, ModalTaskRunning
 * is set and a wait cursor is shown. Both are reset on every path, including an exception.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using identity_auth_windows.Stores;
using identity_auth_windows.ViewModels;
using identity_auth_windows.Services;
using identity_auth_windows.Models;

namespace identity_auth_windows.Commands
{
    public class CardReaderGetInfoCommand : CommandBase
    {
        private readonly NavigationStore _navigationStore;

        /// <summary>
        /// Not closed here; it is passed on to the next screen's view model.
        /// </summary>
        private readonly eKYCLibraryService _lib;
        private readonly CardReaderViewModel _viewModel;

        public CardReaderGetInfoCommand(NavigationStore navigationStore, CardReaderViewModel viewModel,
            eKYCLibraryService lib)
        {
            _navigationStore = navigationStore;
            _viewModel = viewModel;
            _lib = lib;
        }

        public override void Execute(object parameter)
        {
            Task.Run(() =>
            {
                _viewModel.ModalTaskRunning = true;
                Application.Current!.Dispatcher.Invoke(() => {Mouse.OverrideCursor = Cursors.Wait;});
                try
                {
                    var info = _viewModel.GetCardBasicPersonalInfo();
                    Application.Current!.Dispatcher.Invoke(() => {Mouse.OverrideCursor = null;});

                    // A null result leaves the user on this screen with no message; only an
                    // exception shows the error overlay.
                    if (info != null)
                        new NavigationService<CardInfoViewModel>(_navigationStore,
                            () => new CardInfoViewModel(_navigationStore, _lib, info)).Navigate();

                    Application.Current!.Dispatcher.Invoke(() => {Mouse.OverrideCursor = null;});
                    _viewModel.ModalTaskRunning = false;
                }
                catch (Exception)
                {
                    // Any exception resets the cursor and the busy flag and shows an error overlay
                    // over this screen.
                    Application.Current!.Dispatcher.Invoke(() => {Mouse.OverrideCursor = null ;});
                    _viewModel.ModalTaskRunning = false;
                    _viewModel.ModalErrorMessage = "ICカードを読み取れません。";
                    _viewModel.ErrorIsVisible = true;
                }
            });
        }
    }
}
