/*
 * A fixed-size About box that shows the resource title in bold and the version of the running
 * assembly, with one OK button.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace fSonarConfig
{
    /// <summary>
    /// frmAbout - the product title and version
    /// </summary>
    internal class frmAbout : Form
    {
        public frmAbout()
        {
            Text = Properties.Resources.AboutTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 110);
            var btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(233, 75) };
            Controls.Add(new Label { Text = Properties.Resources.AboutTitle, Font = new Font(Font, FontStyle.Bold), Location = new Point(12, 12), AutoSize = true });
            // The number comes from the executing assembly's own version, not from a resource
            // string.
            Controls.Add(new Label { Text = Properties.Resources.AboutVersion + Assembly.GetExecutingAssembly().GetName().Version, Location = new Point(12, 40), AutoSize = true });
            Controls.Add(btnOK);
            // OK serves as both accept and cancel button, so Enter and Esc both close the dialog.
            AcceptButton = CancelButton = btnOK;
        }
    }
}
