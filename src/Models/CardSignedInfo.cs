/*
 * Parts of the signed result read from the card; each string stays null when the library returned
 * it empty.
 */
namespace identity_auth_windows.Models
{
    public class CardSignedInfo
    {
        public string expectedHash { get; set; }

        public string hashAlgOid { get; set; }

        public string signature { get; set; }

        public string signingCert { get; set; }
    }
}
