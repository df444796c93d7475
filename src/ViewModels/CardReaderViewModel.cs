/*
 * Reads the inserted card with the PIN typed into Password. GetCardBasicPersonalInfo asks the
 * shared eKYCLibraryService for the basic details and then for the signed result. It builds a
 * MyNumberCardInfo that also carries fields taken from the signing certificate. The read command
 * is given the navigation store, this view model and the service.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using identity_auth_windows.Commands;
using identity_auth_windows.Models;
using identity_auth_windows.Services;
using identity_auth_windows.Stores;

namespace identity_auth_windows.ViewModels
{
    /// <summary>
    /// カードリーダー画面：暗証番号を入力してカードを読み取る
    /// </summary>
    public class CardReaderViewModel : ViewModelBase
    {
        private readonly eKYCLibraryService _lib;

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                // The string must match the property name for bindings to pick up the change.
                RaisePropertyChanged("Password");
            }
        }

        public CommandBase ChangeModalVisCommand { get; }

        public CommandBase ChangeErrorVisCommand { get; }

        public CommandBase CardReaderGetInfoCommand { get; }

        public CardReaderViewModel(NavigationStore navigationStore, eKYCLibraryService lib)
        {
            _lib = lib;
            ChangeModalVisCommand = new ChangeModalVisCommand<CardReaderViewModel>(this);
            ChangeErrorVisCommand = new ChangeErrorVisCommand<CardReaderViewModel>(this);
            CardReaderGetInfoCommand = new CardReaderGetInfoCommand(navigationStore, this, lib);
            HomeCommand = new HomeCommand(
                new NavigationService<HomeViewModel>(navigationStore, () => new HomeViewModel(navigationStore)), lib);
        }

        /// <summary>
        /// 暗証番号で基本情報と署名結果を読み取り、署名証明書の情報を加える。読み取りに失敗した場合はnull
        /// </summary>
        public MyNumberCardInfo GetCardBasicPersonalInfo()
        {
            var basic = _lib.GetCardBasicInfo(Password);
            // The signed read is attempted only after the basic read succeeds. A wrong PIN makes
            // either read give null, which this method passes on as null.
            if (basic == null) return null;

            var signed = _lib.GetCardSignedInfo(Password);
            if (signed == null) return null;

            // signingCert holds the certificate as Base64 text. Its subject, issuer, NotBefore and
            // NotAfter (the last two in local time) fill the extra details.
            var cert = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(signed.signingCert));
            return new MyNumberCardInfo
            {
                basic = basic,
                signed = signed,
                extra = new CardExtraDetails
                {
                    subjectName = cert.Subject,
                    issuerName = cert.Issuer,
                    issueDateTime = cert.NotBefore,
                    expiryDateTime = cert.NotAfter
                }
            };
        }
    }
}
