/*
 * Tests SmtpSender against a scripted SMTP server that runs on a background task over loopback.
 * Send starts listening before sending, answers each command with a canned reply and records every
 * client line up to the DATA terminator. The fact checks those lines for login, headers and
 * attachment. The theory varies the reply to MAIL or the sender address and checks the exception
 * category.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
namespace Rendario.Mail.Tests {
    public class SmtpSenderTests {
        const string Ann = "ann@example.com";
        // Plays one SMTP session on a free loopback port and returns the lines the client sent.
        private static List<string> Send(string from, string mailReply) {
            // Port 0 lets the operating system choose a free port; the real number is read back
            // from LocalEndpoint for the settings.
            TcpListener listener = new(IPAddress.Loopback, 0);
            listener.Start();
            List<string> lines = new();
            // The list is filled on this task and read by the caller only after session.Wait
            // returns.
            Task session = Task.Run(() => {
                Stream stream = listener.AcceptTcpClient().GetStream();
                StreamReader reader = new(stream);
                StreamWriter writer = new(stream) { AutoFlush = true, NewLine = "\r\n" };
                writer.WriteLine("220 test");
                string line = "";
                // The session ends at the lone "." that closes DATA, before QUIT.
                while (line != ".") {
                    lines.Add(line = reader.ReadLine());
                    // Picks the reply by the command's first word. The EHLO reply spans two lines
                    // so that AUTH LOGIN is advertised, and any other command gets 250.
                    writer.WriteLine(line.Split(' ')[0] switch { "EHLO" => "250-test\r\n250 AUTH LOGIN", "AUTH" => "334 ok", "MAIL" => mailReply, "DATA" => "354 ok", _ => "250 ok" });
                }
            });
            new SmtpSender().SendMail(
                new MailMessage {
                    From = from, Subject = "Report", Body = "<b>Totals</b>", BodyFormat = MessageBodyFormat.Html,
                    Recipients = new[] { new Recipient { Address = Ann }, new Recipient { Address = "bob@example.com", DisplayName = "Bob" } }
                },
                new MailServerSettings { Address = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port, AuthenticationRequired = true },
                new Credentials { Username = "ann", EncodedPassword = "czNjcmV0" },
                new[] { new Attachment { Name = "a.bin", Data = new byte[] { 1, 2, 3 } } });
            // If SendMail throws, this wait is skipped and the exception goes straight to the
            // test.
            session.Wait();
            return lines;
        }

        [Fact]
        public void SendMailDeliversMessageAfterLogin() {
            List<string> lines = Send(Ann, "250 ok");
            Assert.Contains("czNjcmV0", lines); // Base64 of the decoded password, as stored
            Assert.Contains("To: ann@example.com, \"Bob\" <bob@example.com>", lines);
            Assert.Contains(lines, l => l.StartsWith("Content-Type: text/html"));
            Assert.Contains(lines, l => l.EndsWith("name=a.bin"));
            Assert.Contains("AQID", lines);
        }

        /// <summary>
        /// The reply to MAIL picks the expected category: 450 busy, 552 storage limit, 530 not
        /// permitted, 554 other. An empty sender is also expected to give Other.
        /// </summary>
        [Theory]
        [InlineData(Ann, "450 busy", SendMailErrorCategory.ServerBusy)]
        [InlineData(Ann, "552 full", SendMailErrorCategory.ServerStorageLimitReached)]
        [InlineData(Ann, "530 tls", SendMailErrorCategory.ClientNotPermitted)]
        [InlineData(Ann, "554 failed", SendMailErrorCategory.Other)]
        [InlineData("", "250 ok", SendMailErrorCategory.Other)]
        public void SendMailFailureCarriesCategory(string from, string mailReply, SendMailErrorCategory category) {
            Assert.Equal(category, Assert.Throws<SendMailException>(() => Send(from, mailReply)).Category);
        }
    }
}
