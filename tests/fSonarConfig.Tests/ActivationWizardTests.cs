/*
 * Drives the licence activation wizard through its buttons and text boxes, found by control name,
 * and answers the modal dialogs it opens with Answer's timer. The registration test points the
 * upload at a closed loopback port, so the wizard saves the request to a file, which is then read
 * back as XML. The activation test gives the wizard a key file of random bytes and checks that it
 * is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using QuataRo.Activation.Common;
using QuataRo.Licensing;
using QuataRo.Shared.Components.WizardBuilder;
using Xunit;

// The activation wizard driven through its own buttons. The upload address is a loopback port where
// nothing listens; the modal dialogs the wizard opens (message boxes, the save dialog) are answered
// by a timer that runs inside their modal loops. The wizard checks keys against a fresh RSA key
// whose private half is never kept, so no key file can verify.
// Windows Forms tests of this assembly run one at a time (modal loops and forms on parallel threads
// do not mix under Mono).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ActivationWizardTests
{
    /// <summary>
    /// A unique application name keeps this test's request and registry keys apart from other runs.
    /// </summary>
    readonly string app = "fSonarTest" + Guid.NewGuid().ToString("N");

    /// <summary>
    /// Searches the whole control tree; Single throws when the name matches no control or several.
    /// </summary>
    static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

    static frmActivationWizard NewWizard(string app)
    {
        var wizard = new frmActivationWizard(app, ApplicationLicense.EncodeString(new RSACryptoServiceProvider(1024).ToXmlString(false)));
        // Show followed by DoEvents creates the form's handles and processes pending messages
        // before any button is clicked.
        wizard.Show();
        Application.DoEvents();
        return wizard;
    }

    // Answers every form other than the wizard that opens while the timer runs.
    static Timer Answer(Action<Form> answer)
    {
        // A Windows Forms timer ticks on the UI thread's message loop, which a modal dialog keeps
        // pumping, so the handler runs while the dialog blocks the click that opened it.
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            // The list is copied first because answering a form closes it and changes OpenForms.
            foreach (var f in Application.OpenForms.Cast<Form>().Where(f => !(f is frmActivationWizard)).ToList())
            {
                answer(f);
            }
        };
        timer.Start();
        return timer;
    }

    [Fact]
    public void RegistrationWithTheServerOutOfReachSavesTheRequestFile()
    {
        // Opening a listener on port 0 and then stopping it yields a loopback port where nothing
        // accepts connections.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        WellKnownAttributes.UploadAddress = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/activation/ar.php";
        port.Stop();
        // Without a default proxy the request goes straight to that port and fails.
        WebRequest.DefaultWebProxy = null;
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string target = Path.Combine(dir, "register.rk");
        var messages = new List<string>();

        using (var wizard = NewWizard(app))
        {
            var wiz = Find<Wizard>(wizard, "wizActivation");
            Find<CommandLink>(wizard, "cmdRegister").PerformClick();
            Assert.True(Find<WizardPage>(wizard, "PageRegistration").Visible);
            Find<TextBox>(wizard, "txtOwner").Text = "Ivan Petrov";
            // An email address with no dot after the domain part keeps Next disabled; adding a
            // suffix enables it.
            Find<TextBox>(wizard, "txtEmail").Text = "ivan@example";
            Assert.False(wiz.NextEnabled);
            Find<TextBox>(wizard, "txtEmail").Text = "ivan@example.ru";
            Assert.True(wiz.NextEnabled);
            Find<TextBox>(wizard, "txtSerial").Text = "SN-1";
            Find<TextBox>(wizard, "txtContact").Text = "Ivan";
            Find<TextBox>(wizard, "txtAddress").Text = "Moscow";

            using (Answer(f =>
            {
                // The save dialog is recognised by a combo box holding the default file name,
                // which is replaced with the target path before the dialog's accept button is
                // pressed. Message boxes are recorded by caption and closed with OK.
                var box = AllControls(f).OfType<ComboBox>().FirstOrDefault(c => c.Text == "register.rk");
                if (box != null)
                {
                    box.Text = target;
                    f.AcceptButton.PerformClick();
                }
                else if (f.GetType().Name == "MessageBoxForm")
                {
                    messages.Add(f.Text);
                    f.DialogResult = DialogResult.OK;
                }
            }))
            {
                wiz.buttonNext.PerformClick();
            }
            // After saving the request, the wizard ends with Cancel.
            Assert.Equal(DialogResult.Cancel, wizard.DialogResult);
        }

        Assert.Single(messages);
        var x = new XmlDocument();
        x.Load(target);
        var r = x.DocumentElement;
        Assert.Equal(app, r["ApplicationName"].InnerText);
        Assert.Equal("Ivan Petrov", r["owner"].InnerText);
        Assert.Equal("SN-1", r["serial"].InnerText);
        Assert.Equal("Ivan", r["Contact"].InnerText);
        Assert.Equal("Moscow", r["Address"].InnerText);
        Assert.Equal("ivan@example.ru", r["Email"].InnerText);
        // The expected computer id comes from HardwareInfo.GetComputerID in the licensing
        // assembly, called by reflection.
        string id = (string)typeof(WellKnownAttributes).Assembly.GetType("QuataRo.Licensing.HardwareInfo").GetMethod("GetComputerID").Invoke(null, null);
        Assert.Equal(id, r["ComputerID"].InnerText);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void AKeyFileThatIsNotAValidLicenceIsRefusedAndNothingIsInstalled()
    {
        string key = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".key");
        // A fixed seed gives the same 512 random bytes on every run.
        var bytes = new byte[512];
        new Random(7).NextBytes(bytes);
        File.WriteAllBytes(key, bytes);
        var captions = new List<string>();

        using (var wizard = NewWizard(app))
        {
            var wiz = Find<Wizard>(wizard, "wizActivation");
            Find<CommandLink>(wizard, "cmdActivate").PerformClick();
            Find<TextBox>(wizard, "txtActivationKeyPath").Text = key;
            Assert.True(wiz.NextEnabled);

            using (Answer(f =>
            {
                captions.Add(f.Text);
                f.DialogResult = DialogResult.OK;
            }))
            {
                wiz.buttonNext.PerformClick();
            }

            // Exactly one dialog opened, captioned with the application name, and the wizard
            // stayed on the key-path page.
            Assert.Equal(new[] { app }, captions);
            Assert.True(Find<WizardPage>(wizard, "PageActivation").Visible);
            Assert.False(Find<WizardPage>(wizard, "PageActivationInfo").Visible);
            Assert.False(wizard.ShowKeyInfo(key));
        }
        File.Delete(key);
        // No licence key was written under the application's key in the local machine registry.
        Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\QuataRo\" + app + @"\LicenseKey"));
    }

    /// <summary>
    /// Depth first: each control, then all of its descendants.
    /// </summary>
    static IEnumerable<Control> AllControls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(AllControls(x)));
}
