/*
 * Groups the basic, extra and signed data read from one card.
 */
namespace identity_auth_windows.Models
{
    public class MyNumberCardInfo
    {
        public CardBasicInfo basic { get; set; }

        public CardExtraDetails extra { get; set; }

        public CardSignedInfo signed { get; set; }
    }
}
