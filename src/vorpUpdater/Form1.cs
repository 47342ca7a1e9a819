/*
 * Shows a small progress dialog that downloads an installer into a new temp folder, runs it and
 * then exits. When the form is shown, it uses its own executable name to choose between an update
 * and a user setup. It then builds the download credentials and address from stored settings and
 * starts an asynchronous download, whose progress and completion events drive the labels and the
 * bar. On success it ends several named processes, starts the installer with arguments that depend
 * on the install type and waits for it. Every exit goes through Exit, which disposes the web
 * client and deletes the temp folder.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using vorpWebSetup.Properties;

namespace vorpUpdater
{
    internal class Form1 : Form
    {
        /// <summary>
        /// User is the default value, so m_installType stays User unless the executable name marks
        /// an update.
        /// </summary>
        public enum InstallType
        {
            User = 0x0,
            Update = 0x1
        }

        public WebClient m_webClient;

        private string m_filePath;

        private string m_folderPath;

        /// <summary>
        /// This is read once at construction, and Form1_Shown checks it for the update marker.
        /// </summary>
        private string m_exeName = AppDomain.CurrentDomain.FriendlyName;

        private InstallType m_installType;

        private IContainer components;

        private ProgressBar progressBar1;

        private Label label1;

        private Button button1;

        private Label label2;

        public Form1()
        {
            InitializeComponent();
        }

        public void Exit()
        {
            // The client is disposed before the temp folder and the installer inside it are
            // deleted; a failed delete, or a null path when no folder was made, is swallowed so
            // that the application still exits.
            try
            {
                if (m_webClient != null)
                {
                    m_webClient.Dispose();
                }
                System.Threading.Thread.Sleep(500);
                try
                {
                    Directory.Delete(m_folderPath, true);
                }
                catch { }
            }
            catch { }
            Application.Exit();
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (m_installType == InstallType.Update)
            {
                label1.Text = "Downloading Update";
            }
            else
            {
                label1.Text = "Downloading Setup";
            }
            // Byte counts become megabytes through two divisions by 1024, so 5,242,880 bytes shows
            // as 5.00.
            double receivedMegabytes = e.BytesReceived / 1024.0 / 1024.0;
            double totalMegabytes = e.TotalBytesToReceive / 1024.0 / 1024.0;
            label2.Text = receivedMegabytes.ToString("0.00") + "/" + totalMegabytes.ToString("0.00") + " MB";
            progressBar1.Value = e.ProgressPercentage;
            // Above 1 percent, the bar is set one step lower and then back to the reported value.
            if (e.ProgressPercentage > 1)
            {
                progressBar1.Value = e.ProgressPercentage - 1;
                progressBar1.Value = e.ProgressPercentage;
            }
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                if (m_installType == InstallType.Update)
                {
                    label1.Text = "Canceling Update";
                }
                else
                {
                    label1.Text = "Canceling Setup";
                }
                // Update() repaints the new label text at once, because Exit follows on the same
                // thread.
                Update();
                Exit();
            }
            else if (e.Error != null)
            {
                Hide();
                MessageBox.Show("Download Error.", "vorpX", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Exit();
            }
            else
            {
                if (m_installType == InstallType.Update)
                {
                    label1.Text = "Starting Update";
                }
                else
                {
                    label1.Text = "Starting Setup";
                }
                Update();
                // Each kill is tried on its own and any failure is ignored, so a process that has
                // already ended or cannot be stopped does not block the install.
                foreach (Process process in Process.GetProcessesByName("vorpControl"))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch { }
                }

                foreach (Process process in Process.GetProcessesByName("vorpConfig"))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch { }
                }
                foreach (Process process in Process.GetProcessesByName("vorpScan"))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch { }
                }
                System.Threading.Thread.Sleep(1000);
                // vorpControl64 is ended only after a one-second pause that follows the first
                // three names.
                foreach (Process process in Process.GetProcessesByName("vorpControl64"))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch { }
                }
                System.Threading.Thread.Sleep(500);
                var processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = m_filePath;
                // The update case passes the longer switch set, and a user setup gets only
                // /CLOSEAPPLICATIONS.
                if (m_installType == InstallType.Update)
                {
                    processStartInfo.Arguments = "/UPDATE /CLOSEAPPLICATIONS /SP- /SILENT /NOICONS /SUPPRESSMSGBOXES /NOCANCEL";
                }
                else
                {
                    processStartInfo.Arguments = "/CLOSEAPPLICATIONS";
                }
                // The form hides and blocks on WaitForExit until the installer ends, and only then
                // does Exit delete the temp folder that holds it; a failed start is ignored and
                // goes straight to Exit.
                try
                {
                    Process installer = Process.Start(processStartInfo);
                    Hide();
                    installer.WaitForExit();
                }
                catch { }

                Exit();
            }
        }

        /// <summary>
        /// Each character of text is XORed with the key character at (i + keyOffset) mod key
        /// length, so with offset 9 the first character uses key[9] and the index wraps to key[0]
        /// after the end of the key; the result has the same length as text.
        /// </summary>
        private string XorWithKey(string key, string text, int keyOffset)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                stringBuilder.Append((char)(text[i] ^ key[(i + keyOffset) % key.Length]));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Drops the first start characters and appends one '=' before the string is passed to
        /// Convert.FromBase64String.
        /// </summary>
        private string RestorePadding(string text, int start)
        {
            return text.Substring(start) + "=";
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            // Centers the dialog on the working area of the primary screen.
            Location = new Point((Screen.PrimaryScreen.WorkingArea.Width - Width) / 2, (Screen.PrimaryScreen.WorkingArea.Height - Height) / 2);
            BringToFront();
            Update();
            // ToLower makes the match case-insensitive, so VXS-Update.exe selects Update.
            if (m_exeName.ToLower().Contains("vxs-update"))
            {
                m_installType = InstallType.Update;
            }

            // The unique name is only a path; CreateDirectory makes the folder, and its FullName
            // replaces the stored value.
            m_folderPath = FileHelper.CreateUniqueDirectoryName(Path.GetTempPath(), "vxs-", "");
            m_folderPath = Directory.CreateDirectory(m_folderPath).FullName;
            m_filePath = m_folderPath + "\\vorpX_Setup.exe";
            if (Directory.Exists(m_folderPath))
            {
                m_webClient = new WebClient();
                // The user name and the password each come from a setting through RestorePadding
                // with its own start, Base64 and ASCII decoding, and then XorWithKey with its own
                // offset.
                m_webClient.Credentials = new NetworkCredential(XorWithKey("Unable to create download temp directory. Aborting download", Encoding.ASCII.GetString(Convert.FromBase64String(RestorePadding(Settings.Default.DownloadUser, 54))), 9), XorWithKey("Unable to create download temp directory. Aborting download", Encoding.ASCII.GetString(Convert.FromBase64String(RestorePadding(Settings.Default.DownloadPassword, 60))), 2554));
                // The handlers are attached before the download starts, so progress and completion
                // reach this form.
                m_webClient.DownloadFileCompleted += Completed;
                m_webClient.DownloadProgressChanged += ProgressChanged;
                try
                {
                    // DownloadFileAsync returns at once and the result arrives through Completed,
                    // so only a failure to start the download lands in this catch.
                    m_webClient.DownloadFileAsync(new Uri(XorWithKey("Unable to create download temp directory. Aborting download", Encoding.ASCII.GetString(Convert.FromBase64String(RestorePadding(Settings.Default.DownloadUrl, 18))), 36)), m_filePath);
                }
                catch
                {
                    MessageBox.Show("Unable to start update-download.", "vorpX", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    Exit();
                }
            }
            else
            {
                MessageBox.Show("Unable to create update temp directory.", "vorpX", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Exit();
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // CancelAsync asks for cancellation, but Exit runs right away without waiting for
            // Completed.
            m_webClient.CancelAsync();
            Exit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            progressBar1 = new ProgressBar();
            label1 = new Label();
            button1 = new Button();
            label2 = new Label();
            SuspendLayout();

            progressBar1.Location = new Point(12, 42);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(304, 26);
            progressBar1.TabIndex = 0;

            label1.AutoSize = true;
            label1.Location = new Point(10, 16);
            label1.Name = "label1";
            label1.Size = new Size(103, 13);
            label1.TabIndex = 1;
            label1.Text = "Preparing Download";

            button1.Location = new Point(226, 92);
            button1.Name = "button1";
            button1.Size = new Size(90, 25);
            button1.TabIndex = 2;
            button1.Text = "Cancel";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;

            label2.AutoSize = true;
            label2.Location = new Point(11, 75);
            label2.Name = "label2";
            label2.Size = new Size(73, 13);
            label2.TabIndex = 3;
            label2.Text = "0.00/0.00 MB";

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(330, 129);
            ControlBox = false;
            Controls.Add(label2);
            Controls.Add(button1);
            Controls.Add(label1);
            Controls.Add(progressBar1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            Name = "Form1";
            ShowInTaskbar = false;
            Text = "vorpX";
            TopMost = true;
            Shown += Form1_Shown;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
