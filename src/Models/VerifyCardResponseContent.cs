/*
 * Card verification reply: success flag, message and status code, with nested data whose text and
 * eta are public fields rather than properties.
 */
using System;

namespace identity_auth_windows.Models
{
    public class VerifyCardResponseContent
    {
        public VerifyCardResponseContentData data { get; set; }

        public string message { get; set; }

        public bool success { get; set; }

        public int statusCode { get; set; }
    }

    public class VerifyCardResponseContentData
    {
        public string data;

        public DateTime eta;
    }
}
