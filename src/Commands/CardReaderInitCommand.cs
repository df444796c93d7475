/*
 * Loads the card library and picks a reader on a worker thread, then opens the card reader screen
 * with that service. If the library handle is null, or no reader with an accepted card is found,
 * it shows an error overlay; when the library loaded, it is closed first. An exception instead
 * closes the service and shows the modal. The busy flag and wait cursor are set at the start and
 * cleared on each path.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Threading.Tasks;
using identity_auth_windows.Services;
using identity_auth_windows.Stores;
using identity_auth_windows.ViewModels;

namespace identity_auth_windows.Commands
{
    public class CardReaderInitCommand : CommandBase
    {
        private readonly string _libName;
        private readonly NavigationStore _navigationStore;
        private readonly HomeViewModel _viewModel;

        public CardReaderInitCommand(string libName, NavigationStore navigationStore, HomeViewModel viewModel)
        {
            _libName = libName;
            _viewModel = viewModel;
            _navigationStore = navigationStore;
        }

        public override void Execute(object parameter)
        {
            // MainWindow may only be read on the UI thread, so the native window handle is taken
            // here, before the worker thread starts; reader setup later passes it to the library.
            var windowHandle = new WindowInteropHelper(Application.Current.MainWindow!).Handle;
            Task.Run(() =>
            {
                _viewModel.TaskRunning = true;
                Application.Current!.Dispatcher.Invoke(() => {Mouse.OverrideCursor = Cursors.Wait;});
                // Declared outside the try so the catch can close a service that was created
                // before the failure; if construction itself threw, it is still null.
                eKYCLibraryService ekyc = null;
                try
                {
                    // Each run loads the library again, and this instance is passed on to
                    // CardReaderViewModel; a run that connects no reader closes it.
                    ekyc = new eKYCLibraryService(_libName, windowHandle);
                    // Starts true and becomes false on either failure branch; after the cursor is
                    // reset, it decides whether the error overlay is shown.
                    var functionResult = true;
                    if (ekyc.Handle != null)
                    {
                        ekyc.SetupUsingFirstValidReader();

                        // True only when setup found a reader whose card type check returned 2.
                        if (ekyc.HasValidCardReader())
                            new NavigationService<CardReaderViewModel>(_navigationStore,
                                () => new CardReaderViewModel(_navigationStore, ekyc)).Navigate();
                        else
                        {
                            ekyc.Close();
                            functionResult = false;
                        }
                    }
                    else
                    {
                        functionResult = false;
                    }

                    Application.Current!.Dispatcher.Invoke(() => {Mouse.OverrideCursor = null;});
                    _viewModel.TaskRunning = false;
                    if (!functionResult)
                    {
                        _viewModel.ModalErrorMessage = "ICカードに接続できません。\nICカードまたはカードリーダーが接続さ\nれているかご確認ください。";
                        _viewModel.ErrorIsVisible = true;
                    }
                }
                catch (Exception)
                {
                    ekyc?.Close();
                    Application.Current!.Dispatcher.Invoke(() => {Mouse.OverrideCursor = null ;});
                    _viewModel.TaskRunning = false;
                    _viewModel.ModalIsVisible = true;
                }
            });
        }
    }
}
