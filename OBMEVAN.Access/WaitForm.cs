using System;
using System.Drawing;
using System.Windows.Forms;

namespace OBMEVAN.Access
{
    /// <summary>
    /// A small top-most window that shows the progress and the messages of a long job. The jobs
    /// run on the UI thread, so each call repaints the window at once.
    /// </summary>
    public class WaitForm : Form
    {
        private static WaitForm instance;
        private readonly ProgressBar progressBar;
        private readonly ListBox listInfos;

        public static WaitForm Instance
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                    instance = new WaitForm();
                return instance;
            }
        }

        private WaitForm()
        {
            Text = "请稍候...";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 220);

            progressBar = new ProgressBar { Dock = DockStyle.Top, Height = 24, Minimum = 0, Maximum = 100 };
            listInfos = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            Controls.Add(listInfos);
            Controls.Add(progressBar);
        }

        /// <summary>Shows the window without blocking, with an empty list and no progress.</summary>
        public void ShowEx()
        {
            Run(() =>
            {
                listInfos.Items.Clear();
                progressBar.Value = 0;
                if (!Visible)
                    Show();
                Refresh();
            });
        }

        /// <summary>Sets the progress in percent (clamped to 0-100).</summary>
        public void ShowProgress(int percent)
        {
            Run(() =>
            {
                progressBar.Value = Math.Max(0, Math.Min(100, percent));
                Refresh();
            });
        }

        /// <summary>Adds one line to the message list and scrolls to it.</summary>
        public void ShowInfos(string info)
        {
            Run(() =>
            {
                listInfos.TopIndex = listInfos.Items.Add(info ?? "");
                Refresh();
            });
        }

        public void HideEx()
        {
            Run(Hide);
        }

        private void Run(Action action)
        {
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }

        // The user cannot close the shared instance; it only hides.
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
