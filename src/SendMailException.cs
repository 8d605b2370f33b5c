/*
 * An exception that tags a send failure with a category, so callers can branch on it without
 * parsing server text.
 */
using System;
namespace Rendario.Mail {
    public enum SendMailErrorCategory { Other, ServerBusy, ServerStorageLimitReached, ClientNotPermitted }
    public class SendMailException : Exception {
        public SendMailException(SendMailErrorCategory category, string message, Exception innerException) : base(message, innerException) {
            Category = category;
        }
        public SendMailErrorCategory Category { get; }
    }
}
