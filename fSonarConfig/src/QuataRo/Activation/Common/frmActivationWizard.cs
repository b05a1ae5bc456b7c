/*
 * A Windows Forms wizard that lists installed license key files, sends or saves a registration
 * request, or installs a received activation key file. It opens on PageChooseAction, and its
 * command links jump straight to the other pages. wizActivation_BeforeSwitchPages intercepts Next
 * on three pages: on PageRegistration it builds and uploads the request, on PageActivation it
 * checks the key file, and on leaving PageActivationInfo it copies the key and records its
 * location under LocalMachine. The methods share the ApplicationName and EncodedKey fields, the
 * txtActivationKeyPath text and the tblKeyInfo panel. EncodedKey must be set before ShowKeyInfo
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using fSonarConfig.Licensing;
using QuataRo.Licensing;
using QuataRo.Shared.Dialogs;
using QuataRo.Shared.Components;
using QuataRo.Shared.Components.UAC;
using QuataRo.Shared.Components.WizardBuilder;

namespace QuataRo.Activation.Common
{
	/// <summary>
	/// Wizard form for viewing installed keys, sending or saving a registration request, and
	/// installing a received activation key.
	/// </summary>
	public class frmActivationWizard : System.Windows.Forms.Form
	{


		#region Windows Form Designer generated code
		public frmActivationWizard()
		{
			//This call is required by the Windows Form Designer.
			InitializeComponent();

			//Add any initialization after the InitializeComponent() call
			this.ApplicationName = Application.ProductName;

			// Starts on the choice page, where the command links below select the path through the
			// wizard.
			wizActivation.ActivatePage(PageChooseAction);
		}

		/// <summary>
		/// EncodedKey must be set before any key is shown. The parameterless constructor leaves it
		/// null, and ShowKeyInfo then returns false through its catch.
		/// </summary>
		public frmActivationWizard(string ApplicationName, string EncodedKey) : this()
		{
			// Runs after the parameterless constructor, so this value replaces the product-name
			// default set there.
			this.ApplicationName = ApplicationName;
			this.EncodedKey = EncodedKey;
		}
		#endregion

		#region Vars

		/// <summary>
		/// Used for the registry lookups of key files, in the request XML and as the caption of
		/// most dialogs.
		/// </summary>
		public string ApplicationName;
		/// <summary>
		/// Encoded key text that ShowKeyInfo decodes with ApplicationLicense.DecodeString and
		/// imports before every load.
		/// </summary>
		public string EncodedKey;
		#endregion

		#region Events

		private void cmdLinkActiveKey_Click(object sender, EventArgs e)
		{
			wizActivation.ActivatePage(PageCurrentKey);
		}

		private void cmdActivate_Click(object sender, EventArgs e)
		{
			ApplicationLicense l = new ApplicationLicense();

			// Prefills the first key found under LocalMachine. With none, the path box keeps its
			// text.
			List<string> ks = l.GetCurrentKeyFiles(ApplicationName, Registry.LocalMachine);
			if (ks.Count > 0)
			{
				txtActivationKeyPath.Text = ks[0];
			}

			wizActivation.ActivatePage(PageActivation);
		}

		private void cmdRegister_Click(object sender, EventArgs e)
		{
			wizActivation.ActivatePage(PageRegistration);
		}

		private void wizActivation_BeforeSwitchPages(object sender, Wizard.BeforeSwitchPagesEventArgs e)
		{

			// Returning from PageRegistration to the next index would land on PageCurrentKey
			// (pages run ChooseAction, Registration, CurrentKey, Activation, ActivationInfo,
			// Finish). So the switch is always cancelled here, and BuildActivationRequest moves to
			// PageFinish or closes the form itself.
			if (e.OldPage == PageRegistration && e.NewIndex == e.OldIndex + 1)
			{

				BuildActivationRequest();
				e.Cancel = true;
			}
			else if (e.OldPage == PageActivation && e.NewIndex == e.OldIndex + 1)
			{
				Cursor.Current = Cursors.WaitCursor;

				// A failed check keeps the user on PageActivation. On success the wizard moves to
				// PageActivationInfo, where ValidateNewKey has already placed the key panel.
				if (!ValidateNewKey(txtActivationKeyPath.Text))
				{
					VDialog.Show(LicenseResources.DAMAGE, this.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					e.Cancel = true;
				}
			}
			else if (e.OldPage == PageActivationInfo)
			{
				Cursor.Current = Cursors.WaitCursor;

				if (SaveNewKeyLocation(txtActivationKeyPath.Text))
				{
					LinkTextBuilder.SetLinkText(lblFinishText, LicenseResources.ActivationKeyAppliedSuccessfully);
				}
				else
				{
					LinkTextBuilder.SetLinkText(lblFinishText, LicenseResources.ActivationKeyCannotBeSet);
				}
			}
		}

		private void wizActivation_AfterSwitchPages(object sender, Wizard.AfterSwitchPagesEventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			if (e.NewPage == PageCurrentKey)
			{
				//List ActiveKeys
				ApplicationLicense l = new ApplicationLicense();
				// Listing errors are swallowed, so the page just shows an empty or partial list.
				try
				{
					// tblKeyInfo is one panel shared by two pages. It is re-parented to whichever
					// page shows key details (see ValidateNewKey).
					tblKeyInfo.Parent = PageCurrentKey;
					List<string> ks = l.GetCurrentKeyFiles(ApplicationName, null);
					lstActiveKeys.DataSource = ks;

					if (ks.Count > 0)
					{
						// Selecting the first entry makes lstActiveKeys_SelectedIndexChanged load
						// that key and show its details.
						lstActiveKeys.SelectedIndex = 0;
					}
				}
				catch
				{
				}
			}
			else if (e.NewPage == PageRegistration)
			{
				// The owner is prefilled with the Windows user name, and SelectAll lets the user's
				// typing replace it.
				txtOwner.Text = Environment.UserName;
				txtOwner.SelectAll();
				txtOwner.Focus();
				// Called directly because assigning the same text may not raise TextChanged, and
				// the Next state must match the prefilled owner.
				ValidateActivationRequestForm();
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Requires owner and email. The request carries the form fields plus the computer ID from
		/// HardwareInfo.
		/// </summary>
		public void BuildActivationRequest()
		{
			// If the owner or email is empty or only whitespace, the FILLOWNER message is shown,
			// and the page stays because the caller cancels the switch.
			if (txtOwner.Text.Trim() != string.Empty && txtEmail.Text.Trim() != string.Empty)
			{
				XmlDocument x = new XmlDocument();

				// The request is a Registration root with one child element per field. The element
				// names come from WellKnownAttributes.
				x.AppendChild(x.CreateElement("Registration"));

				XmlElement r = x.DocumentElement;

				r.AppendChild(x.CreateElement(WellKnownAttributes.Version)).InnerText = "1.0";

				r.AppendChild(x.CreateElement(WellKnownAttributes.ApplicationName)).InnerText = ApplicationName;
				r.AppendChild(x.CreateElement(WellKnownAttributes.ApplicationVersion)).InnerText = Application.ProductVersion;

				r.AppendChild(x.CreateElement(WellKnownAttributes.Owner)).InnerText = txtOwner.Text;
				r.AppendChild(x.CreateElement(WellKnownAttributes.Serial)).InnerText = txtSerial.Text;
				r.AppendChild(x.CreateElement(WellKnownAttributes.Contact)).InnerText = txtContact.Text;
				r.AppendChild(x.CreateElement(WellKnownAttributes.Address)).InnerText = txtAddress.Text;
				r.AppendChild(x.CreateElement(WellKnownAttributes.Email)).InnerText = txtEmail.Text;

				r.AppendChild(x.CreateElement(WellKnownAttributes.ComputerID)).InnerText = HardwareInfo.GetComputerID();

				// Declared outside the try so the finally block can still reach it when the path
				// is never built.
				string tmpFile = "";
				try
				{
					// A unique temp name keeps concurrent requests apart. The finally block
					// deletes it on every path, including the early return on Cancel.
					tmpFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("D") + ".rk");
					x.Save(tmpFile);

					WebClient w = new WebClient();
					// UploadFile posts the saved file to UploadAddress. Any network or HTTP error
					// lands in the catch below.
					w.UploadFile(WellKnownAttributes.UploadAddress, tmpFile);

					LinkTextBuilder.SetLinkText(lblFinishText, LicenseResources.ActivationRequestSent);
					wizActivation.ActivatePage(PageFinish);
				}
				catch
				{
					// When the upload fails, the user can save the request to a file instead. The
					// same XML goes into that file.
					if (VDialog.Show(LicenseResources.CannotContactQuataRoMsg, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
					{
						return;
					}
					try
					{
						SaveFileDialog sa = new SaveFileDialog();

						sa.Filter = LicenseResources.REGFILTER;
						sa.FileName = "register.rk";

						if (sa.ShowDialog(this) == DialogResult.OK)
						{
							x.Save(sa.FileName);

							// A saved request closes the wizard with Cancel, since no key was
							// installed.
							DialogResult = DialogResult.Cancel;
							Close();
						}
					}
					catch (Exception saEx)
					{
						// A save error is reported, and the flow then goes on to the finish page.
						MessageBox.Show(string.Format(LicenseResources.CANNOTSAVE, saEx.Message));
					}

					// Also reached after a dismissed save dialog and after a successful save and
					// Close, so every path except Cancel ends on PageFinish with the
					// cannot-contact text.
					LinkTextBuilder.SetLinkText(lblFinishText, LicenseResources.CannotContactQuataRoLabel);
					wizActivation.ActivatePage(PageFinish);
				}
				finally
				{
					// Delete errors are ignored so cleanup never hides the outcome already shown.
					try
					{
						File.Delete(tmpFile);
					}
					catch
					{
					}
				}
			}
			else
			{
				VDialog.Show(LicenseResources.FILLOWNER, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
		#endregion

		#region Chect info

		private void ValidateActivationRequestForm(object sender, EventArgs e)
		{
			// Next needs a non-empty owner and a well-formed email. BuildActivationRequest also
			// trims both, so whitespace-only text enables Next but is then rejected with
			// FILLOWNER.
			wizActivation.NextEnabled = txtOwner.Text != string.Empty && txtEmail.Text != string.Empty && Validators.IsEmail(txtEmail.Text);
		}


		/// <summary>
		/// Overload without arguments, so AfterSwitchPages can refresh the Next state without a
		/// real TextChanged event.
		/// </summary>
		private void ValidateActivationRequestForm()
		{
			ValidateActivationRequestForm(null, EventArgs.Empty);
		}
		#endregion

		#region Key info changes

		private void lstActiveKeys_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedValue is the path string, because DataSource is the list of key file paths.
			ShowKeyInfo(lstActiveKeys.SelectedValue.ToString());
		}


		/// <summary>
		/// Expects a license that the string overload has already loaded. Owner and serial are read
		/// as attributes with an empty default, the expiry comes from GetExpireDate, and the
		/// description comes from the key.
		/// </summary>
		public void ShowKeyInfo(ApplicationLicense CurrentLicense)
		{
			txtKeyOwner.Text = CurrentLicense.Key.GetAttribute(WellKnownAttributes.Owner, "");
			txtKeySerial.Text = CurrentLicense.Key.GetAttribute(WellKnownAttributes.Serial, "");
			txtKeyValidTo.Text = CurrentLicense.GetExpireDate().ToString();
			txtKeyDescription.Text = CurrentLicense.Key.KeyDescription.ToString();


			// Only enumVerifyResult.OK clears the warning. Any other result shows INVALID, while
			// the details above are still shown.
			if (CurrentLicense.Verify() == enumVerifyResult.OK)
			{

				lblKeyValid.Text = string.Empty;
			}
			else
			{
				lblKeyValid.Text = LicenseResources.INVALID;
			}
		}


		/// <summary>
		/// Without a file name, the key registered under LocalMachine is loaded. Any exception
		/// returns false and leaves the panel visibility as it was.
		/// </summary>
		public bool ShowKeyInfo(string Filename = "")
		{
			ApplicationLicense CurrentLicense = new ApplicationLicense();

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// The key from EncodedKey is imported before loading, so Load and Verify check the
				// file against it.
				CurrentLicense.ImportKey(ApplicationLicense.DecodeString(EncodedKey));

				//load licence
				bool LoadSuccess = false;

				if (!string.IsNullOrEmpty(Filename))
				{
					LoadSuccess = CurrentLicense.Load(Filename);
				}
				else
				{
					LoadSuccess = CurrentLicense.Load(ApplicationName, Registry.LocalMachine);
				}

				// On a failed load, the error label takes the place of the details panel.
				if (LoadSuccess == false)
				{
					lblSelectedKeyError.Show();
					tblKeyInfo.Hide();
					return false;
				}
				else
				{

					lblSelectedKeyError.Hide();
					tblKeyInfo.Show();
					ShowKeyInfo(CurrentLicense);


				}
			}
			catch
			{
				return false;
			}

			return true;
		}


		public bool ValidateNewKey(string Filename)
		{
			// Existence is tested on the text box path. The only caller passes that same text.
			if (File.Exists(txtActivationKeyPath.Text))
			{
				//load licence
				tblKeyInfo.Parent = PageActivationInfo;
				// The shield marks that the next step writes under CommonApplicationData and
				// LocalMachine.
				VistaTools.AddShieldToButton(wizActivation.buttonNext);

				// The result decides Next in wizActivation_BeforeSwitchPages. False keeps the user
				// on PageActivation with the DAMAGE message.
				return ShowKeyInfo(Filename);
			}
			else
			{
				// A missing file returns false without moving the panel or adding the shield.
				return false;
			}
		}

		private bool SaveNewKeyLocation(string FileName)
		{
			// For example, with product "X" and key "D:\k\a.lic" the target is
			// "C:\ProgramData\QuataRo\X\a.lic". A file already at that path is not copied onto
			// itself.
			string TargetFileName = Path.Combine(string.Format("{0}\\QuataRo\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Application.ProductName), Path.GetFileName(FileName));

			// Compared as exact strings, so the same path written with different casing or
			// separators still takes the copy branch.
			if (TargetFileName != FileName)
			{
				try
				{
					// Copies bytes from the text box path to the target. Any I/O error is shown,
					// and the location is then not registered.
					File.WriteAllBytes(TargetFileName, File.ReadAllBytes(txtActivationKeyPath.Text));
				}
				catch (Exception ex)
				{
					VDialog.Show(string.Format(LicenseResources.CANNOTMOVE, ex.Message), ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}

			// The registry entry is written only after the file is in place, so it never points at
			// a missing copy made by this method.
			if (ApplicationLicense.SetCurrentKeyFile(ApplicationName, Registry.LocalMachine, TargetFileName) == false)
			{
				VDialog.Show(LicenseResources.CannotSaveActivationKeyLocation, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		#endregion

		#region Key choose & control

		private void btnChooseFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog ChooseFile = new OpenFileDialog() { Filter = LicenseResources.KEYFILTER };
			if (ChooseFile.ShowDialog(this) == DialogResult.OK)
			{

				// Only fills the path box. Its TextChanged handler, ValidateKeyExist, then sets
				// the Next state.
				txtActivationKeyPath.Text = ChooseFile.FileName;
			}
		}

		private void ValidateKeyExist(object sender, EventArgs e)
		{
			// NextEnabled is one wizard-wide flag that ValidateActivationRequestForm also sets, so
			// the last text change on either page decides it.
			wizActivation.NextEnabled = File.Exists(txtActivationKeyPath.Text);
		}
		#endregion

		#region Form Designer code
		internal System.Windows.Forms.PictureBox picRegDescription;

		internal System.Windows.Forms.Label lblHWIDDescription;
		internal System.Windows.Forms.TableLayoutPanel ltblRegistationForm;
		internal System.Windows.Forms.Label lblEmail;
		internal System.Windows.Forms.TextBox txtEmail;
		internal System.Windows.Forms.Label lblAddress;
		internal System.Windows.Forms.TextBox txtAddress;
		internal System.Windows.Forms.TextBox txtSerial;
		internal System.Windows.Forms.Label lblOwner;
		internal System.Windows.Forms.TextBox txtOwner;
		internal System.Windows.Forms.Label lblSerial;
		internal System.Windows.Forms.Label lblContact;
		internal System.Windows.Forms.TextBox txtContact;
		internal System.Windows.Forms.Label Label1;
		/// <summary>
		/// The designer parents this panel to PageCurrentKey. At run time it moves between
		/// PageCurrentKey and PageActivationInfo.
		/// </summary>
		internal System.Windows.Forms.TableLayoutPanel tblKeyInfo;
		internal System.Windows.Forms.Label Label4;
		internal System.Windows.Forms.TextBox txtKeyDescription;
		internal System.Windows.Forms.TextBox txtKeySerial;
		internal System.Windows.Forms.Label Label5;
		internal System.Windows.Forms.TextBox txtKeyOwner;
		internal System.Windows.Forms.Label Label6;
		internal System.Windows.Forms.Label Label7;
		internal System.Windows.Forms.TextBox txtKeyValidTo;
		internal System.Windows.Forms.LinkLabel lblKeyDetails;
		internal System.Windows.Forms.Label lblKeyValid;
		internal System.Windows.Forms.Label lstKeys;
		/// <summary>
		/// Its text is set through LinkTextBuilder before PageFinish is shown.
		/// </summary>
		private System.Windows.Forms.LinkLabel lblFinishText;
		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		private Wizard wizActivation;
		/// <summary>
		/// The order in wizActivation.Pages decides where Next goes by index. The BeforeSwitchPages
		/// handler relies on this by comparing NewIndex with OldIndex + 1.
		/// </summary>
		private WizardPage PageChooseAction;
		private WizardPage PageRegistration;
		private WizardPage PageCurrentKey;
		private WizardPage PageActivation;
		private CommandLink cmdRegister;
		private CommandLink cmdLinkActiveKey;
		private CommandLink cmdActivate;
		internal TextBox txtActivationKeyPath;
		internal Label Label12;
		internal Button btnChooseFile;
		private WizardPage PageActivationInfo;
		private WizardPage PageFinish;
		private System.Windows.Forms.ListBox lstActiveKeys;
		private System.Windows.Forms.Label lblSelectedKeyError;
		internal System.Windows.Forms.Label label11;
		/// <summary>
		/// Besides applying resources, this wires up the handlers that drive the logic above: the
		/// page switch events, the command link clicks, TextChanged on the owner, email and key
		/// path boxes, and the list selection.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmActivationWizard));
			this.wizActivation = new Wizard();
			this.PageActivationInfo = new WizardPage();
			this.label11 = new System.Windows.Forms.Label();
			this.PageFinish = new WizardPage();
			this.lblFinishText = new System.Windows.Forms.LinkLabel();
			this.PageActivation = new WizardPage();
			this.btnChooseFile = new System.Windows.Forms.Button();
			this.txtActivationKeyPath = new System.Windows.Forms.TextBox();
			this.Label12 = new System.Windows.Forms.Label();
			this.PageChooseAction = new WizardPage();
			this.cmdLinkActiveKey = new CommandLink();
			this.cmdActivate = new CommandLink();
			this.cmdRegister = new CommandLink();
			this.PageCurrentKey = new WizardPage();
			this.lblSelectedKeyError = new System.Windows.Forms.Label();
			this.lstActiveKeys = new System.Windows.Forms.ListBox();
			this.tblKeyInfo = new System.Windows.Forms.TableLayoutPanel();
			this.Label4 = new System.Windows.Forms.Label();
			this.txtKeyDescription = new System.Windows.Forms.TextBox();
			this.txtKeySerial = new System.Windows.Forms.TextBox();
			this.Label5 = new System.Windows.Forms.Label();
			this.txtKeyOwner = new System.Windows.Forms.TextBox();
			this.Label6 = new System.Windows.Forms.Label();
			this.txtKeyValidTo = new System.Windows.Forms.TextBox();
			this.lblKeyDetails = new System.Windows.Forms.LinkLabel();
			this.lblKeyValid = new System.Windows.Forms.Label();
			this.Label7 = new System.Windows.Forms.Label();
			this.lstKeys = new System.Windows.Forms.Label();
			this.PageRegistration = new WizardPage();
			this.picRegDescription = new System.Windows.Forms.PictureBox();
			this.lblHWIDDescription = new System.Windows.Forms.Label();
			this.ltblRegistationForm = new System.Windows.Forms.TableLayoutPanel();
			this.lblEmail = new System.Windows.Forms.Label();
			this.txtEmail = new System.Windows.Forms.TextBox();
			this.lblAddress = new System.Windows.Forms.Label();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.txtSerial = new System.Windows.Forms.TextBox();
			this.lblOwner = new System.Windows.Forms.Label();
			this.txtOwner = new System.Windows.Forms.TextBox();
			this.lblSerial = new System.Windows.Forms.Label();
			this.lblContact = new System.Windows.Forms.Label();
			this.txtContact = new System.Windows.Forms.TextBox();
			this.Label1 = new System.Windows.Forms.Label();
			this.wizActivation.SuspendLayout();
			this.PageActivationInfo.SuspendLayout();
			this.PageFinish.SuspendLayout();
			this.PageActivation.SuspendLayout();
			this.PageChooseAction.SuspendLayout();
			this.PageCurrentKey.SuspendLayout();
			this.tblKeyInfo.SuspendLayout();
			this.PageRegistration.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picRegDescription)).BeginInit();
			this.ltblRegistationForm.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizActivation
			// 
			resources.ApplyResources(this.wizActivation, "wizActivation");
			this.wizActivation.Controls.Add(this.PageActivation);
			this.wizActivation.Controls.Add(this.PageActivationInfo);
			this.wizActivation.Controls.Add(this.PageCurrentKey);
			this.wizActivation.Controls.Add(this.PageRegistration);
			this.wizActivation.Controls.Add(this.PageChooseAction);
			this.wizActivation.Controls.Add(this.PageFinish);
			this.wizActivation.HeaderImage = global::fSonarConfig.Licensing.LicenseResources.login;
			this.wizActivation.Name = "wizActivation";
			this.wizActivation.Pages.AddRange(new WizardPage[] {
            this.PageChooseAction,
            this.PageRegistration,
            this.PageCurrentKey,
            this.PageActivation,
            this.PageActivationInfo,
            this.PageFinish});
			this.wizActivation.WelcomeImage = global::fSonarConfig.Licensing.LicenseResources.wizard_lic;
			this.wizActivation.BeforeSwitchPages += new Wizard.BeforeSwitchPagesEventHandler(this.wizActivation_BeforeSwitchPages);
			this.wizActivation.AfterSwitchPages += new Wizard.AfterSwitchPagesEventHandler(this.wizActivation_AfterSwitchPages);
			// 
			// PageActivationInfo
			// 
			resources.ApplyResources(this.PageActivationInfo, "PageActivationInfo");
			this.PageActivationInfo.BackVisible = enumOverrideBoolean.TrueOverrideVisible;
			this.PageActivationInfo.CancelVisible = enumOverrideBoolean.FalseOverrideVisible;
			this.PageActivationInfo.Controls.Add(this.label11);
			this.PageActivationInfo.Name = "PageActivationInfo";
			this.PageActivationInfo.NextPage = null;
			this.PageActivationInfo.NextVisible = enumOverrideBoolean.FalseOverrideVisible;
			this.PageActivationInfo.PreviousPage = null;
			this.PageActivationInfo.Style = WizardPageStyle.InteriorOrLast;
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.ForeColor = System.Drawing.Color.DarkBlue;
			this.label11.Name = "label11";
			// 
			// PageFinish
			// 
			resources.ApplyResources(this.PageFinish, "PageFinish");
			this.PageFinish.BackVisible = enumOverrideBoolean.SkipOverrideVisible;
			this.PageFinish.CancelVisible = enumOverrideBoolean.TrueOverrideVisible;
			this.PageFinish.Controls.Add(this.lblFinishText);
			this.PageFinish.Name = "PageFinish";
			this.PageFinish.NextPage = null;
			this.PageFinish.NextVisible = enumOverrideBoolean.SkipOverrideVisible;
			this.PageFinish.PreviousPage = null;
			this.PageFinish.Style = WizardPageStyle.Finish;
			// 
			// lblFinishText
			// 
			resources.ApplyResources(this.lblFinishText, "lblFinishText");
			this.lblFinishText.BackColor = System.Drawing.Color.Transparent;
			this.lblFinishText.Name = "lblFinishText";
			// 
			// PageActivation
			// 
			resources.ApplyResources(this.PageActivation, "PageActivation");
			this.PageActivation.BackVisible = enumOverrideBoolean.TrueOverrideVisible;
			this.PageActivation.CancelVisible = enumOverrideBoolean.FalseOverrideVisible;
			this.PageActivation.Controls.Add(this.btnChooseFile);
			this.PageActivation.Controls.Add(this.txtActivationKeyPath);
			this.PageActivation.Controls.Add(this.Label12);
			this.PageActivation.Name = "PageActivation";
			this.PageActivation.NextPage = null;
			this.PageActivation.NextVisible = enumOverrideBoolean.TrueOverrideVisible;
			this.PageActivation.PreviousPage = this.PageChooseAction;
			this.PageActivation.Style = WizardPageStyle.InteriorOrLast;
			// 
			// btnChooseFile
			// 
			resources.ApplyResources(this.btnChooseFile, "btnChooseFile");
			this.btnChooseFile.Name = "btnChooseFile";
			this.btnChooseFile.UseVisualStyleBackColor = true;
			this.btnChooseFile.Click += new System.EventHandler(this.btnChooseFile_Click);
			// 
			// txtActivationKeyPath
			// 
			resources.ApplyResources(this.txtActivationKeyPath, "txtActivationKeyPath");
			this.txtActivationKeyPath.Name = "txtActivationKeyPath";
			this.txtActivationKeyPath.TextChanged += new System.EventHandler(this.ValidateKeyExist);
			// 
			// Label12
			// 
			resources.ApplyResources(this.Label12, "Label12");
			this.Label12.ForeColor = System.Drawing.Color.DarkBlue;
			this.Label12.Name = "Label12";
			// 
			// PageChooseAction
			// 
			resources.ApplyResources(this.PageChooseAction, "PageChooseAction");
			this.PageChooseAction.BackVisible = enumOverrideBoolean.SkipOverrideVisible;
			this.PageChooseAction.CancelVisible = enumOverrideBoolean.FalseOverrideVisible;
			this.PageChooseAction.Controls.Add(this.cmdLinkActiveKey);
			this.PageChooseAction.Controls.Add(this.cmdActivate);
			this.PageChooseAction.Controls.Add(this.cmdRegister);
			this.PageChooseAction.Name = "PageChooseAction";
			this.PageChooseAction.NextPage = null;
			this.PageChooseAction.NextVisible = enumOverrideBoolean.SkipOverrideVisible;
			this.PageChooseAction.PreviousPage = null;
			this.PageChooseAction.Style = WizardPageStyle.InteriorOrLast;
			// 
			// cmdLinkActiveKey
			// 
			resources.ApplyResources(this.cmdLinkActiveKey, "cmdLinkActiveKey");
			this.cmdLinkActiveKey.Image = null;
			this.cmdLinkActiveKey.ImageVerticalAlign = CommandLink.VerticalAlign.Middle;
			this.cmdLinkActiveKey.Name = "cmdLinkActiveKey";
			this.cmdLinkActiveKey.TextVerticalAlign = CommandLink.VerticalAlign.Middle;
			this.cmdLinkActiveKey.UseVisualStyleBackColor = true;
			this.cmdLinkActiveKey.Click += new System.EventHandler(this.cmdLinkActiveKey_Click);
			// 
			// cmdActivate
			// 
			resources.ApplyResources(this.cmdActivate, "cmdActivate");
			this.cmdActivate.Image = null;
			this.cmdActivate.ImageVerticalAlign = CommandLink.VerticalAlign.Middle;
			this.cmdActivate.Name = "cmdActivate";
			this.cmdActivate.TextVerticalAlign = CommandLink.VerticalAlign.Middle;
			this.cmdActivate.UseVisualStyleBackColor = true;
			this.cmdActivate.Click += new System.EventHandler(this.cmdActivate_Click);
			// 
			// cmdRegister
			// 
			resources.ApplyResources(this.cmdRegister, "cmdRegister");
			this.cmdRegister.Image = null;
			this.cmdRegister.ImageVerticalAlign = CommandLink.VerticalAlign.Middle;
			this.cmdRegister.Name = "cmdRegister";
			this.cmdRegister.TextVerticalAlign = CommandLink.VerticalAlign.Middle;
			this.cmdRegister.UseVisualStyleBackColor = true;
			this.cmdRegister.Click += new System.EventHandler(this.cmdRegister_Click);
			// 
			// PageCurrentKey
			// 
			resources.ApplyResources(this.PageCurrentKey, "PageCurrentKey");
			this.PageCurrentKey.BackVisible = enumOverrideBoolean.TrueOverrideVisible;
			this.PageCurrentKey.CancelVisible = enumOverrideBoolean.FalseOverrideVisible;
			this.PageCurrentKey.Controls.Add(this.lblSelectedKeyError);
			this.PageCurrentKey.Controls.Add(this.lstActiveKeys);
			this.PageCurrentKey.Controls.Add(this.tblKeyInfo);
			this.PageCurrentKey.Controls.Add(this.lstKeys);
			this.PageCurrentKey.Name = "PageCurrentKey";
			this.PageCurrentKey.NextPage = null;
			this.PageCurrentKey.NextVisible = enumOverrideBoolean.SkipOverrideVisible;
			this.PageCurrentKey.PreviousPage = this.PageChooseAction;
			this.PageCurrentKey.Style = WizardPageStyle.InteriorOrLast;
			// 
			// lblSelectedKeyError
			// 
			resources.ApplyResources(this.lblSelectedKeyError, "lblSelectedKeyError");
			this.lblSelectedKeyError.ForeColor = System.Drawing.Color.DarkRed;
			this.lblSelectedKeyError.Name = "lblSelectedKeyError";
			// 
			// lstActiveKeys
			// 
			resources.ApplyResources(this.lstActiveKeys, "lstActiveKeys");
			this.lstActiveKeys.FormattingEnabled = true;
			this.lstActiveKeys.Name = "lstActiveKeys";
			this.lstActiveKeys.SelectedIndexChanged += new System.EventHandler(this.lstActiveKeys_SelectedIndexChanged);
			// 
			// tblKeyInfo
			// 
			resources.ApplyResources(this.tblKeyInfo, "tblKeyInfo");
			this.tblKeyInfo.Controls.Add(this.Label4, 0, 3);
			this.tblKeyInfo.Controls.Add(this.txtKeyDescription, 1, 3);
			this.tblKeyInfo.Controls.Add(this.txtKeySerial, 1, 1);
			this.tblKeyInfo.Controls.Add(this.Label5, 0, 0);
			this.tblKeyInfo.Controls.Add(this.txtKeyOwner, 1, 0);
			this.tblKeyInfo.Controls.Add(this.Label6, 0, 1);
			this.tblKeyInfo.Controls.Add(this.txtKeyValidTo, 1, 2);
			this.tblKeyInfo.Controls.Add(this.lblKeyDetails, 1, 5);
			this.tblKeyInfo.Controls.Add(this.lblKeyValid, 1, 4);
			this.tblKeyInfo.Controls.Add(this.Label7, 0, 2);
			this.tblKeyInfo.Name = "tblKeyInfo";
			// 
			// Label4
			// 
			resources.ApplyResources(this.Label4, "Label4");
			this.Label4.Name = "Label4";
			// 
			// txtKeyDescription
			// 
			resources.ApplyResources(this.txtKeyDescription, "txtKeyDescription");
			this.txtKeyDescription.BackColor = System.Drawing.SystemColors.Window;
			this.txtKeyDescription.Name = "txtKeyDescription";
			this.txtKeyDescription.ReadOnly = true;
			// 
			// txtKeySerial
			// 
			resources.ApplyResources(this.txtKeySerial, "txtKeySerial");
			this.txtKeySerial.BackColor = System.Drawing.SystemColors.Window;
			this.txtKeySerial.Name = "txtKeySerial";
			this.txtKeySerial.ReadOnly = true;
			// 
			// Label5
			// 
			resources.ApplyResources(this.Label5, "Label5");
			this.Label5.Name = "Label5";
			// 
			// txtKeyOwner
			// 
			resources.ApplyResources(this.txtKeyOwner, "txtKeyOwner");
			this.txtKeyOwner.BackColor = System.Drawing.SystemColors.Window;
			this.txtKeyOwner.Name = "txtKeyOwner";
			this.txtKeyOwner.ReadOnly = true;
			// 
			// Label6
			// 
			resources.ApplyResources(this.Label6, "Label6");
			this.Label6.Name = "Label6";
			// 
			// txtKeyValidTo
			// 
			resources.ApplyResources(this.txtKeyValidTo, "txtKeyValidTo");
			this.txtKeyValidTo.BackColor = System.Drawing.SystemColors.Window;
			this.txtKeyValidTo.Name = "txtKeyValidTo";
			this.txtKeyValidTo.ReadOnly = true;
			// 
			// lblKeyDetails
			// 
			resources.ApplyResources(this.lblKeyDetails, "lblKeyDetails");
			this.lblKeyDetails.Name = "lblKeyDetails";
			this.lblKeyDetails.TabStop = true;
			// 
			// lblKeyValid
			// 
			resources.ApplyResources(this.lblKeyValid, "lblKeyValid");
			this.lblKeyValid.ForeColor = System.Drawing.Color.DarkRed;
			this.lblKeyValid.Name = "lblKeyValid";
			// 
			// Label7
			// 
			resources.ApplyResources(this.Label7, "Label7");
			this.Label7.Name = "Label7";
			// 
			// lstKeys
			// 
			resources.ApplyResources(this.lstKeys, "lstKeys");
			this.lstKeys.ForeColor = System.Drawing.Color.DarkBlue;
			this.lstKeys.Name = "lstKeys";
			// 
			// PageRegistration
			// 
			resources.ApplyResources(this.PageRegistration, "PageRegistration");
			this.PageRegistration.BackVisible = enumOverrideBoolean.TrueOverrideVisible;
			this.PageRegistration.CancelVisible = enumOverrideBoolean.FalseOverrideVisible;
			this.PageRegistration.Controls.Add(this.picRegDescription);
			this.PageRegistration.Controls.Add(this.lblHWIDDescription);
			this.PageRegistration.Controls.Add(this.ltblRegistationForm);
			this.PageRegistration.Controls.Add(this.Label1);
			this.PageRegistration.Name = "PageRegistration";
			this.PageRegistration.NextPage = null;
			this.PageRegistration.NextVisible = enumOverrideBoolean.TrueOverrideVisible;
			this.PageRegistration.PreviousPage = this.PageChooseAction;
			this.PageRegistration.Style = WizardPageStyle.InteriorOrLast;
			// 
			// picRegDescription
			// 
			resources.ApplyResources(this.picRegDescription, "picRegDescription");
			this.picRegDescription.Name = "picRegDescription";
			this.picRegDescription.TabStop = false;
			// 
			// lblHWIDDescription
			// 
			resources.ApplyResources(this.lblHWIDDescription, "lblHWIDDescription");
			this.lblHWIDDescription.Name = "lblHWIDDescription";
			// 
			// ltblRegistationForm
			// 
			resources.ApplyResources(this.ltblRegistationForm, "ltblRegistationForm");
			this.ltblRegistationForm.Controls.Add(this.lblEmail, 0, 4);
			this.ltblRegistationForm.Controls.Add(this.txtEmail, 1, 4);
			this.ltblRegistationForm.Controls.Add(this.lblAddress, 0, 3);
			this.ltblRegistationForm.Controls.Add(this.txtAddress, 1, 3);
			this.ltblRegistationForm.Controls.Add(this.txtSerial, 1, 1);
			this.ltblRegistationForm.Controls.Add(this.lblOwner, 0, 0);
			this.ltblRegistationForm.Controls.Add(this.txtOwner, 1, 0);
			this.ltblRegistationForm.Controls.Add(this.lblSerial, 0, 1);
			this.ltblRegistationForm.Controls.Add(this.lblContact, 0, 2);
			this.ltblRegistationForm.Controls.Add(this.txtContact, 1, 2);
			this.ltblRegistationForm.Name = "ltblRegistationForm";
			// 
			// lblEmail
			// 
			resources.ApplyResources(this.lblEmail, "lblEmail");
			this.lblEmail.Name = "lblEmail";
			// 
			// txtEmail
			// 
			resources.ApplyResources(this.txtEmail, "txtEmail");
			this.txtEmail.Name = "txtEmail";
			this.txtEmail.TextChanged += new System.EventHandler(this.ValidateActivationRequestForm);
			// 
			// lblAddress
			// 
			resources.ApplyResources(this.lblAddress, "lblAddress");
			this.lblAddress.Name = "lblAddress";
			// 
			// txtAddress
			// 
			resources.ApplyResources(this.txtAddress, "txtAddress");
			this.txtAddress.Name = "txtAddress";
			// 
			// txtSerial
			// 
			resources.ApplyResources(this.txtSerial, "txtSerial");
			this.txtSerial.Name = "txtSerial";
			// 
			// lblOwner
			// 
			resources.ApplyResources(this.lblOwner, "lblOwner");
			this.lblOwner.Name = "lblOwner";
			// 
			// txtOwner
			// 
			resources.ApplyResources(this.txtOwner, "txtOwner");
			this.txtOwner.Name = "txtOwner";
			this.txtOwner.TextChanged += new System.EventHandler(this.ValidateActivationRequestForm);
			// 
			// lblSerial
			// 
			resources.ApplyResources(this.lblSerial, "lblSerial");
			this.lblSerial.Name = "lblSerial";
			// 
			// lblContact
			// 
			resources.ApplyResources(this.lblContact, "lblContact");
			this.lblContact.Name = "lblContact";
			// 
			// txtContact
			// 
			resources.ApplyResources(this.txtContact, "txtContact");
			this.txtContact.Name = "txtContact";
			// 
			// Label1
			// 
			resources.ApplyResources(this.Label1, "Label1");
			this.Label1.ForeColor = System.Drawing.Color.DarkBlue;
			this.Label1.Name = "Label1";
			// 
			// frmActivationWizard
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.wizActivation);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmActivationWizard";
			this.wizActivation.ResumeLayout(false);
			this.PageActivationInfo.ResumeLayout(false);
			this.PageFinish.ResumeLayout(false);
			this.PageActivation.ResumeLayout(false);
			this.PageActivation.PerformLayout();
			this.PageChooseAction.ResumeLayout(false);
			this.PageCurrentKey.ResumeLayout(false);
			this.PageCurrentKey.PerformLayout();
			this.tblKeyInfo.ResumeLayout(false);
			this.tblKeyInfo.PerformLayout();
			this.PageRegistration.ResumeLayout(false);
			this.PageRegistration.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picRegDescription)).EndInit();
			this.ltblRegistationForm.ResumeLayout(false);
			this.ltblRegistationForm.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

	}

}
