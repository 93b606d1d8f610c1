using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Email
{
    public class EmailProcess : Form
    {
        public int state;

        public int indexs;

        public DataSet ds;

        /// <summary>
        /// One slot per grid row, set to 1 while a worker thread handles that row and 0 otherwise.
        /// Its indexes must stay aligned with dataGridView1 rows.
        /// </summary>
        public List<int> list = new List<int>();

        public int timesecond = 900;

        public string regpath = "";

        private IContainer components;

        private SplitContainer splitContainer1;

        private DataGridView dataGridView1;

        private NotifyIcon notifyIcon1;

        private ContextMenuStrip contextMenuStrip1;

        private ToolStripMenuItem existToolStripMenuItem;

        public System.Windows.Forms.Timer timer1;

        private ToolStripMenuItem timesets;

        private RichTextBox richTextBox1;

        public EmailProcess()
        {
            this.InitializeComponent();
        }

        private void EmailProcess_Load(object sender, EventArgs e)
        {
            try
            {
                // Overrides the designer's 20000 ms. The default of 900 seconds gives 900,000 ms,
                // one round every 15 minutes.
                this.timer1.Interval = this.timesecond * 1000;
                DataSet dataSet = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select * from tbl_emailsetting order by LogName asc ", new MySqlParameter[0]);
                if (dataSet != null && dataSet.Tables.Count > 0)
                {
                    // Sizes list to the row count so every index a tick can queue has a slot. If
                    // the query returns nothing, list and grid stay empty and ticks queue no work.
                    for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                    {
                        this.list.Add(0);
                    }
                    this.dataGridView1.DataSource = dataSet.Tables[0].DefaultView;
                    this.dataGridView1.AllowUserToAddRows = false;
                }
                this.richTextBox1.ReadOnly = true;
                this.richTextBox1.Text = "server already start...\r\nwaiting for connect...\r\nconnection\r\n";
                this.ActiveControl = this.richTextBox1;
                this.richTextBox1.Focus();
                this.richTextBox1.Select(this.richTextBox1.Text.Length, 0);
                // AppPath is joined without a separator, so the registry value has to end with
                // one.
                this.regpath = ReadRegistryKey.ReadReg() + "RENROVEL-ChatWeb";
            }
            catch (Exception ex)
            {
                EmailProcess.writeLogo("加载数据发生异常：", ex.Message);
            }
        }

        public static void writeLogo(string title, string info)
        {
            // Relative to the current working directory.
            string dir = "log";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            StreamWriter streamWriter = File.AppendText(dir + "\\ServerLog.txt");
            streamWriter.Write(title);
            // The title, timestamp and info end up on one line.
            streamWriter.WriteLine(DateTime.Now.ToString() + " " + info);
            streamWriter.Close();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The whole tick is skipped while any row from the previous round is still busy, so a
            // slow server never gets two overlapping workers.
            if (this.querystate())
            {
                this.richTextBox1.Text = "";
                for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.receiveemail), i.ToString());
                }
            }
        }

        /// <summary>
        /// Runs on a thread pool thread with the row index as a string. Column positions: 8 server,
        /// 4 user name, 5 encrypted password, 12 log name, 1 enter id, 3 mailbox.
        /// </summary>
        public void receiveemail(object rowIndex)
        {
            try
            {
                this.list[Convert.ToInt32(rowIndex.ToString())] = 1;
                string serveradress = this.dataGridView1.Rows[Convert.ToInt32(rowIndex.ToString())].Cells[8].Value.ToString();
                string servertype = "pop3";
                string username = MyCode.iso8859_gb2312(this.dataGridView1.Rows[Convert.ToInt32(rowIndex.ToString())].Cells[4].Value.ToString());
                string password = this.DecryptText(this.dataGridView1.Rows[Convert.ToInt32(rowIndex.ToString())].Cells[5].Value.ToString());
                string logname = this.dataGridView1.Rows[Convert.ToInt32(rowIndex.ToString())].Cells[12].Value.ToString();
                string enterid = this.dataGridView1.Rows[Convert.ToInt32(rowIndex.ToString())].Cells[1].Value.ToString();
                string mbox = this.dataGridView1.Rows[Convert.ToInt32(rowIndex.ToString())].Cells[3].Value.ToString();
                // A receive failure is swallowed here, so the line below is still written for that
                // mailbox.
                try
                {
                    MailSet.ReciveEmail(serveradress, servertype, username, password, logname, enterid, mbox, 0);
                }
                catch (Exception)
                {
                }
                // The text box belongs to the UI thread, so the update is marshalled through
                // Invoke.
                this.Invoke(new MethodInvoker(delegate
                {
                    this.richTextBox1.Text = this.richTextBox1.Text + "user:" + mbox + ";receiving\r\n";
                    this.ActiveControl = this.richTextBox1;
                    this.richTextBox1.Focus();
                    this.richTextBox1.Select(this.richTextBox1.Text.Length, 0);
                }));
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs whatever happened above, so the row is released and later ticks are not
                // blocked for good.
                this.list[Convert.ToInt32(rowIndex.ToString())] = 0;
            }
        }

        private string EncryptText(string strText)
        {
            return this.Encrypt(strText, "KEY_PLACEHOLDER");
        }

        private string DecryptText(string strText)
        {
            return this.Decrypt(strText, "KEY_PLACEHOLDER");
        }

        private string Encrypt(string strText, string strEncrKey)
        {
            byte[] key = new byte[0];
            byte[] iv = new byte[]
			{
				18,
				52,
				86,
				120,
				144,
				171,
				205,
				239
			};
            string result;
            try
            {
                // DES takes an 8-byte key. The first eight characters give 8 bytes only when they
                // are ASCII, and a key string shorter than eight characters throws here.
                key = Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputBytes = Encoding.UTF8.GetBytes(strText);
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, des.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                cryptoStream.Write(inputBytes, 0, inputBytes.Length);
                cryptoStream.FlushFinalBlock();
                result = Convert.ToBase64String(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                // On failure the exception message is returned in place of the Base64 text.
                result = ex.Message;
            }
            return result;
        }

        private string Decrypt(string strText, string sDecrKey)
        {
            byte[] key = new byte[0];
            // Must match the IV in Encrypt byte for byte, or decryption yields wrong text or a
            // padding error.
            byte[] iv = new byte[]
			{
				18,
				52,
				86,
				120,
				144,
				171,
				205,
				239
			};
            byte[] inputBytes = new byte[strText.Length];
            string result;
            try
            {
                key = Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                inputBytes = Convert.FromBase64String(strText);
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, des.CreateDecryptor(key, iv), CryptoStreamMode.Write);
                cryptoStream.Write(inputBytes, 0, inputBytes.Length);
                cryptoStream.FlushFinalBlock();
                result = Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                // On failure the exception message is returned as the plaintext.
                result = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// True only when no slot is 1. An empty list also gives true.
        /// </summary>
        public bool querystate()
        {
            for (int i = 0; i < this.list.Count; i++)
            {
                if (this.list[i] == 1)
                {
                    return false;
                }
            }
            return true;
        }

        private void EmailProcess_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Ends the application's message loop once this form has closed.
            Application.Exit();
        }

        private void EmailProcess_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close with state 0 hides the window to the tray instead of closing. The Exit
            // menu sets state 1 to reach the confirmation below, as do other close reasons.
            if (e.CloseReason == CloseReason.UserClosing && this.state == 0)
            {
                e.Cancel = true;
                base.WindowState = FormWindowState.Minimized;
                this.notifyIcon1.Visible = true;
                this.notifyIcon1.ShowBalloonTip(3, "Tip", "Application run in tray！\nif need open，double click icon", ToolTipIcon.Info);
                base.Hide();
            }
            else
            {
                if (MessageBox.Show("Are you sure exist？", "Tip", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                {
                    // Resets state so a later window close goes to the tray again.
                    this.state = 0;
                    e.Cancel = true;
                }
            }
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.notifyIcon1.Visible = false;
            base.Show();
            base.WindowState = FormWindowState.Normal;
            base.Focus();
        }

        private void EmailProcess_Resize(object sender, EventArgs e)
        {
            // Minimizing hides the window to the tray, the same as the close button does.
            if (base.WindowState == FormWindowState.Minimized)
            {
                this.notifyIcon1.Visible = true;
                this.notifyIcon1.ShowBalloonTip(3, "Tip", "Application run in tray！\nif need open，double click icon", ToolTipIcon.Info);
                base.Hide();
            }
        }

        private void existToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.state = 1;
            base.Close();
        }

        private void timesets_Click(object sender, EventArgs e)
        {
            new timeset
            {
                ep = this
            }.ShowDialog();
        }

        /// <summary>
        /// Uses the same busy-slot protocol as receiveemail with columns 8, 4 and 5, but writes
        /// nothing to the text box.
        /// </summary>
        public void deleteemail(object rowIndex)
        {
            try
            {
                this.list[Convert.ToInt32(rowIndex.ToString())] = 1;
                string serveradress = this.dataGridView1.Rows[Convert.ToInt32(rowIndex.ToString())].Cells[8].Value.ToString();
                string username = MyCode.iso8859_gb2312(this.dataGridView1.Rows[Convert.ToInt32(rowIndex.ToString())].Cells[4].Value.ToString());
                string password = this.DecryptText(this.dataGridView1.Rows[Convert.ToInt32(rowIndex.ToString())].Cells[5].Value.ToString());
                try
                {
                    MailSet.deleteemail(serveradress, username, password);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                this.list[Convert.ToInt32(rowIndex.ToString())] = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailProcess));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.timesets = new System.Windows.Forms.ToolStripMenuItem();
            this.existToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            base.SuspendLayout();
            this.splitContainer1.Location = new System.Drawing.Point(0, 199);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainer1.Size = new System.Drawing.Size(831, 332);
            this.splitContainer1.SplitterDistance = 226;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 0;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new System.Drawing.Size(226, 332);
            this.dataGridView1.TabIndex = 0;
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = (System.Drawing.Icon)resources.GetObject("notifyIcon1.Icon");
            this.notifyIcon1.Text = "Sending and receiving mail for server";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.timesets,
				this.existToolStripMenuItem
			});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(143, 48);
            this.timesets.Name = "timesets";
            this.timesets.Size = new System.Drawing.Size(142, 22);
            this.timesets.Text = "Time Setting";
            this.timesets.Click += new System.EventHandler(this.timesets_Click);
            this.existToolStripMenuItem.Name = "existToolStripMenuItem";
            this.existToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.existToolStripMenuItem.Text = "Exist";
            this.existToolStripMenuItem.Click += new System.EventHandler(this.existToolStripMenuItem_Click);
            this.timer1.Enabled = true;
            this.timer1.Interval = 20000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.richTextBox1.BackColor = System.Drawing.Color.Black;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Font = new System.Drawing.Font("Arial", 10.5f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.richTextBox1.ForeColor = System.Drawing.SystemColors.Window;
            this.richTextBox1.Location = new System.Drawing.Point(0, 0);
            this.richTextBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(664, 402);
            this.richTextBox1.TabIndex = 2;
            this.richTextBox1.Text = "";
            base.AutoScaleDimensions = new System.Drawing.SizeF(7f, 15f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(664, 402);
            base.Controls.Add(this.richTextBox1);
            base.Controls.Add(this.splitContainer1);
            base.Font = new System.Drawing.Font("Arial", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            base.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            base.MaximizeBox = false;
            base.Name = "EmailProcess";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sending and receiving mail for server";
            base.Load += new System.EventHandler(this.EmailProcess_Load);
            base.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EmailProcess_FormClosed);
            base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EmailProcess_FormClosing);
            base.Resize += new System.EventHandler(this.EmailProcess_Resize);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
