/*
 * A dialog that copies a Settings object into its controls (LoadSettings) and back (SaveSettings).
 * The interface grid holds one InterfaceProfile row per capture device. It is rebuilt whenever the
 * capture mode changes: from .NET adapters that are up, or from the LibPcap device list.
 * LoadSettings assumes the grid has already been filled by that mode change when it marks saved
 * interfaces. Rows are matched to saved entries by InterfaceSettings.ToString(). The export-type
 * and aggregation combos control which template buttons show and what lbInfo says. The grid's
 * column layout is saved to a file under CommonApplicationData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using System.Xml.Serialization;
using System.IO;

using BrightIdeasSoftware;
using fSonarConfig.View;
using Fenbelix.Sensor;
using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;
using SharpPcap;
using SharpPcap.LibPcap;

namespace fSonarConfig
{
    internal partial class frmSettings : Form
    {
        /// <summary>
        /// Typed view over lvInterfaces, used for Objects and SelectedObject as InterfaceProfile.
        /// </summary>
        TypedObjectListView<InterfaceProfile> lInterfaces;
        /// <summary>
        /// Template edited through EditTemplate; LoadSettings replaces it and SaveSettings writes
        /// it back.
        /// </summary>
        V9Template defaultTemplate = new V9Template(302);
        string ListConfigurationFileName;
        /// <summary>
        /// Set by a double left click so that the next ItemCheck is cancelled; it stays set until
        /// an ItemCheck clears it.
        /// </summary>
        bool blItemCheckBlocking = false;

        public frmSettings()
        {
            InitializeComponent();

            lInterfaces = new TypedObjectListView<InterfaceProfile>(lvInterfaces);

            // Every scheme name except AS and ASToS is offered. The items must stay exact enum
            // names because SaveSettings, AggregationSchemeChanged and SetInfo parse the text back
            // with Enum.Parse.
            cmbAggregationScheme.Items.AddRange(Enum.GetNames(typeof(Fenbelix.Sensor.Aggregation.AggregationSchemeType)));
            cmbAggregationScheme.Items.Remove("AS");
            cmbAggregationScheme.Items.Remove("ASToS");

            ListConfigurationFileName = System.IO.Path.Combine(
                                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                        @"QuataRo\fSonar\lInterfaces.lv");
            // A missing, unreadable or incompatible state file is ignored and the designer layout
            // stays.
            try
            {
                if (System.IO.File.Exists(ListConfigurationFileName))
                {
                    lvInterfaces.RestoreState(System.IO.File.ReadAllBytes(ListConfigurationFileName));
                }
            }
            catch { }
        }

        /// <summary>
        /// Only adapters whose status is Up get rows, and Index counts those rows from 1. The
        /// properties menu item is disabled in this mode.
        /// </summary>
        private void InitNativeInterfaces()
        {
            this.tsmInterfaceProperties.Enabled = false;
            lvInterfaces.ClearObjects();
            int DeviceIndex = 0;
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus == OperationalStatus.Up)
                {
                    DeviceIndex++;
                    string IPv4 = string.Empty;
                    string IPv6 = string.Empty;
                    string PhysicalAddress = adapter.GetPhysicalAddress().ToString();
                    // When an adapter has several addresses of one family, the last one listed is
                    // shown.
                    foreach (UnicastIPAddressInformation addr in adapter.GetIPProperties().UnicastAddresses)
                    {
                        if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                            IPv4 = addr.Address.ToString();
                        if (addr.Address.AddressFamily == AddressFamily.InterNetworkV6)
                            IPv6 = addr.Address.ToString();
                    }
                    var item = new InterfaceProfile()
                    {
                        Index = DeviceIndex,
                        Name = adapter.Description,
                        PhysicalAddress = PhysicalAddress,
                        IPv4 = IPv4,
                        IPv6 = IPv6,
                        InterfaceSettings = new InterfaceSettings(adapter)
                    };

                    lvInterfaces.AddObject(item);

                }
            }
        }

        /// <summary>
        /// Lists every LibPcap device regardless of status. If the device list throws, the catch
        /// skips ClearObjects, so the rows from the previous mode remain.
        /// </summary>
        private void InitLibPcapInterfaces()
        {
            this.tsmInterfaceProperties.Enabled = true;

            try
            {
                LibPcapLiveDeviceList interfaceList = LibPcapLiveDeviceList.Instance;
                lvInterfaces.ClearObjects();
                int DeviceIndex = 0;
                foreach (LibPcapLiveDevice di in interfaceList)
                {
                    DeviceIndex++;
                    string IPv4 = string.Empty;
                    string IPv6 = string.Empty;
                    string PhysicalAddress = string.Empty;
                    foreach (PcapAddress addr in di.Interface.Addresses)
                    {
                        // The address family number for IPv4; IPv6 and the hardware address entry
                        // are told by their kind, as their numbers differ between systems.
                        if (addr.Addr.sa_family == (int)AddressFamily.InterNetwork)
                            IPv4 = addr.Addr.ToString();
                        if (addr.Addr.ipAddress?.AddressFamily == AddressFamily.InterNetworkV6)
                            IPv6 = addr.Addr.ToString();
                        if (addr.Addr.type == Sockaddr.AddressTypes.HARDWARE)
                            PhysicalAddress = addr.Addr.hardwareAddress.ToString();
                    }
                    var item = new InterfaceProfile()
                    {
                        Index = DeviceIndex,
                        Name = di.Description ?? di.Name,
                        PhysicalAddress = PhysicalAddress,
                        IPv4 = IPv4,
                        IPv6 = IPv6,
                        InterfaceSettings = new InterfaceSettings(di)
                    };

                    lvInterfaces.AddObject(item);

                }
            }
            catch { }
        }

        private void frmSettings_Load(object sender, EventArgs e)
        {
        }

        internal void LoadSettings(Settings settings)
        {
            CaptureModeList.DataSource = Enum.GetValues(typeof(CaptureMode));
            CaptureModeList.Text = settings.CaptureMode.ToString();
            this.txtRemoteHost.Text = settings.RemoteHost;     
            this.txtPort.Text = settings.RemotePort.ToString();     
            this.chkAllInterfaces.Checked = settings.CaptureAll;
            this.chkFillNextHop.Checked = settings.DetectNextHopAddress;
            // The combo index is taken as the numeric value of the export format, so the item
            // order must match that enum.
            this.cbExportType.SelectedIndex = (int)settings.FlowExport.ExportEngine;
            this.defaultTemplate = settings.FlowExport.DefaultTemplate;
            cmbAggregationScheme.Text = settings.AggregationScheme.SchemeType.ToString();

            // A matched row is checked and takes the stored InterfaceSettings object in place of
            // the one built from the device, so its saved filter and direction flags apply. Rows
            // with no match are left as built.
            foreach (InterfaceProfile item in lInterfaces.Objects)
            {
                if (settings.Interfaces.ContainsKey(item.InterfaceSettings.ToString()))
                {
                    item.Checked = true;
                    item.InterfaceSettings = settings.Interfaces[item.InterfaceSettings.ToString()];
                    lvInterfaces.RefreshObject(item);
                }
            }
        }

        internal void SaveSettings(Settings settings)
        {
            settings.CaptureMode = (Fenbelix.Sensor.CaptureMode)CaptureModeList.SelectedValue;
            settings.RemoteHost = this.txtRemoteHost.Text;
            // Text that is not a number or overflows Int32 leaves the previous RemotePort.
            try
            {
                settings.RemotePort = Convert.ToInt32(this.txtPort.Text);
            }
            catch { }
            // Cuts a single ":port" suffix off the host, dropping the port. For example,
            // "collector:2055" becomes "collector". "fe80::1" has two colons and is kept, and
            // ":2055" has its colon at 0 and is kept.
            if (settings.RemoteHost.IndexOf(":") > 0 &&
                settings.RemoteHost.IndexOf(":") == settings.RemoteHost.LastIndexOf(":"))
            {
                settings.RemoteHost = 
                    settings.RemoteHost.Substring(0, settings.RemoteHost.IndexOf(":"));
            }
            settings.CaptureAll = this.chkAllInterfaces.Checked;
            settings.DetectNextHopAddress = this.chkFillNextHop.Checked;
            // Interfaces is rebuilt only from checked rows, keyed like the matching in
            // LoadSettings.
            settings.Interfaces.Clear();
            settings.FlowExport.ExportEngine = (Fenbelix.Sensor.Export.FlowExportFormat)this.cbExportType.SelectedIndex;
            settings.FlowExport.DefaultTemplate = this.defaultTemplate;

            // Enum.Parse throws on an empty combo text, so a scheme must be selected before
            // saving.
            settings.AggregationScheme.SchemeType =
                (Fenbelix.Sensor.Aggregation.AggregationSchemeType)Enum.Parse(
                typeof(Fenbelix.Sensor.Aggregation.AggregationSchemeType),
                cmbAggregationScheme.Text);

            foreach (InterfaceProfile item in lInterfaces.Objects)
            {
                if (item.Checked)
                    settings.Interfaces.Add(item.InterfaceSettings.ToString(),
                        item.InterfaceSettings);
            }
        }




        private void chkAllInterfaces_CheckedChanged(object sender, EventArgs e)
        {
            // The grid is only disabled; its checked rows are still written by SaveSettings.
            lblInterfaces.Enabled = !((CheckBox)sender).Checked;
            lvInterfaces.Enabled = lblInterfaces.Enabled;
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the column layout is stored here; a failed write, such as a missing folder,
                // is ignored.
                System.IO.File.WriteAllBytes(ListConfigurationFileName, lvInterfaces.SaveState());
            }
            catch { }
        }

        /// <summary>
        /// Edits the selected row's InterfaceSettings in place. The dialog starts with the current
        /// values, and they change only on OK. The row must be checked for SaveSettings to keep the
        /// change.
        /// </summary>
        private void lvInterfaces_DoubleClick(object sender, EventArgs e)
        {
            if (((ObjectListView)sender).SelectedObjects.Count > 0)
            {
                InterfaceSettings settings = lInterfaces.SelectedObject.InterfaceSettings;
                frmInterfaceSettings dialog = new frmInterfaceSettings();
                dialog.txtFilter.Text = settings.CaptureFilter;
                dialog.chkCaptureIncoming.Checked = settings.CaptureIncoming;
                dialog.chkCaptureOutgoing.Checked = settings.CaptureOutgoing;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    settings.CaptureFilter = dialog.txtFilter.Text;
                    settings.CaptureIncoming = dialog.chkCaptureIncoming.Checked;
                    settings.CaptureOutgoing = dialog.chkCaptureOutgoing.Checked;
                }
            }
        }

        private void lvInterfaces_MouseDown(object sender, MouseEventArgs e)
        {
            // A ListView with checkboxes toggles the check on a double click. Flagging it here
            // lets ItemCheck undo that toggle while the double click opens the properties dialog.
            if (e.Button == MouseButtons.Left && e.Clicks >= 2)
            {
                blItemCheckBlocking = true;
            }
        }

        private void lvInterfaces_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (blItemCheckBlocking)
            {
                // Keeps the old check state and clears the flag, so only one toggle is cancelled.
                e.NewValue = e.CurrentValue;
                blItemCheckBlocking = !blItemCheckBlocking;
            }
        }

        private void tsmInterfaceProperties_Click(object sender, EventArgs e)
        {
            // Passes the list as sender because the double-click handler casts sender to
            // ObjectListView.
            lvInterfaces_DoubleClick(this.lvInterfaces, new EventArgs());
        }
        private void EditTemplate(object sender, EventArgs e)
        {
            // Both template buttons share this handler. The dialog gets the current template and
            // the format from the combo index, and Cancel keeps the old template.
            var dlg = new EditTemplateDialog(this.defaultTemplate, (Fenbelix.Sensor.Export.FlowExportFormat)cbExportType.SelectedIndex);
            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                this.defaultTemplate = dlg.ResultTemplate;

        }

        private void ExportTypeChanged(object sender, EventArgs e)
        {
            // NetFlow v9 shows the panel with the aggregation scheme and V9 template button. IPFIX
            // shows only the IPFIX template button, which sits inside that same panel.
            this.panelV9IPFIX.Visible = this.cbExportType.SelectedIndex == (int)FlowExportFormat.NetFlowV9;
            this.btEditIPFIXTemplate.Visible = this.cbExportType.SelectedIndex == (int)FlowExportFormat.IPFIX;

            // Refreshes lbInfo for the new export type.
            SetInfo();
        }

        private void AggregationSchemeChanged(object sender, EventArgs e)
        {
           var scheme =
                (Fenbelix.Sensor.Aggregation.AggregationSchemeType)Enum.Parse(
                typeof(Fenbelix.Sensor.Aggregation.AggregationSchemeType),
                cmbAggregationScheme.Text);
           // The V9 template button is enabled only for the Default scheme.
           btEditV9Template.Enabled = scheme == Fenbelix.Sensor.Aggregation.AggregationSchemeType.Default; 

           // Also writes lbInfo while NetFlow v9, whose panel holds the scheme, is chosen; SetInfo
           // writes it whenever the export type changes.
           string description = SchemeDescriptions.GetSchemeDescription(scheme);

           // The info icon's tooltip is updated whatever the export type.
           this.toolTipShemeInfo.SetToolTip(this.picInfo, description);

           if (this.cbExportType.SelectedIndex == (int)FlowExportFormat.NetFlowV9)
               this.lbInfo.Text = description;
        }

        private void SetInfo()
        {
            string info = "";
            
            // NetFlow v5 shows its resource text. NetFlow v9 shows the scheme description only for
            // a non-Default scheme, and an empty text otherwise. IPFIX shows the Default scheme's
            // description. Any other index clears the label.
            switch (cbExportType.SelectedIndex)
            {
                case (int)FlowExportFormat.NetFlowV5:
                    info = Properties.Resources.NetFlowV5Description;
                    break;
                case (int)FlowExportFormat.NetFlowV9:
                    // The catch covers parsing an empty scheme text, which leaves the info empty.
                    try
                    {
                        var scheme =
                   (Fenbelix.Sensor.Aggregation.AggregationSchemeType)Enum.Parse(
                   typeof(Fenbelix.Sensor.Aggregation.AggregationSchemeType),
                   cmbAggregationScheme.Text);
                        if (scheme != Fenbelix.Sensor.Aggregation.AggregationSchemeType.Default)
                            info = SchemeDescriptions.GetSchemeDescription(scheme);
                    }
                    catch { }
                    break;
                case (int)FlowExportFormat.IPFIX:
                    info = SchemeDescriptions.GetSchemeDescription(Fenbelix.Sensor.Aggregation.AggregationSchemeType.Default); 
                    break;
            }

            this.lbInfo.Text = info;
        }

        private void CaptureMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilding the list drops the previous rows with their check states and edited
            // interface settings. Saved ones come back only when LoadSettings runs after the
            // rebuild.
            if ((Fenbelix.Sensor.CaptureMode)CaptureModeList.SelectedValue == Fenbelix.Sensor.CaptureMode.LibPcap)
            {
                InitLibPcapInterfaces();
            }
            else
            {
                InitNativeInterfaces();
            }

        }
    }
}
