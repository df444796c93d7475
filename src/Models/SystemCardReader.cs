/*
 * One reader reported by the card library, identified by its index.
 */
namespace identity_auth_windows.Models
{
    public class SystemCardReader
    {
        public int cardType { get; set; }

        public int index { get; set; }

        public bool initialized { get; set; }

        public string name { get; set; }

        public bool supervised { get; set; }

        public SystemCardReader(int i, string n)
        {
            index = i;
            name = n;
            initialized = false;
            supervised = false;
            // -1 means no card type has been recorded yet; reader selection sets it to the
            // accepted type when it picks this reader.
            cardType = -1;
        }
    }
}
