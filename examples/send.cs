/*
 * Sends one HTML greeting via SmtpSender; args hold server address, port, sender and recipient, in
 * that order.
 */
#:project ../src
using Rendario.Mail;

MailMessage message = new MailMessage {
    From = args[2], Recipients = new[] { new Recipient { Address = args[3] } },
    Subject = "Hello", Body = "<b>Hello</b>", BodyFormat = MessageBodyFormat.Html
};
try {
    new SmtpSender().SendMail(message, new MailServerSettings { Address = args[0], Port = int.Parse(args[1]) }, null, null);
    Console.WriteLine("Sent to " + args[3]);
} catch (SendMailException e) {
    // When there is no inner exception, nothing is printed after the colon.
    Console.WriteLine(e.Category + ": " + e.InnerException?.Message);
}
