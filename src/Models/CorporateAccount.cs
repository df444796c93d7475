/*
 * Corporate account data; although it derives from ObservableObject, its auto-properties raise no
 * PropertyChanged when set.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace identity_auth_windows.Models
{
    public class CorporateAccount : ObservableObject
    {
        public string associate { get; set; }

        public string display_name { get; set; }

        public string email { get; set; }

        public int id { get; set; }

        public string name { get; set; }

        public string registration_number { get; set; }
    }
}
