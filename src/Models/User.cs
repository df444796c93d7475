/*
 * User record with a credential link, timestamps and a username; the account-enabled flag is held
 * as a short rather than a bool.
 */
using System;

namespace identity_auth_windows.Models
{
    public class User
    {
        public DateTime created_at { get; set; }

        public string displayed_password { get; set; }

        public int id { get; set; }

        public short is_acct_enabled { get; set; }

        public DateTime updated_at { get; set; }

        public int user_credential_id { get; set; }

        public string user_credential_type { get; set; }

        public string username { get; set; }
    }
}
