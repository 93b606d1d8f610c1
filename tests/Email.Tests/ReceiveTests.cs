using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Email;
using Xunit;

namespace Email.Tests
{
    /// <summary>
    /// Each test starts with empty tables and an empty Maildir.
    /// </summary>
    public class ReceiveTests
    {
        // The one Maildir that stubs/dovecot.conf serves to every user.
        internal const string Maildir = "/var/lib/bradefen-mail/";

        /// <summary>
        /// An HTML body with a picture linked by cid, plus one attachment. The apostrophe in the
        /// body must survive being stored.
        /// </summary>
        internal const string Report = @"From: Sender Name <sender@example.com>
To: alice@localhost
Cc: carol@localhost, dave@localhost
Subject: Quarterly report
Date: Sun, 13 Dec 2026 10:00:00 +0000
MIME-Version: 1.0
Content-Type: multipart/mixed; boundary=""mixed""

--mixed
Content-Type: multipart/related; boundary=""related""

--related
Content-Type: text/html; charset=utf-8

<p>See <img src=""cid:pic1@example.com""> and Bob's notes</p>
--related
Content-Type: image/png
Content-Transfer-Encoding: base64
Content-ID: <pic1@example.com>

iVBORw0KGgo=
--related--
--mixed
Content-Type: application/octet-stream; name=""report.txt""
Content-Disposition: attachment; filename=""report.txt""
Content-Transfer-Encoding: base64

cmVwb3J0IGJvZHk=
--mixed--
";

        public ReceiveTests()
        {
            Clear();
        }

        internal static void Clear()
        {
            MailSet.ExecuteSql("delete from tbl_emailsetting");
            MailSet.ExecuteSql("delete from tbl_emaillist");
            // Both folders are cleared because a Maildir moves mail from new to cur once it has
            // been seen.
            foreach (string file in Directory.GetFiles(Maildir + "new").Concat(Directory.GetFiles(Maildir + "cur")))
            {
                File.Delete(file);
            }
        }

        internal static void PutMail(string message)
        {
            // Line endings become CRLF as mail requires. CRLF is reduced to LF first, so "\r\n"
            // does not turn into "\r\r\n".
            File.WriteAllText(Maildir + "new/" + Guid.NewGuid().ToString("N"), message.Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }

        internal static int MailboxCount()
        {
            return Directory.GetFiles(Maildir + "new").Length + Directory.GetFiles(Maildir + "cur").Length;
        }

        private static string Dated(DateTimeOffset date)
        {
            // The "r" format writes the RFC 1123 form that a Date header uses, in GMT.
            return "From: sender@example.com\nSubject: old and new\nDate: " + date.ToString("r") + "\n\nbody\n";
        }

        [Fact]
        public void TimerFetchStoresMailAttachmentAndPictureOnce()
        {
            EmailProcessTests.AddAccount("alice", "alice", "alice@localhost");
            PutMail(Report);
            PutMail(Report);
            // Another mail of the same second.
            PutMail(Report.Replace("Quarterly report", "Annual report"));
            using (EmailProcess form = EmailProcessTests.ShowWindow())
            {
                form.receiveemail("0");
                // The account's slot is expected to be back at 0 once its fetch has ended.
                Assert.Equal(0, form.list[0]);
            }

            Assert.Equal(2, MailSet.GetDataTable("select * from tbl_emaillist").Rows.Count);
            DataRow row = MailSet.GetDataTable("select * from tbl_emaillist where Subject='Quarterly report'").Rows[0];
            Assert.Equal("Quarterly report", row["Subject"]);
            // The display name and the address are stored apart.
            Assert.Equal("sender", row["SendMan"]);
            Assert.Equal("sender@example.com", row["SendAdress"]);
            Assert.Equal("alice", row["ReciveMan"]);
            Assert.Equal("alice@localhost", row["ReciveAdress"]);
            // Cc addresses are joined by commas, with no spaces.
            Assert.Equal("carol@localhost,dave@localhost", row["CcMan"]);
            Assert.Equal("<p>See <img src=\"cid:pic1@example.com\"> and Bob's notes</p>", row["Content"]);
            // LogDate holds the Date header in local time as text: 10:00 UTC becomes the machine's
            // local hour.
            Assert.Equal(new DateTimeOffset(2026, 12, 13, 10, 0, 0, TimeSpan.Zero).LocalDateTime.ToString(), row["LogDate"]);
            Assert.Equal("alice", row["LogName"]);
            Assert.Equal("report.txt", row["FileName"]);
            // The picture is saved under its Content-ID plus an extension taken from its type.
            Assert.Equal("pic1@example.com.png", row["FileName1"]);

            // Attachments and pictures go to a folder named after the row's Id.
            string folder = ReadRegistryKey.ReadReg() + "RENROVEL-ChatWeb/upFiles/email/" + row["Id"] + "/";
            Assert.Equal("report body", File.ReadAllText(folder + "report.txt"));
            Assert.Equal(Convert.FromBase64String("iVBORw0KGgo="), File.ReadAllBytes(folder + "pic1@example.com.png"));
            // Every fetched mail leaves the mailbox, the duplicate included.
            Assert.Equal(0, MailboxCount());
            Assert.NotEqual("", MailSet.getlastrecivetime("alice@localhost"));
        }

        [Fact]
        public void TimerTickReceivesEachAccountOnTheThreadPool()
        {
            EmailProcessTests.AddAccount("alice", "alice", "alice@localhost");
            EmailProcessTests.AddAccount("bob", "bob", "bob@localhost");
            // As under a debugger on Windows: a control touched off its own thread throws.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (EmailProcess form = EmailProcessTests.ShowWindow())
                {
                    RichTextBox box = form.Controls.OfType<RichTextBox>().Single();
                    // Stops the timer after its first tick, so each account is fetched once.
                    form.timer1.Tick += (sender, e) => form.timer1.Stop();
                    form.timer1.Interval = 10;
                    DateTime end = DateTime.Now.AddSeconds(20);
                    // Waits up to 20 seconds. DoEvents lets the tick and the updates of the text
                    // box run meanwhile.
                    while (!(form.querystate() && box.Text.Contains("user:bob@localhost;receiving")) && DateTime.Now < end)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    Assert.Equal(new int[] { 0, 0 }, form.list);
                    Assert.Contains("user:alice@localhost;receiving", box.Text);
                    Assert.Contains("user:bob@localhost;receiving", box.Text);
                }
            }
            finally
            {
                // Reset here, so the throwing mode does not reach later tests.
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        [Fact]
        public void AccountWithoutLogNameOrWithWrongPasswordStoresNothing()
        {
            // An empty LogName.
            EmailProcessTests.AddAccount("", "nobody", "nobody@localhost");
            // "wrong", encrypted as EmailProcess.EncryptText does.
            EmailProcessTests.AddAccount("bob", "bob", "bob@localhost", "2szyNWfGmr0=");
            PutMail(Report);
            string logged;
            using (EmailProcess form = EmailProcessTests.ShowWindow())
            {
                logged = EmailProcessTests.Logged(() =>
                {
                    form.receiveemail("0");
                    form.receiveemail("1");
                });
            }

            // Neither account stores a row, and the mail stays in the mailbox.
            Assert.Null(MailSet.GetDataTable("select * from tbl_emaillist"));
            Assert.Equal(1, MailboxCount());
            // A failed login is logged with its user name.
            Assert.Contains("用户名：bob", logged);
        }

        [Fact]
        public void GetMailCountCountsTheMailbox()
        {
            PutMail(Report);
            PutMail(Report);
            Assert.Equal(2, MailSet.GetMailCount("localhost", "alice", "secret"));
            // A wrong password gives -1 instead of an exception.
            Assert.Equal(-1, MailSet.GetMailCount("localhost", "alice", "wrong"));
        }

        [Fact]
        public void RetentionCleanUpDeletesByRetentionTime()
        {
            // deleteemail looks the account up as username@ + the server address less its first four characters.
            EmailProcessTests.AddAccount("alice", "alice", "alice@lhost", EmailProcessTests.Secret, "1");
            // With a retention of one day, the 30-day-old mail goes and today's mail stays.
            PutMail(Dated(DateTimeOffset.UtcNow.AddDays(-30)));
            PutMail(Dated(DateTimeOffset.UtcNow));
            using (EmailProcess form = EmailProcessTests.ShowWindow())
            {
                Assert.Equal("1", MailSet.getretentiontime("alice@lhost"));
                form.deleteemail("0");
                Assert.Equal(1, MailboxCount());
                Assert.True(form.querystate());

                // A retention of 0 deletes every mail, today's included.
                MailSet.ExecuteSql("update tbl_emailsetting set retentiontime='0'");
                form.deleteemail("0");
                Assert.Equal(0, MailboxCount());
            }
        }
    }
}
