/*
 * Shared base for the app's WPF view models: it raises property-change notifications, loads
 * settings from a JSON file embedded in the assembly, and calls a web API. The constructor builds
 * the configuration and kills the process if that fails, so later calls to GetApiURL can rely on
 * config being set. PostJson picks the base URL from that configuration, posts a JSON body over
 * one shared HttpClient and returns the parsed reply or null. SignIn builds on PostJson, either
 * setting the error properties or storing the login reply in UserDetails and in application-wide
 * resources. The rest holds navigation commands and the flags that views bind to.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows;

namespace identity_auth_windows.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName supplies the calling member's name; the setters below
        /// pass their names explicitly instead.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        //生存期間中、１つHttpClientのインスタンスを使用するよう Statefieldをつける
        public static readonly HttpClient client = new HttpClient();

        private readonly IConfiguration config;

        //コンストラクタ
        public ViewModelBase()
        {
            //設定ファイルの読み込み
            try
            {
                // A missing resource makes the builder null, so Build throws and control lands in
                // the catch below like any other load failure.
                var builder = InitializeConfigBuilder();
                config = builder.Build();
            }
            catch (Exception)
            {
                MessageBox.Show("設定の読み込む問題が発生したため、プログラムを開始出来ません。", "nkysエラー", MessageBoxButton.OK, MessageBoxImage.Error);
                // Killing the process right after the dialog means no instance ever runs on with
                // config unassigned.
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        /// <returns></returns>
        private ConfigurationBuilder InitializeConfigBuilder()
        {
            //appsettings.jsonの置き場所を探す
            Assembly assembly = Assembly.GetExecutingAssembly();

            // A manifest resource name is the assembly's default namespace followed by the file
            // name.
            string appsettings = "identity_auth_windows.appsettings.json";
            using (Stream stream = assembly.GetManifestResourceStream(appsettings))
            {
                if (stream != null)
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        string json = sr.ReadToEnd();
                        // The JSON is copied into a MemoryStream because AddJsonStream reads its
                        // stream only when Build runs, after these using blocks have disposed the
                        // resource stream; the cast is needed because AddJsonStream returns
                        // IConfigurationBuilder.
                        return (ConfigurationBuilder)new ConfigurationBuilder()
                            .AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(json)));
                    }
                }
            }
            return null;

        }

        //デバッグ時に.NETにログ出力させないためのメソッド
        protected void DebugMessage(string message)
        {
        }

        /// <summary>
        /// 環境変数を読んで適切なAPIを生成する
        /// </summary>
        /// <returns></returns>
        protected string GetApiURL()
        {
            // Production is chosen only when Environment equals "Production" exactly; anything
            // else uses DevApi. A present, non-empty Version is appended after a slash, so URL "U"
            // with Version "v1" gives "U/v1", while an empty Version gives just "U".
            return config.GetSection("Environment").Exists() && config["Environment"].Equals("Production")
                ? config.GetSection("ProdApi:Version").Exists() && config["ProdApi:Version"].Length > 0
                    ? config["ProdApi:URL"] + "/" + config["ProdApi:Version"]
                    : config["ProdApi:URL"]
                : config.GetSection("DevApi:Version").Exists() && config["DevApi:Version"].Length > 0
                    ? config["DevApi:URL"] + "/" + config["DevApi:Version"]
                    : config["DevApi:URL"];
        }

        //応答の項目名はモデルのとおり、VerifyCardResponseContentDataはフィールドで受け取る
        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// APIへJSONをPOSTして応答を読み取る。接続できない、または読み取れない場合はnull
        /// </summary>
        protected T PostJson<T>(string route, object body, string token = null) where T : class
        {
            try
            {
                // The route is appended directly to the base URL, so it has to carry its own
                // leading separator.
                var request = new HttpRequestMessage(HttpMethod.Post, GetApiURL() + route)
                {
                    Content = JsonContent.Create(body)
                };
                // The token goes on this request rather than on the shared client's default
                // headers, so calls with different tokens don't affect each other.
                if (token != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // Send blocks the calling thread until the response arrives, and the status code
                // is not checked: an error response still has its body parsed as T.
                var response = client.Send(request);
                return response.Content.ReadFromJsonAsync<T>(jsonOptions).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                // Network failures, bad URLs and bodies that aren't valid JSON for T all end up as
                // this null.
                return null;
            }
        }

        /// <summary>
        /// ログインAPIを呼び、成功時は応答をLogoutCommandが消すキーに保存してtrueを返す。
        /// 失敗時はメッセージをエラー表示に出してfalseを返す
        /// </summary>
        protected bool SignIn(string route, object body, string token = null)
        {
            // A null reply means PostJson could not connect or parse; a reply with success false
            // is a rejection from the server.
            var reply = PostJson<Models.LoginResponseContent>(route, body, token);
            if (reply == null || !reply.success)
            {
                // The server's message is used when present; otherwise a fixed "cannot connect to
                // the server" text is shown.
                ModalErrorMessage = reply?.message ?? "サーバーに接続できません。";
                ErrorIsVisible = true;
                return false;
            }

            UserDetails = reply;
            // Application resources belong to the UI thread, so the writes are marshalled through
            // the dispatcher in case SignIn runs on a worker thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var resources = Application.Current.Resources;
                resources["Token"] = reply.token;
                if (reply.user != null) resources["User"] = reply.user;
                if (reply.personal_account != null) resources["PersonalAccount"] = reply.personal_account;
                if (reply.corporate_acct != null) resources["CorporateAccount"] = reply.corporate_acct;
                if (reply.reference != null) resources["ReferenceNumber"] = reply.reference;
                // LoginType prefers personal, then corporate, and falls back to "reference" when
                // neither account is present, even if reference is also null.
                Application.Current.Properties["LoginType"] = reply.personal_account != null ? "personal"
                    : reply.corporate_acct != null ? "corporate" : "reference";
            });
            return true;
        }

        private object _currentViewModel;

        public object CurrentViewModel
        {
            get { return _currentViewModel; }
            set
            {
                // Assigning the same instance again leaves the field untouched.
                if (_currentViewModel != value)
                {
                    _currentViewModel = value;
                }
            }
        }

        /// <summary>
        /// 認証のユーザー認証情報
        /// </summary>
        private Models.LoginResponseContent _userDetails;
        /// <summary>
        /// Set by SignIn to the full login reply after a successful call.
        /// </summary>
        public Models.LoginResponseContent UserDetails
        {
            get => _userDetails;
            set
            {
                _userDetails = value;
            }
        }

        private Commands.CommandBase _navigateReturnCommand;
        public Commands.CommandBase NavigateReturnCommand
        {
            get => _navigateReturnCommand;
            set
            {
                _navigateReturnCommand = value;
            }
        }

        private Commands.LogoutCommand _logoutCommand;
        public Commands.LogoutCommand LogoutCommand
        {
            get => _logoutCommand;
            set
            {
                _logoutCommand = value;
            }
        }

        private Commands.HomeCommand _homeCommand;
        public Commands.HomeCommand HomeCommand
        {
            get => _homeCommand;
            set
            {
                _homeCommand = value;
            }
        }

        private bool _modalIsVisible;
        public bool ModalIsVisible
        {
            get => _modalIsVisible;
            set
            {
                // Each of these flag setters raises PropertyChanged on every assignment, including
                // one with an unchanged value.
                _modalIsVisible = value;
                RaisePropertyChanged("ModalIsVisible");
            }
        }

        private bool _errorIsVisible;
        public bool ErrorIsVisible
        {
            get => _errorIsVisible;
            set
            {
                // Set to true together with ModalErrorMessage when SignIn fails.
                _errorIsVisible = value;
                RaisePropertyChanged("ErrorIsVisible");
            }
        }

        private string _modalErrorMessage;
        public string ModalErrorMessage
        {
            get => _modalErrorMessage;
            set
            {
                _modalErrorMessage = value;
                RaisePropertyChanged("ModalErrorMessage");
            }
        }

        private bool _taskRunning;
        public bool TaskRunning
        {
            get => _taskRunning;
            set
            {
                // TaskRunning and ModalTaskRunning are separate busy flags, one for the main view
                // and one for the modal.
                _taskRunning = value;
                RaisePropertyChanged("TaskRunning");
            }
        }

        private bool _modalTaskRunning;
        public bool ModalTaskRunning
        {
            get => _modalTaskRunning;
            set
            {
                _modalTaskRunning = value;
                RaisePropertyChanged("ModalTaskRunning");
            }
        }
    }
}
