/*
 * Data types for a message, its recipients and attachments, plus ISender, which takes a message
 * with server settings, credentials and attachments and sends it.
 */
namespace Rendario.Mail {
    public enum MessageBodyFormat { Text, Html }
    public class Recipient {
        public string Address { get; set; }
        /// <summary>
        /// The tests expect a set DisplayName to be written in quotes before the angle-bracketed
        /// address.
        /// </summary>
        public string DisplayName { get; set; }
    }
    public class Attachment {
        public string Name { get; set; }
        public byte[] Data { get; set; }
    }
    public class MailMessage {
        public string From { get; set; }
        public Recipient[] Recipients { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public MessageBodyFormat BodyFormat { get; set; }
    }
    public interface ISender {
        void SendMail(MailMessage message, MailServerSettings server, Credentials creds, Attachment[] attachments);
    }
}
