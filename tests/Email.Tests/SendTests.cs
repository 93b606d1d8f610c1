using System.Collections.Generic;
using System.IO;
using System.Linq;
using Email;
using MimeKit;
using Xunit;

namespace Email.Tests
{
    public class SendTests
    {
        /// <summary>
        /// One fixed temp folder, shared by both tests.
        /// </summary>
        private static string folder = Path.Combine(Path.GetTempPath(), "email-send");

        // Written once: under Mono, disposing a MailMessage leaves its attachments' files open.
        static SendTests()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "report.txt"), "report body");
            File.WriteAllBytes(Path.Combine(folder, "pic.png"), new byte[] { 137, 80, 78, 71 });
        }

        public SendTests()
        {
            ReceiveTests.Clear();
        }

        private int Send(string attachment)
        {
            // Each dictionary maps a file name to the folder that holds it.
            return MailSet.SendMail("sender@localhost", "alice@localhost", "Alice", "sender", "secret", "Hello", "<p>Hi <b>Alice</b></p>",
                new Dictionary<string, string> { { attachment, folder } }, new Dictionary<string, string> { { "pic.png", folder } },
                "localhost", "1", new string[] { "carol@localhost", "", "dave@localhost" }, "sender", "");
        }

        [Fact]
        public void SendMailDeliversHtmlWithCcAndAttachments()
        {
            // 0 means the mail was sent.
            Assert.Equal(0, this.Send("report.txt"));

            string[] delivered = Directory.GetFiles(ReceiveTests.Maildir + "new");
            Assert.Single(delivered);
            MimeMessage message = MimeMessage.Load(delivered[0]);
            Assert.Equal("Hello", message.Subject);
            Assert.Equal("<p>Hi <b>Alice</b></p>", message.HtmlBody.TrimEnd());
            // The empty Cc entry is skipped, so only carol and dave arrive.
            Assert.Equal(new string[] { "carol@localhost", "dave@localhost" }, message.Cc.Mailboxes.Select(m => m.Address));
            // The attachment and the inline picture both arrive as attachments, in that order.
            Assert.Equal(new string[] { "report.txt", "pic.png" }, message.Attachments.OfType<MimePart>().Select(p => p.FileName));
        }

        [Fact]
        public void SendMailWithAMissingAttachmentSendsNothingAndLogs()
        {
            int sent = 0;
            string logged = EmailProcessTests.Logged(() => sent = this.Send("missing.txt"));
            // A missing attachment makes the call return -1 before anything is delivered.
            Assert.Equal(-1, sent);

            Assert.Equal(0, ReceiveTests.MailboxCount());
            // The failure is written to the server log.
            Assert.Contains("发送邮件发生异常", logged);
        }
    }
}
