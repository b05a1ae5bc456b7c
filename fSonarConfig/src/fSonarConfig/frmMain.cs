using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows.Forms;
using Fenbelix.Sensor;
using QuataRo.Shared.Components;
using QuataRo.Shared.Components.UAC;
using QuataRo.Activation.Common;

namespace fSonarConfig
{
    /// <summary>
    /// frmMain - main form of the sensor service configuration tool
    /// </summary>
    internal class frmMain : Form
    {
        #region DLL Import

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        /// <param name="Msg">The MSG.</param>
        /// <param name="wParam">The w param.</param>
        /// <param name="lParam">The l param.</param>
        /// <returns></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(
            IntPtr hWnd,
            // handle to destination window
            uint Msg,
            // message
            IntPtr wParam,
            // first message parameter
            IntPtr lParam // second message parameter
            );

        #endregion

        #region Win-API Constants

        /// <summary>
        /// The SETREDRAW
        /// </summary>
        private const int WM_SETREDRAW = 11;

        #endregion

        #region Private Members

        /// <summary>
        /// The TMR refresh status
        /// </summary>
        private Timer tmrRefreshStatus = new Timer();

        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The svc name
        /// </summary>
        private readonly string svcName = Program.svcName;

        /// <summary>
        /// The SVC path
        /// </summary>
        private readonly string svcPath = Program.svcPath;

        /// <summary>
        /// The WND state
        /// </summary>
        private PersistWindowState wndState = new PersistWindowState();
        #endregion

        #region Constructor, Loading

        /// <summary>
        /// Initializes a new instance of the <see cref="frmMain" /> class.
        /// </summary>
        public frmMain()
        {
            // The form starts hidden until the saved window state is applied.
            Visible = false;
            wndState.Parent = this;
            // The window position is kept in a registry key per service name. The key must be set
            // before InitializeComponent, in case loading applies it.
            wndState.RegistryPath = @"SOFTWARE\QuataRo\" + svcName + @"\";
            InitializeComponent();
        }

        /// <summary>
        /// Handles the Load event of the frmMain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void frmMain_Load(object sender, EventArgs e)
        {
            tmrRefreshStatus.Tick += tmrRefreshStatus_Tick;
            tmrRefreshStatus.Interval = 500;
            tmrRefreshStatus.Start();
            // The handler is called once right away, so the toolbar shows the real service state
            // before the first 500 ms tick.
            tmrRefreshStatus_Tick(null, new EventArgs());
            // The history is loaded after the timer is started.
            ShowEventLog();
        }

        #endregion

        #region Actions

        /// <summary>
        /// Handles the Tick event of the tmrRefreshStatus control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void tmrRefreshStatus_Tick(object sender, EventArgs e)
        {
            // Check for service/driver installation
            if (ServiceInstallerApi.IsServiceInstalled(svcName))
            {
                // Only the not-installed branch below turns the status label into a link.
                // tslStatus_Click installs the service only when IsLink is true.
                tslStatus.IsLink = false;
                var status = ServiceInstallerApi.ServiceStatus(svcName);

                if (status == ServiceControllerStatus.Stopped)
                {
                    // Update status UI for stopped sensor service
                    tslStatus.Text = Properties.Resources.SERVICESTOPPED;
                    tsbInstallUninstall.Text = Properties.Resources.SERVICEREMOVE;
                    // The Tag holds "1" only while the service is not installed, and is empty
                    // otherwise. In this form it marks whether the button means install or remove.
                    tsbInstallUninstall.Tag = "";
                    tsbInstallUninstall.Enabled = true;
                    tsbStart.Enabled = true;
                    tsbStop.Enabled = false;
                    return;
                }

                if (status == ServiceControllerStatus.Running)
                {
                    // Update status UI for running sensor service
                    tslStatus.Text = Properties.Resources.SERVICEWORKING;
                    tsbInstallUninstall.Text = Properties.Resources.SERVICEREMOVE;
                    tsbInstallUninstall.Tag = "";
                    // While the service is running, removal is disabled, so it can only be removed
                    // once stopped.
                    tsbInstallUninstall.Enabled = false;
                    tsbStart.Enabled = false;
                    tsbStop.Enabled = true;
                    return;
                }

                // default...
                // Update status UI for pending service
                tslStatus.Text = Properties.Resources.SERVICEPENDING;
                tsbInstallUninstall.Text = Properties.Resources.SERVICEREMOVE;
                tsbInstallUninstall.Tag = "";
                tsbInstallUninstall.Enabled = false;
                tsbStart.Enabled = false;
                tsbStop.Enabled = false;
                return;
            }

            // Update UI for uninstalled sensor service
            tslStatus.Text = Properties.Resources.SERVICENOTINSTALLED;
            tslStatus.IsLink = true;
            tsbInstallUninstall.Text = Properties.Resources.SERVICEINSTALL;
            tsbInstallUninstall.Tag = "1";
            tsbInstallUninstall.Enabled = true;
            tsbStart.Enabled = false;
            tsbStop.Enabled = false;
        }

        /// <summary>
        /// Handles the LinkClicked event of the lnkSettings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
        private void lnkSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Query service sensor settings
            var props = Settings.ReadSettings("default");

            using (var f = new frmSettings())
            {
                // Load sensor settings in dialog
                f.LoadSettings(props);

                // Configuration to be applied
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    // Save and notify service
                    f.SaveSettings(props);
                    // The settings are written to file only when the dialog returns OK. On cancel,
                    // the props object is left unsaved.
                    props.ToFile();
                    // 129 is a custom service control code. It tells the running service that the
                    // file changed. It is sent only after ToFile, so the service reads the saved
                    // settings.
                    ServiceInstallerApi.ServiceSendSignal(svcName, 129);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the tsbStart control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void tsbStart_Click(object sender, EventArgs e)
        {
            try
            {
                // Start and Stop return without waiting, and the 500 ms poll shows the pending
                // state.
                var sc = new ServiceController(svcName);
                // Start sensor service
                sc.Start();
            }
            catch (Exception exc)
            {
                // Check for elevation
                if (!VistaTools.IsElevated()) VistaTools.RestartElevated();
                else
                {
                    MessageBox.Show(string.Format(Properties.Resources.ERROR, exc.Message));
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the tsbStop control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void tsbStop_Click(object sender, EventArgs e)
        {
            try
            {
                var sc = new ServiceController(svcName);
                // Stop sensor service
                sc.Stop();
            }
            catch (Exception exc)
            {
                // Check for elevation
                if (!VistaTools.IsElevated()) VistaTools.RestartElevated();
                else
                {
                    MessageBox.Show(string.Format(Properties.Resources.ERROR, exc.Message));
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the tsbActivate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void tsbActivate_Click(object sender, EventArgs e)
        {
            // Run activation wizard dialog
            var dlg = new frmActivationWizard(svcName, Properties.Resources.alert);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Shows the event log.
        /// </summary>
        private void ShowEventLog()
        {
            // Events log creation
            var source = Properties.Resources.eventsource;

            // Creating an event source needs administrative rights. Without them the failure is
            // passed over, and the log that the sensor created is still read. The log name is the
            // same as the source name.
            try
            {
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, source);
                }
            }
            catch
            {
            }

            var eventLog = new System.Diagnostics.EventLog(source);

            // Flickering avoid
            SendMessage(rtfLog.Handle, WM_SETREDRAW, new IntPtr(Convert.ToInt32(false)), IntPtr.Zero);

            rtfLog.Clear();

            // Any failure while reading the entries is swallowed, so the box may show only part of
            // the history.
            try
            {
                // Load all events for the log registered source
                var entries = eventLog.Entries;

                for (var i = 0; i < entries.Count; i++)
                {
                    var entry = entries[i];
                    // A log can hold entries from other sources, so only those written by this
                    // source are listed.
                    if (entry.Source != source) continue;

                    // Format argument 2 is the entry type and argument 1 is the message. A line
                    // reads "time (type) - message".
                    rtfLog.AppendText(string.Format("{0} ({2}) - {1}\n",
                                                   entry.TimeGenerated,
                                                   entry.Message,
                                                   entry.EntryType.ToString()));
                }
            }
            catch
            {
                // Do nothing
            }
            finally
            {
                // Abilitate redraw
                SendMessage(rtfLog.Handle, WM_SETREDRAW, new IntPtr(Convert.ToInt32(true)), IntPtr.Zero);
                // Refresh repaints everything changed while redraw was off. The caret is then
                // moved to the end so the newest entry is visible.
                rtfLog.Refresh();
                rtfLog.SelectionStart = rtfLog.TextLength;
                rtfLog.ScrollToCaret();
            }

            // Enable events monitor
            try
            {
                // Turning on notifications can throw. In that case the catch writes an entry under
                // this source instead. The EntryWritten handler is attached after this either way.
                eventLog.EnableRaisingEvents = true;
            }
            catch
            {
                // Entry id 1 with Information type goes to the source registered above; without the
                // rights to register it, nothing is written.
                try
                {
                    EventLog.WriteEntry(
                        source,
                        "fSonar created Windows event log successfully.",
                        EventLogEntryType.Information, 1);
                }
                catch
                {
                }
            }
            // The handler is attached after notifications are enabled. Nothing detaches it, and
            // the EventLog is never disposed, so each call to ShowEventLog adds another watcher.
            eventLog.EntryWritten += MyEventLog_EntryWritten;
        }

        /// <summary>
        /// Handles the custom event log "new entry" event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The EventLogEntryCollection entries.</param>
        private void MyEventLog_EntryWritten(object sender, EntryWrittenEventArgs e)
        {
            var source = Properties.Resources.eventsource;
            var entry = e.Entry;
            var text = string.Format("{0} ({2}) - {1}\n",
                                     entry.TimeGenerated,
                                     entry.Message,
                                     entry.EntryType.ToString());

            // Check the entry source
            if (entry.Source == source)
            {
                // EntryWritten is raised on a thread-pool thread once EnableRaisingEvents is on.
                // The RichTextBox may only be touched on the UI thread, so the append is
                // marshalled through Invoke.
                if (rtfLog.InvokeRequired)
                {
                    var c = new AppendLogTextCallback(AppendLogText);
                    rtfLog.Invoke(c, new object[] { text });
                }
                else
                {
                    AppendLogText(text);
                }
            }
        }

        /// <summary>
        /// Appends the log text.
        /// </summary>
        /// <param name="texttoadd">The text to add.</param>
        private void AppendLogText(string texttoadd)
        {
            rtfLog.AppendText(texttoadd);

            // Once the log passes 50000 characters, the first 40000 are dropped, leaving about
            // 10000 plus further appends. For example, a length of 50010 becomes 10010. The cut
            // can land in the middle of a line. Reassigning Text also resets the caret, so the
            // scroll to the end has to follow.
            if (rtfLog.TextLength > 50000) rtfLog.Text = rtfLog.Text.Substring(40000);

            rtfLog.SelectionStart = rtfLog.TextLength;
            rtfLog.ScrollToCaret();
        }

        /// <summary>
        /// Handles the Click event of the tsbSettings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void tsbSettings_Click(object sender, EventArgs e)
        {
            // The settings button reuses the link handler. That handler does not read its event
            // args, so null link data is enough.
            lnkSettings_LinkClicked(sender, new LinkLabelLinkClickedEventArgs(null));
        }

        /// <summary>
        /// Handles the Click event of the tslStatus control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void tslStatus_Click(object sender, EventArgs e)
        {
            // A click on the label installs only while it is shown as a link, which means the
            // service is not installed. Install errors are swallowed, and the next poll shows the
            // result.
            if ((sender as ToolStripLabel).IsLink)
            {
                try
                {
                    // Install sensor service
                    ServiceInstallerApi.InstallService(svcPath, svcName, svcName, null, null, "fSonar sensor");
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the tsbInstallUninstall control: installs while the Tag is
        /// "1" (not installed, the status label is then the install link), removes otherwise.
        /// </summary>
        private void tsbInstallUninstall_Click(object sender, EventArgs e)
        {
            if ((string)tsbInstallUninstall.Tag == "1") tslStatus_Click(tslStatus, e);
            else ServiceInstallerApi.UnInstallService(svcName);
        }

        /// <summary>
        /// Handles the SizeChanged event of the tsContainer_ContentPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void tsContainer_ContentPanel_SizeChanged(object sender, EventArgs e)
        {
            // Calculate the size of the display log textbox
            Size available = tsContainer.ContentPanel.ClientSize;
            // The log box fills the panel below its own top offset. The height becomes negative if
            // the panel is shorter than Location.Y.
            rtfLog.Size = new Size(available.Width, available.Height - rtfLog.Location.Y);
        }

        /// <summary>
        /// Handles the Click event of the tsbAbout control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void tsbAbout_Click(object sender, EventArgs e)
        {
            // Run the about software dialog
            var dlg = new frmAbout();
            dlg.ShowDialog();
        }

        #endregion

        #region Components

        /// <summary>
        /// AppendLogTextCallback
        /// </summary>
        /// <param name="texttoadd">The texttoadd.</param>
        private delegate void AppendLogTextCallback(string texttoadd);

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// tsMain
        /// </summary>
        private ToolStrip tsMain;
        /// <summary>
        /// tslStatusDescription
        /// </summary>
        private ToolStripLabel tslStatusDescription;
        /// <summary>
        /// tslStatus
        /// </summary>
        private ToolStripLabel tslStatus;
        /// <summary>
        /// sep1
        /// </summary>
        private ToolStripSeparator tsSep1;
        /// <summary>
        /// btnInstUninst
        /// </summary>
        private ToolStripButton tsbInstallUninstall;
        /// <summary>
        /// btnStart
        /// </summary>
        private ToolStripButton tsbStart;
        /// <summary>
        /// btnStop
        /// </summary>
        private ToolStripButton tsbStop;
        /// <summary>
        /// btnSettings
        /// </summary>
        private ToolStripButton tsbSettings;
        /// <summary>
        /// toolStripSeparator1
        /// </summary>
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// btnActivate
        /// </summary>
        private ToolStripButton tsbActivate;
        /// <summary>
        /// lnkSettings
        /// </summary>
        private LinkLabel lnkSettings;
        /// <summary>
        /// rtfLog
        /// </summary>
        private RichTextBox rtfLog;
        /// <summary>
        /// logContainer
        /// </summary>
        private ToolStripContainer tsContainer;
        /// <summary>
        /// tsbAbout
        /// </summary>
        private ToolStripButton tsbAbout;

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(
                typeof(frmMain));
            tsContainer = new ToolStripContainer();
            rtfLog = new RichTextBox();
            lnkSettings = new LinkLabel();
            tsMain = new ToolStrip();
            tslStatusDescription = new ToolStripLabel();
            tslStatus = new ToolStripLabel();
            tsSep1 = new ToolStripSeparator();
            tsbStart = new ToolStripButton();
            tsbInstallUninstall = new ToolStripButton();
            tsbStop = new ToolStripButton();
            tsbSettings = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            tsbActivate = new ToolStripButton();
            tsbAbout = new ToolStripButton();
            tsContainer.ContentPanel.SuspendLayout();
            tsContainer.TopToolStripPanel.SuspendLayout();
            tsContainer.SuspendLayout();
            tsMain.SuspendLayout();
            SuspendLayout();
            // 
            // tsContainer.ContentPanel
            // 
            tsContainer.ContentPanel.Controls.Add(rtfLog);
            tsContainer.ContentPanel.Controls.Add(lnkSettings);
            resources.ApplyResources(tsContainer.ContentPanel, "tsContainer.ContentPanel");
            tsContainer.ContentPanel.SizeChanged += tsContainer_ContentPanel_SizeChanged;
            resources.ApplyResources(tsContainer, "tsContainer");
            tsContainer.Name = "tsContainer";
            // 
            // tsContainer.TopToolStripPanel
            // 
            tsContainer.TopToolStripPanel.Controls.Add(tsMain);
            // 
            // rtfLog
            // 
            resources.ApplyResources(rtfLog, "rtfLog");
            rtfLog.Name = "rtfLog";
            rtfLog.ReadOnly = true;
            // 
            // lnkSettings
            // 
            resources.ApplyResources(lnkSettings, "lnkSettings");
            lnkSettings.Image = ProgramResources.settings;
            lnkSettings.Name = "lnkSettings";
            lnkSettings.TabStop = true;
            lnkSettings.LinkClicked += lnkSettings_LinkClicked;
            // 
            // tsMain
            // 
            resources.ApplyResources(tsMain, "tsMain");
            tsMain.Items.AddRange(new ToolStripItem[] {
            tslStatusDescription,
            tslStatus,
            tsSep1,
            tsbStart,
            tsbInstallUninstall,
            tsbStop,
            tsbSettings,
            toolStripSeparator1,
            tsbActivate,
            tsbAbout});
            tsMain.Name = "tsMain";
            // 
            // tslStatusDescription
            // 
            tslStatusDescription.Name = "tslStatusDescription";
            resources.ApplyResources(tslStatusDescription, "tslStatusDescription");
            // 
            // tslStatus
            // 
            resources.ApplyResources(tslStatus, "tslStatus");
            tslStatus.AutoToolTip = true;
            tslStatus.Name = "tslStatus";
            tslStatus.Click += tslStatus_Click;
            // 
            // tsSep1
            // 
            tsSep1.Name = "tsSep1";
            resources.ApplyResources(tsSep1, "tsSep1");
            // 
            // tsbStart
            // 
            tsbStart.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbStart.Image = ProgramResources.PlayHS;
            resources.ApplyResources(tsbStart, "tsbStart");
            tsbStart.Name = "tsbStart";
            tsbStart.Click += tsbStart_Click;
            // 
            // tsbInstallUninstall
            // 
            tsbInstallUninstall.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbInstallUninstall.Image = ProgramResources.cog;
            resources.ApplyResources(tsbInstallUninstall, "tsbInstallUninstall");
            tsbInstallUninstall.Name = "tsbInstallUninstall";
            tsbInstallUninstall.Click += tsbInstallUninstall_Click;
            // 
            // tsbStop
            // 
            tsbStop.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbStop.Image = ProgramResources.StopHS;
            resources.ApplyResources(tsbStop, "tsbStop");
            tsbStop.Name = "tsbStop";
            tsbStop.Click += tsbStop_Click;
            // 
            // tsbSettings
            // 
            tsbSettings.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbSettings.Image = ProgramResources.settings;
            resources.ApplyResources(tsbSettings, "tsbSettings");
            tsbSettings.Name = "tsbSettings";
            tsbSettings.Click += tsbSettings_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbActivate
            // 
            tsbActivate.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbActivate.Image = ProgramResources.key2;
            resources.ApplyResources(tsbActivate, "tsbActivate");
            tsbActivate.Name = "tsbActivate";
            tsbActivate.Click += tsbActivate_Click;
            // 
            // tsbAbout
            // 
            tsbAbout.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbAbout.Image = ProgramResources.information;
            resources.ApplyResources(tsbAbout, "tsbAbout");
            tsbAbout.Name = "tsbAbout";
            tsbAbout.Click += tsbAbout_Click;
            // 
            // frmMain
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tsContainer);
            Name = "frmMain";
            Load += frmMain_Load;
            tsContainer.ContentPanel.ResumeLayout(false);
            tsContainer.ContentPanel.PerformLayout();
            tsContainer.TopToolStripPanel.ResumeLayout(false);
            tsContainer.TopToolStripPanel.PerformLayout();
            tsContainer.ResumeLayout(false);
            tsContainer.PerformLayout();
            tsMain.ResumeLayout(false);
            tsMain.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
