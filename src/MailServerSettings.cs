/*
 * Connection settings and login data for a mail server, with CryptoString turning a stored
 * password back into text.
 */
namespace Rendario.Mail {
    public class MailServerSettings {
        public string Address { get; set; }
        public int Port { get; set; } = 25;
        public int TimeoutSeconds { get; set; } = 30;
        public bool EnableSsl { get; set; }
        public bool AuthenticationRequired { get; set; }
    }
    public class Credentials {
        public string Username { get; set; }
        public string EncodedPassword { get; set; }
    }
    public static class CryptoString {
        public static string Decode(string encoded) {
            // Converts from Base64, then reads the bytes as UTF-8; Convert throws FormatException
            // on malformed input and ArgumentNullException on null.
            return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(encoded));
        }
    }
}
