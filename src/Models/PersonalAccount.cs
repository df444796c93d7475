/*
 * Personal account data with the same fields as CorporateAccount plus an integer role; its
 * auto-properties raise no PropertyChanged despite the ObservableObject base.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace identity_auth_windows.Models
{
    public class PersonalAccount : ObservableObject
    {
        public string associate { get; set; }

        public string display_name { get; set; }

        public string email { get; set; }

        public int id { get; set; }

        public string name { get; set; }

        public string registration_number { get; set; }

        public int role { get; set; }
    }
}
