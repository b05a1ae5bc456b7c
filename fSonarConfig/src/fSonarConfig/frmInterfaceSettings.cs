/*
 * A fixed dialog holding the capture filter text and the incoming and outgoing capture check boxes
 * for one interface. The controls are internal, so code elsewhere in the assembly fills them
 * before showing the dialog and reads them back after OK. The dialog itself neither checks nor
 * stores the values.
 */
using System.Drawing;
using System.Windows.Forms;

namespace fSonarConfig
{
    /// <summary>
    /// Свойства интерфейса: фильтр захвата и направления захватываемого трафика.
    /// </summary>
    internal class frmInterfaceSettings : Form
    {
        internal TextBox txtFilter = new TextBox { Location = new Point(12, 28), Size = new Size(320, 20) };
        internal CheckBox chkCaptureIncoming = new CheckBox { Text = "Захватывать входящий трафик", Location = new Point(12, 58), AutoSize = true };
        internal CheckBox chkCaptureOutgoing = new CheckBox { Text = "Захватывать исходящий трафик", Location = new Point(12, 82), AutoSize = true };

        public frmInterfaceSettings()
        {
            var cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(176, 114), Size = new Size(75, 25) };
            var cmdCancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(257, 114), Size = new Size(75, 25) };
            Controls.AddRange(new Control[] {
                new Label { Text = "Фильтр захвата (синтаксис pcap):", Location = new Point(12, 9), AutoSize = true },
                txtFilter, chkCaptureIncoming, chkCaptureOutgoing, cmdOK, cmdCancel });
            Text = "Свойства интерфейса";
            ClientSize = new Size(344, 151);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            // Enter triggers OK and Esc triggers Cancel, each closing the dialog with its
            // DialogResult.
            CancelButton = cmdCancel;
        }
    }
}
