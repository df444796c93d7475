/*
 * Basic card holder details; a field the card returned empty stays null, and birthdate stays at
 * DateTime's default.
 */
using System;

namespace identity_auth_windows.Models
{
    public class CardBasicInfo
    {
        public string address { get; set; }
        public DateTime birthdate { get; set; }

        public string gender { get; set; }

        public string name { get; set; }
    }
}
