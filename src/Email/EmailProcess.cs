using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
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

        public System.Data.DataSet ds;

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
                this.timer1.Interval = this.timesecond * 1000;
                string cmdText = "select * from tbl_emailsetting order by LogName asc ";
                DbParameter[] commandParameters = new MySqlParameter[0];
                System.Data.DataSet dataSet = MyEnum.DBDB.ExecuteQuery(CommandType.Text, cmdText, commandParameters);
                if (dataSet != null && dataSet.Tables.Count > 0)
                {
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
                this.regpath = ReadRegistryKey.ReadReg() + "RENROVEL-ChatWeb";
            }
            catch (System.Exception ex)
            {
                EmailProcess.writeLogo("加载数据发生异常：", ex.Message);
            }
        }

        public static void writeLogo(string title, string info)
        {
            string dir = "log";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            StreamWriter streamWriter = System.IO.File.AppendText(dir + "\\ServerLog.txt");
            streamWriter.Write(title);
            streamWriter.WriteLine(DateTime.Now.ToString() + " " + info);
            streamWriter.Close();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (this.querystate())
            {
                this.richTextBox1.Text = "";
                for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
                {
                    object state = i.ToString();
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.todo), state);
                }
            }
        }

        public void todo(object aa)
        {
            try
            {
                this.list[System.Convert.ToInt32(aa.ToString())] = 1;
                string str_Recive = this.dataGridView1.Rows[System.Convert.ToInt32(aa.ToString())].Cells[8].Value.ToString();
                string type_Recive = "pop3";
                string from_Recive = MyCode.iso8859_gb2312(this.dataGridView1.Rows[System.Convert.ToInt32(aa.ToString())].Cells[4].Value.ToString());
                string pass_Recive = this.DecryptText(this.dataGridView1.Rows[System.Convert.ToInt32(aa.ToString())].Cells[5].Value.ToString());
                string email_Recive = this.dataGridView1.Rows[System.Convert.ToInt32(aa.ToString())].Cells[12].Value.ToString();
                string U_ID_Recive = this.dataGridView1.Rows[System.Convert.ToInt32(aa.ToString())].Cells[1].Value.ToString();
                string mbox = this.dataGridView1.Rows[System.Convert.ToInt32(aa.ToString())].Cells[3].Value.ToString();
                try
                {
                    MailSet.ReciveEmail(str_Recive, type_Recive, from_Recive, pass_Recive, email_Recive, U_ID_Recive, mbox, 0);
                }
                catch (System.Exception)
                {
                }
                this.Invoke(new MethodInvoker(delegate
                {
                    this.richTextBox1.Text = this.richTextBox1.Text + "user:" + this.dataGridView1.Rows[Convert.ToInt32(aa.ToString())].Cells[3].Value.ToString() + ";receiving\r\n";
                    this.ActiveControl = this.richTextBox1;
                    this.richTextBox1.Focus();
                    this.richTextBox1.Select(this.richTextBox1.Text.Length, 0);
                }));
            }
            catch (System.Exception)
            {
            }
            finally
            {
                this.list[System.Convert.ToInt32(aa.ToString())] = 0;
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
            byte[] bytes = new byte[0];
            byte[] array = new byte[]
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
                bytes = Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
                DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
                byte[] bytes2 = Encoding.UTF8.GetBytes(strText);
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, dESCryptoServiceProvider.CreateEncryptor(bytes, array), CryptoStreamMode.Write);
                cryptoStream.Write(bytes2, 0, bytes2.Length);
                cryptoStream.FlushFinalBlock();
                result = System.Convert.ToBase64String(memoryStream.ToArray());
            }
            catch (System.Exception ex)
            {
                result = ex.Message;
            }
            return result;
        }

        private string Decrypt(string strText, string sDecrKey)
        {
            byte[] bytes = new byte[0];
            byte[] array = new byte[]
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
            byte[] array2 = new byte[strText.Length];
            string result;
            try
            {
                bytes = Encoding.UTF8.GetBytes(sDecrKey.Substring(0, 8));
                DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
                array2 = System.Convert.FromBase64String(strText);
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, dESCryptoServiceProvider.CreateDecryptor(bytes, array), CryptoStreamMode.Write);
                cryptoStream.Write(array2, 0, array2.Length);
                cryptoStream.FlushFinalBlock();
                result = Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            catch (System.Exception ex)
            {
                result = ex.Message;
            }
            return result;
        }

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
            Application.Exit();
        }

        private void EmailProcess_FormClosing(object sender, FormClosingEventArgs e)
        {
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
                MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
                if (MessageBox.Show("Are you sure exist？", "Tip", buttons, MessageBoxIcon.Question) != DialogResult.OK)
                {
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
            if (base.WindowState == FormWindowState.Minimized)
            {
                this.notifyIcon1.Visible = true;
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

        public void deleteemail(object aa)
        {
            try
            {
                this.list[System.Convert.ToInt32(aa.ToString())] = 1;
                string str_Recive = this.dataGridView1.Rows[System.Convert.ToInt32(aa.ToString())].Cells[8].Value.ToString();
                string from_Recive = MyCode.iso8859_gb2312(this.dataGridView1.Rows[System.Convert.ToInt32(aa.ToString())].Cells[4].Value.ToString());
                string pass_Recive = this.DecryptText(this.dataGridView1.Rows[System.Convert.ToInt32(aa.ToString())].Cells[5].Value.ToString());
                string mbox = this.dataGridView1.Rows[System.Convert.ToInt32(aa.ToString())].Cells[3].Value.ToString();
                try
                {
                    MailSet.deleteemail(str_Recive, from_Recive, pass_Recive);
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                this.list[System.Convert.ToInt32(aa.ToString())] = 0;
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
