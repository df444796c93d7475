/*
 * Holds the card's expiry and issue dates as DateTime, with string views in yyyy/MM/dd form.
 * Setting a string that does not match that form makes ParseExact throw FormatException.
 */
using System;
using System.Globalization;

namespace identity_auth_windows.Models
{
    public class CardExtraDetails
    {
        public DateTime expiryDateTime { get; set; }

        public string expiryDate
        {
            // The slash in the format stands for the current culture's date separator, so under a
            // culture that uses dots, both this text and the parsed input use dots.
            get => expiryDateTime.ToString("yyyy/MM/dd");
            set => expiryDateTime = DateTime.ParseExact(value, "yyyy/MM/dd", CultureInfo.CurrentCulture);
        }

        public DateTime issueDateTime { get; set; }

        public string issueDate
        {
            get => issueDateTime.ToString("yyyy/MM/dd");
            set => issueDateTime = DateTime.ParseExact(value, "yyyy/MM/dd", CultureInfo.CurrentCulture);
        }

        public string issuerName { get; set; }

        public string subjectName { get; set; }
    }
}
