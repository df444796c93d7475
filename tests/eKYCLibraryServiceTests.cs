using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using identity_auth_windows.Services;
using Xunit;

namespace identity_auth_windows.Tests
{
    /// <summary>
    /// A card made by the test: its key and certificate, and card.txt in the working directory, where
    /// the card library stand-in (stubs/ekyc) looks for the card in the second reader.
    /// </summary>
    public sealed class CardFixture : IDisposable
    {
        public const string Pin = "1234";
        public readonly string CardFile = Path.Combine(Directory.GetCurrentDirectory(), "card.txt");
        public readonly X509Certificate2 Certificate;
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public CardFixture()
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=山田 花子", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // The certificate is valid from a day ago, so it is already in force when read, and it
            // lasts for a year.
            Certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            File.WriteAllText(Path.Combine(_folder, "key.pem"), key.ExportPkcs8PrivateKeyPem());
            File.WriteAllText(Path.Combine(_folder, "cert.pem"), Certificate.ExportCertificatePem());
            // The file has one key=value line for each field. The birth date is written as
            // yyyyMMdd, and the tests expect gender 2 to come back as 女性.
            File.WriteAllText(CardFile,
                $"pin={Pin}\nname=山田 花子\nbirthdate=19900401\ngender=2\naddress=東京都千代田区千代田1-1\n" +
                $"key={Path.Combine(_folder, "key.pem")}\ncert={Path.Combine(_folder, "cert.pem")}\n");
        }

        public void Dispose()
        {
            // Removes the card file from the working directory, and the temporary folder together
            // with the key and certificate in it.
            File.Delete(CardFile);
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// Reads the card as CardReaderInitCommand and CardReaderViewModel do: the service loads the library
    /// by the name that HomeViewModel gives, then picks the first reader that holds a card.
    /// </summary>
    public class eKYCLibraryServiceTests : IClassFixture<CardFixture>
    {
        private readonly CardFixture _card;

        public eKYCLibraryServiceTests(CardFixture card)
        {
            _card = card;
        }

        private static eKYCLibraryService ConnectReader()
        {
            var lib = new eKYCLibraryService("ekyc", IntPtr.Zero);
            // A null Handle means the library failed to load, as the third test shows for an
            // unknown name.
            Assert.NotNull(lib.Handle);
            lib.SetupUsingFirstValidReader();
            return lib;
        }

        [Fact]
        public void PicksTheReaderHoldingTheCardAndReadsItsBasicInfoWithThePin()
        {
            var lib = ConnectReader();
            try
            {
                Assert.True(lib.HasValidCardReader());

                var basic = lib.GetCardBasicInfo(CardFixture.Pin);
                Assert.Equal("山田 花子", basic.name);
                Assert.Equal(new DateTime(1990, 4, 1), basic.birthdate);
                Assert.Equal("女性", basic.gender);
                Assert.Equal("東京都千代田区千代田1-1", basic.address);

                // A wrong PIN gives null from both reads.
                Assert.Null(lib.GetCardBasicInfo("9999"));
                Assert.Null(lib.GetCardSignedInfo("9999"));
            }
            finally
            {
                lib.Close();
            }
        }

        [Fact]
        public void SignedResultVerifiesWithTheCertificatesKeyOverTheExpectedHash()
        {
            var lib = ConnectReader();
            try
            {
                var signed = lib.GetCardSignedInfo(CardFixture.Pin);

                var certificate = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(signed.signingCert));
                // A matching thumbprint shows that the signature came from the fixture's
                // certificate and key.
                Assert.Equal(_card.Certificate.Thumbprint, certificate.Thumbprint);
                var hash = Convert.FromBase64String(signed.expectedHash);
                Assert.Equal(SHA256.HashData(Encoding.UTF8.GetBytes("treasury")), hash);
                // This is the OID of SHA-256, which matches the hash checked above.
                Assert.Equal("2.16.840.1.101.3.4.2.1", signed.hashAlgOid);
                using var key = certificate.GetRSAPublicKey();
                // VerifyHash checks the signature over the given hash without hashing it again,
                // using PKCS#1 v1.5 padding.
                Assert.True(key.VerifyHash(hash, Convert.FromBase64String(signed.signature),
                    HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
            finally
            {
                lib.Close();
            }
        }

        [Fact]
        public void WithNoLibraryOrNoCardNothingIsConnected()
        {
            Assert.Null(new eKYCLibraryService("no-such-library", IntPtr.Zero).Handle);

            var aside = _card.CardFile + ".aside";
            // With the card file moved away no reader holds a card, yet the library still loads.
            File.Move(_card.CardFile, aside);
            try
            {
                var lib = ConnectReader();
                Assert.False(lib.HasValidCardReader());
            }
            finally
            {
                // The file is put back in finally, so that the fixture's Dispose still finds it.
                File.Move(aside, _card.CardFile);
            }
        }
    }
}
