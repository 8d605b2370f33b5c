/*
 * Sends a mail message over SMTP by copying the caller's message, recipients and attachments into
 * a System.Net.Mail message built from the server settings and optional credentials. Failures
 * surface as SendMailException: SMTP errors get a category from the status-code mapping below, and
 * other exceptions are wrapped with category Other.
 */
using System;
using System.IO;
using System.Net;
namespace Rendario.Mail {
    using System.Net.Mail;
    public class SmtpSender : ISender {
        public void SendMail(MailMessage message, MailServerSettings server, Credentials creds, Attachment[] attachments) {
            try {
                using SmtpClient client = new SmtpClient(server.Address, server.Port);
                // SmtpClient.Timeout is in milliseconds, so a setting of 30 seconds becomes 30000.
                client.Timeout = server.TimeoutSeconds * 1000;
                client.EnableSsl = server.EnableSsl;
                if (server.AuthenticationRequired) {
                    // A null or empty encoded password is passed as an empty string without being
                    // decoded.
                    client.Credentials = new NetworkCredential(creds.Username, string.IsNullOrEmpty(creds.EncodedPassword) ? "" : CryptoString.Decode(creds.EncodedPassword));
                }
                using System.Net.Mail.MailMessage mm = new System.Net.Mail.MailMessage();
                mm.From = new MailAddress(message.From);
                foreach (Recipient to in message.Recipients) {
                    mm.To.Add(new MailAddress(to.Address, to.DisplayName));
                }
                mm.Subject = message.Subject;
                mm.IsBodyHtml = message.BodyFormat == MessageBodyFormat.Html;
                mm.Body = message.Body;
                if (attachments != null) {
                    foreach (Attachment att in attachments) {
                        mm.Attachments.Add(new System.Net.Mail.Attachment(new MemoryStream(att.Data), att.Name));
                    }
                }
                try {
                    client.Send(mm);
                } catch (SmtpException se) {
                    throw new SendMailException(GetMailErrorCategory(se), "SMTP exception occurred", se);
                }
            } catch(SendMailException) {
                // A SendMailException raised for an SMTP error is rethrown unchanged, since
                // otherwise the general handler below would rewrap it and replace its category
                // with Other.
                throw;
            } catch (Exception ex) {
                throw new SendMailException(SendMailErrorCategory.Other, "SmtpSender.SendMail exception", ex);
            }
        }
        /// <summary>
        /// GeneralFailure and MailboxBusy both count as server busy, and any status code not listed
        /// falls back to Other.
        /// </summary>
        private SendMailErrorCategory GetMailErrorCategory(SmtpException e) {
            switch (e.StatusCode) {
                case SmtpStatusCode.GeneralFailure:
                case SmtpStatusCode.MailboxBusy:
                    return SendMailErrorCategory.ServerBusy;
                case SmtpStatusCode.ExceededStorageAllocation:
                    return SendMailErrorCategory.ServerStorageLimitReached;
                case SmtpStatusCode.MustIssueStartTlsFirst:
                case SmtpStatusCode.ClientNotPermitted:
                    return SendMailErrorCategory.ClientNotPermitted;
                default:
                    return SendMailErrorCategory.Other;
            }
        }
    }
}
