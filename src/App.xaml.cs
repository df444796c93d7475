/*
 * Starts the app by creating one NavigationStore that the main window's view model and every
 * screen share. The landing page is put into the store first, because MainViewModel's constructor
 * copies whatever the store holds at that moment.
 */
using System.Windows;
using identity_auth_windows.Stores;
using identity_auth_windows.ViewModels;
using identity_auth_windows.Views;

namespace identity_auth_windows
{
    /// <summary>
    /// 起動：ランディングページを表示するメインウィンドウを開く
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            var navigationStore = new NavigationStore();
            navigationStore.CurrentViewModel = new LandingPageViewModel(navigationStore);

            MainWindow = new MainWindow { DataContext = new MainViewModel(navigationStore) };
            MainWindow.Show();

            base.OnStartup(e);
        }
    }
}
