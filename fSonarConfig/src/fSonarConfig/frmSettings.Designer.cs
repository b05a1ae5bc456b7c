namespace fSonarConfig
{
    partial class frmSettings
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSettings));
            this.lblInterfaces = new System.Windows.Forms.Label();
            this.tsmContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmInterfaceProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.chkFillNextHop = new System.Windows.Forms.CheckBox();
            this.chkAllInterfaces = new System.Windows.Forms.CheckBox();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtRemoteHost = new System.Windows.Forms.TextBox();
            this.panelV9IPFIX = new System.Windows.Forms.Panel();
            this.btEditIPFIXTemplate = new System.Windows.Forms.Button();
            this.btEditV9Template = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbAggregationScheme = new System.Windows.Forms.ComboBox();
            this.picInfo = new System.Windows.Forms.PictureBox();
            this.cbExportType = new System.Windows.Forms.ComboBox();
            this.lbExportFormat = new System.Windows.Forms.Label();
            this.toolTipShemeInfo = new System.Windows.Forms.ToolTip(this.components);
            this.lbInfo = new System.Windows.Forms.Label();
            this.CaptureModeList = new System.Windows.Forms.ComboBox();
            this.lvInterfaces = new BrightIdeasSoftware.ObjectListView();
            this.colIndex = new BrightIdeasSoftware.OLVColumn();
            this.colInterfaceName = new BrightIdeasSoftware.OLVColumn();
            this.colPhysicalAddress = new BrightIdeasSoftware.OLVColumn();
            this.colIPv4 = new BrightIdeasSoftware.OLVColumn();
            this.colIPv6 = new BrightIdeasSoftware.OLVColumn();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.TextCue = new QuataRo.Shared.Components.UI.CueProvider();
            this.tsmContextMenu.SuspendLayout();
            this.panelV9IPFIX.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lvInterfaces)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TextCue)).BeginInit();
            this.SuspendLayout();
            // 
            // lblInterfaces
            // 
            resources.ApplyResources(this.lblInterfaces, "lblInterfaces");
            this.lblInterfaces.Name = "lblInterfaces";
            // 
            // tsmContextMenu
            // 
            this.tsmContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmInterfaceProperties});
            this.tsmContextMenu.Name = "tsmContextMenu";
            resources.ApplyResources(this.tsmContextMenu, "tsmContextMenu");
            // 
            // tsmInterfaceProperties
            // 
            this.tsmInterfaceProperties.Name = "tsmInterfaceProperties";
            resources.ApplyResources(this.tsmInterfaceProperties, "tsmInterfaceProperties");
            this.tsmInterfaceProperties.Click += new System.EventHandler(this.tsmInterfaceProperties_Click);
            // 
            // chkFillNextHop
            // 
            resources.ApplyResources(this.chkFillNextHop, "chkFillNextHop");
            this.chkFillNextHop.Checked = true;
            this.chkFillNextHop.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkFillNextHop.Name = "chkFillNextHop";
            this.chkFillNextHop.UseVisualStyleBackColor = true;
            // 
            // chkAllInterfaces
            // 
            resources.ApplyResources(this.chkAllInterfaces, "chkAllInterfaces");
            this.chkAllInterfaces.Name = "chkAllInterfaces";
            this.chkAllInterfaces.UseVisualStyleBackColor = true;
            this.chkAllInterfaces.CheckedChanged += new System.EventHandler(this.chkAllInterfaces_CheckedChanged);
            // 
            // cmdCancel
            // 
            resources.ApplyResources(this.cmdCancel, "cmdCancel");
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // cmdOK
            // 
            resources.ApplyResources(this.cmdOK, "cmdOK");
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtRemoteHost
            // 
            resources.ApplyResources(this.txtRemoteHost, "txtRemoteHost");
            this.TextCue.SetCueText(this.txtRemoteHost, resources.GetString("txtRemoteHost.CueText"));
            this.txtRemoteHost.Name = "txtRemoteHost";
            // 
            // panelV9IPFIX
            // 
            resources.ApplyResources(this.panelV9IPFIX, "panelV9IPFIX");
            this.panelV9IPFIX.Controls.Add(this.btEditIPFIXTemplate);
            this.panelV9IPFIX.Controls.Add(this.btEditV9Template);
            this.panelV9IPFIX.Controls.Add(this.label3);
            this.panelV9IPFIX.Controls.Add(this.cmbAggregationScheme);
            this.panelV9IPFIX.Name = "panelV9IPFIX";
            // 
            // btEditIPFIXTemplate
            // 
            resources.ApplyResources(this.btEditIPFIXTemplate, "btEditIPFIXTemplate");
            this.btEditIPFIXTemplate.Name = "btEditIPFIXTemplate";
            this.btEditIPFIXTemplate.UseVisualStyleBackColor = true;
            this.btEditIPFIXTemplate.Click += new System.EventHandler(this.EditTemplate);
            // 
            // btEditV9Template
            // 
            resources.ApplyResources(this.btEditV9Template, "btEditV9Template");
            this.btEditV9Template.Name = "btEditV9Template";
            this.btEditV9Template.UseVisualStyleBackColor = true;
            this.btEditV9Template.Click += new System.EventHandler(this.EditTemplate);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cmbAggregationScheme
            // 
            resources.ApplyResources(this.cmbAggregationScheme, "cmbAggregationScheme");
            this.cmbAggregationScheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAggregationScheme.FormattingEnabled = true;
            this.cmbAggregationScheme.Name = "cmbAggregationScheme";
            this.cmbAggregationScheme.SelectedIndexChanged += new System.EventHandler(this.AggregationSchemeChanged);
            // 
            // picInfo
            // 
            resources.ApplyResources(this.picInfo, "picInfo");
            this.picInfo.Image = ProgramResources.information;
            this.picInfo.Name = "picInfo";
            this.picInfo.TabStop = false;
            // 
            // cbExportType
            // 
            resources.ApplyResources(this.cbExportType, "cbExportType");
            this.cbExportType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbExportType.FormattingEnabled = true;
            this.cbExportType.Items.AddRange(new object[] {
            resources.GetString("cbExportType.Items"),
            resources.GetString("cbExportType.Items1")});
            this.cbExportType.Name = "cbExportType";
            this.cbExportType.SelectedIndexChanged += new System.EventHandler(this.ExportTypeChanged);
            // 
            // lbExportFormat
            // 
            resources.ApplyResources(this.lbExportFormat, "lbExportFormat");
            this.lbExportFormat.Name = "lbExportFormat";
            // 
            // lbInfo
            // 
            resources.ApplyResources(this.lbInfo, "lbInfo");
            this.lbInfo.Name = "lbInfo";
            // 
            // CaptureModeList
            // 
            resources.ApplyResources(this.CaptureModeList, "CaptureModeList");
            this.CaptureModeList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CaptureModeList.FormattingEnabled = true;
            this.CaptureModeList.Name = "CaptureModeList";
            this.CaptureModeList.SelectedIndexChanged += new System.EventHandler(this.CaptureMode_SelectedIndexChanged);
            // 
            // lvInterfaces
            // 
            this.lvInterfaces.AllColumns.Add(this.colIndex);
            this.lvInterfaces.AllColumns.Add(this.colInterfaceName);
            this.lvInterfaces.AllColumns.Add(this.colPhysicalAddress);
            this.lvInterfaces.AllColumns.Add(this.colIPv4);
            this.lvInterfaces.AllColumns.Add(this.colIPv6);
            this.lvInterfaces.AllowColumnReorder = true;
            resources.ApplyResources(this.lvInterfaces, "lvInterfaces");
            this.lvInterfaces.CheckBoxes = true;
            this.lvInterfaces.CheckedAspectName = "Checked";
            this.lvInterfaces.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colIndex,
            this.colInterfaceName,
            this.colPhysicalAddress,
            this.colIPv4,
            this.colIPv6});
            this.lvInterfaces.ContextMenuStrip = this.tsmContextMenu;
            this.lvInterfaces.FullRowSelect = true;
            this.lvInterfaces.HideSelection = false;
            this.lvInterfaces.MultiSelect = false;
            this.lvInterfaces.Name = "lvInterfaces";
            this.lvInterfaces.ShowCommandMenuOnRightClick = true;
            this.lvInterfaces.ShowGroups = false;
            this.lvInterfaces.UseCompatibleStateImageBehavior = false;
            this.lvInterfaces.UseExplorerTheme = true;
            this.lvInterfaces.View = System.Windows.Forms.View.Details;
            this.lvInterfaces.DoubleClick += new System.EventHandler(this.lvInterfaces_DoubleClick);
            this.lvInterfaces.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvInterfaces_ItemCheck);
            this.lvInterfaces.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvInterfaces_MouseDown);
            // 
            // colIndex
            // 
            this.colIndex.AspectName = "Index";
            this.colIndex.IsEditable = false;
            resources.ApplyResources(this.colIndex, "colIndex");
            // 
            // colInterfaceName
            // 
            this.colInterfaceName.AspectName = "Name";
            this.colInterfaceName.IsEditable = false;
            resources.ApplyResources(this.colInterfaceName, "colInterfaceName");
            // 
            // colPhysicalAddress
            // 
            this.colPhysicalAddress.AspectName = "PhysicalAddress";
            this.colPhysicalAddress.IsEditable = false;
            resources.ApplyResources(this.colPhysicalAddress, "colPhysicalAddress");
            // 
            // colIPv4
            // 
            this.colIPv4.AspectName = "IPv4";
            this.colIPv4.IsEditable = false;
            resources.ApplyResources(this.colIPv4, "colIPv4");
            // 
            // colIPv6
            // 
            this.colIPv6.AspectName = "IPv6";
            this.colIPv6.IsEditable = false;
            resources.ApplyResources(this.colIPv6, "colIPv6");
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtPort
            // 
            resources.ApplyResources(this.txtPort, "txtPort");
            this.txtPort.Name = "txtPort";
            // 
            // frmSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lvInterfaces);
            this.Controls.Add(this.chkFillNextHop);
            this.Controls.Add(this.lbExportFormat);
            this.Controls.Add(this.CaptureModeList);
            this.Controls.Add(this.picInfo);
            this.Controls.Add(this.cbExportType);
            this.Controls.Add(this.txtRemoteHost);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkAllInterfaces);
            this.Controls.Add(this.lblInterfaces);
            this.Controls.Add(this.panelV9IPFIX);
            this.Controls.Add(this.lbInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.Load += new System.EventHandler(this.frmSettings_Load);
            this.tsmContextMenu.ResumeLayout(false);
            this.panelV9IPFIX.ResumeLayout(false);
            this.panelV9IPFIX.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lvInterfaces)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TextCue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblInterfaces;
        private System.Windows.Forms.CheckBox chkFillNextHop;
        private System.Windows.Forms.CheckBox chkAllInterfaces;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtRemoteHost;
        private System.Windows.Forms.ContextMenuStrip tsmContextMenu;
        private System.Windows.Forms.ToolStripMenuItem tsmInterfaceProperties;
        private System.Windows.Forms.Panel panelV9IPFIX;
        private System.Windows.Forms.ComboBox cbExportType;
        private System.Windows.Forms.Label lbExportFormat;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbAggregationScheme;
        private System.Windows.Forms.Button btEditIPFIXTemplate;
        private System.Windows.Forms.PictureBox picInfo;
        private System.Windows.Forms.ToolTip toolTipShemeInfo;
        private System.Windows.Forms.Button btEditV9Template;
        private System.Windows.Forms.Label lbInfo;
        private QuataRo.Shared.Components.UI.CueProvider TextCue;
        private System.Windows.Forms.ComboBox CaptureModeList;
        private BrightIdeasSoftware.ObjectListView lvInterfaces;
        private BrightIdeasSoftware.OLVColumn colIndex;
        private BrightIdeasSoftware.OLVColumn colInterfaceName;
        private BrightIdeasSoftware.OLVColumn colPhysicalAddress;
        private BrightIdeasSoftware.OLVColumn colIPv4;
        private BrightIdeasSoftware.OLVColumn colIPv6;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtPort;
    }
}
