using System;
using System.Windows.Forms;

namespace Email
{
    public class timeset : Form
    {
        public EmailProcess ep;

        private Label label1;

        private TextBox textBox1;

        private Button button1;

        public timeset()
        {
            this.InitializeComponent();
        }

        private void timeset_Load(object sender, EventArgs e)
        {
            // ep must be set before the dialog is shown, because Load reads it.
            this.textBox1.Text = this.ep.timesecond.ToString();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            int seconds;
            // Zero, negative and non-numeric entries are refused, because a timer interval must be
            // positive.
            if (!int.TryParse(this.textBox1.Text.Trim(), out seconds) || seconds <= 0)
            {
                MessageBox.Show("Please enter the interval in seconds", "Tip", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            this.ep.timesecond = seconds;
            // The interval is in milliseconds: 60 seconds gives 60000.
            this.ep.timer1.Interval = seconds * 1000;
            base.Close();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Interval (seconds):";
            this.textBox1.Location = new System.Drawing.Point(130, 12);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(100, 21);
            this.textBox1.TabIndex = 0;
            this.button1.Location = new System.Drawing.Point(240, 10);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(60, 25);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            base.AcceptButton = this.button1;
            base.ClientSize = new System.Drawing.Size(314, 48);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.textBox1);
            base.Controls.Add(this.button1);
            base.Font = new System.Drawing.Font("Arial", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "timeset";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Time Setting";
            base.Load += new System.EventHandler(this.timeset_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
