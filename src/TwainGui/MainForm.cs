/*
 * Runs the main window. Its menu selects a source or enables it, and while a source is enabled the
 * form sits in the application message filter, so every queued message reaches the controller
 * before dispatch. The controller gets the window handle once it exists. On a transfer-ready level
 * each pending page opens its own window, and on either close level the event code is applied.
 * Filtering stops as soon as the controller no longer reports itself enabled.
 */
using System;
using System.Windows.Forms;
using App.Levels;
using TwainScanner;

namespace TwainGui
{
    /// <summary>
    /// The main window: selects a source and, while one is enabled, hands every application
    /// message to it, opening a page window for each page it transfers.
    /// </summary>
    internal class MainForm : Form, IMessageFilter
    {
        private readonly ScanController scanner = new ScanController();

        /// <summary>
        /// Tracks whether this form is registered as a filter, so Filter adds or removes it only
        /// when the state actually changes.
        /// </summary>
        private bool filtering;

        public MainForm()
        {
            Text = "TwainGui";
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("Select Source...", null, (s, e) => scanner.SelectSource());
            file.DropDownItems.Add("Acquire...", null, (s, e) => Acquire());
            file.DropDownItems.Add("Exit", null, (s, e) => Close());
            menu.Items.Add(file);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        public bool PreFilterMessage(ref Message m)
        {
            // The level returned for each message decides whether pages are fetched, the event
            // code is applied, or nothing happens.
            Level level = scanner.HandleMessage(ref m);
            if (level == Level.TransferReady)
            {
                foreach (IntPtr dib in scanner.GetPendingPages())
                {
                    new PageForm(dib).Show();
                }
            }
            else if (level == Level.CloseRequest || level == Level.CloseOk)
            {
                // Applying the event code can disable the source, and the IsEnabled check just
                // below then drops the filter on the same message.
                scanner.ApplyEventCode();
            }
            if (!scanner.IsEnabled())
            {
                Filter(false);
            }
            // Returning true swallows every message the source claimed, including one with no
            // message code, so it is not dispatched further.
            return level != Level.NotSourceEvent;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The handle is passed only after base creation has run, because before that the form
            // has no native window to give.
            scanner.SetWindowHandle(Handle);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Filtering stops before Release, so no further message is routed to a released
            // controller.
            Filter(false);
            scanner.Release();
            base.OnFormClosed(e);
        }

        private void Acquire()
        {
            scanner.SetEnabled(true);
            // The filter goes on only if enabling really succeeded; otherwise messages keep
            // flowing normally.
            Filter(scanner.IsEnabled());
        }

        private void Filter(bool on)
        {
            if (on && !filtering)
            {
                Application.AddMessageFilter(this);
            }
            else if (!on && filtering)
            {
                Application.RemoveMessageFilter(this);
            }
            filtering = on;
        }
    }
}
