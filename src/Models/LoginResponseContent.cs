/*
 * Login reply: success flag, message, token and reference, with nested user, personal account and
 * corporate account objects.
 */
namespace identity_auth_windows.Models
{
    public class LoginResponseContent
    {
        public CorporateAccount corporate_acct { get; set; }

        public string message { get; set; }

        public PersonalAccount personal_account { get; set; }

        public string reference { get; set; }

        public bool success { get; set; }

        public string token { get; set; }

        public User user { get; set; }
    }
}
