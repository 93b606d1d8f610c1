using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Email;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Email.Tests
{
    /// <summary>
    /// All tests share one database, one Maildir and one log file, so the assembly runs them one at
    /// a time.
    /// </summary>
    public class EmailProcessTests
    {
        // "secret", encrypted as EmailProcess.EncryptText does.
        internal const string Secret = "/bUnv520FH0=";

        internal static void AddAccount(string logName, string userName, string emailAddress, string password = Secret, string retentionTime = "")
        {
            // EnterID '1' and PopServer 'localhost' are the same for every account added here.
            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into tbl_emailsetting(EnterID,EmailAdress,UserName,PassWord,PopServer,LogName,retentiontime) values ('1',@EmailAdress,@UserName,@PassWord,'localhost',@LogName,@RetentionTime)", new MySqlParameter[]
            {
                new MySqlParameter("@EmailAdress", emailAddress),
                new MySqlParameter("@UserName", userName),
                new MySqlParameter("@PassWord", password),
                new MySqlParameter("@LogName", logName),
                new MySqlParameter("@RetentionTime", retentionTime)
            });
        }

        // What the action writes to log\ServerLog.txt.
        internal static string Logged(Action action)
        {
            string log = Path.Combine("log", "ServerLog.txt");
            // Only text appended after this point is returned, and a missing log counts as empty.
            // If the action creates no log either, the read below throws.
            int before = File.Exists(log) ? File.ReadAllText(log).Length : 0;
            action();
            return File.ReadAllText(log).Substring(before);
        }

        internal static EmailProcess ShowWindow()
        {
            EmailProcess form = new EmailProcess();
            form.Show();
            // Pumps the messages that showing the form queues, so the form is loaded before it is
            // inspected.
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void StartLoadsOneListEntryPerAccount()
        {
            MailSet.ExecuteSql("delete from tbl_emailsetting");
            AddAccount("alice", "alice", "alice@localhost");
            AddAccount("bob", "bob", "bob@localhost");
            using (EmailProcess form = ShowWindow())
            {
                Assert.Equal(2, form.list.Count);
                // 900000 ms is the default 900 seconds, the same 900 the time dialog shows.
                Assert.Equal(900000, form.timer1.Interval);
            }
        }

        [Fact]
        public void TimeSettingSetsTheIntervalAndRefusesAnEmptyEntry()
        {
            using (EmailProcess form = new EmailProcess())
            using (timeset dialog = new timeset { ep = form })
            {
                dialog.Show();
                TextBox box = dialog.Controls.OfType<TextBox>().Single();
                Button ok = dialog.Controls.OfType<Button>().Single();
                // The dialog starts from the current 900-second setting.
                Assert.Equal("900", box.Text);

                // The refusal's message box is closed as soon as it shows.
                Timer closer = new Timer { Interval = 200 };
                closer.Tick += (sender, e) =>
                {
                    foreach (Form open in Application.OpenForms.OfType<Form>().Where(f => f.Text == "Tip").ToList())
                    {
                        open.Close();
                    }
                };
                closer.Start();
                int interval = form.timer1.Interval;
                box.Text = "";
                ok.PerformClick();
                closer.Stop();
                // An empty entry changes neither the seconds nor the timer interval.
                Assert.Equal(900, form.timesecond);
                Assert.Equal(interval, form.timer1.Interval);

                box.Text = "60";
                ok.PerformClick();
                Assert.Equal(60, form.timesecond);
                Assert.Equal(60000, form.timer1.Interval);
            }
        }

        [Fact]
        public void ClosingByTheUserHidesTheWindowInTheTray()
        {
            using (EmailProcess form = ShowWindow())
            {
                form.Close();
                Application.DoEvents();
                // The window is only hidden, not disposed, so the using block still has it to
                // dispose.
                Assert.False(form.IsDisposed);
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void ReadRegReturnsTheInstalledAppPath()
        {
            Assert.Equal("/var/lib/bradefen/", ReadRegistryKey.ReadReg());
            // The connection string is expected to be built on the path ReadReg returns.
            Assert.StartsWith("Data Source=/var/lib/bradefen/Sh1Config.dat;", ReadRegistryKey.CDKeyConnection());
        }
    }
}
