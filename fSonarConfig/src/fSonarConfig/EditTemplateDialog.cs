/*
 * Lets the user pick which record elements a template carries and in what order. The right list
 * starts with the template's fields in order, and the left list holds every other element that
 * V9Netflow.Fields knows. The arrow buttons move and reorder entries, and OK builds a new template
 * from the right list.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;

namespace fSonarConfig
{
    /// <summary>
    /// Редактор шаблона: выбор и порядок полей записи из тех, что знает V9Netflow.Fields.
    /// </summary>
    internal class EditTemplateDialog : Form
    {
        readonly ListBox lbAvailable = new ListBox { Location = new Point(12, 28), Size = new Size(220, 290) };
        readonly ListBox lbChosen = new ListBox { Location = new Point(290, 28), Size = new Size(220, 290) };

        /// <summary>
        /// Шаблон с тем же идентификатором и выбранными полями; задаётся по OK.
        /// </summary>
        public V9Template ResultTemplate { get; private set; }

        public EditTemplateDialog(V9Template template, FlowExportFormat format)
        {
            // Only elements not already in the template are offered, so no element can appear in
            // both lists.
            foreach (var field in template.GetFields())
                lbChosen.Items.Add(field.Type);
            foreach (FlowEntryItemType type in V9Netflow.Fields.Keys)
                if (!lbChosen.Items.Contains(type))
                    lbAvailable.Items.Add(type);

            var cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(354, 330), Size = new Size(75, 25) };
            var cmdCancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(435, 330), Size = new Size(75, 25) };
            cmdOK.Click += (s, e) =>
            {
                // ResultTemplate is built only here, so after Cancel it stays null; the new
                // template keeps the old identifier and send frequency.
                ResultTemplate = new V9Template(template.TemplateId) { SendFrequency = template.SendFrequency };
                // The top-to-bottom order of the list becomes the order of the fields in every
                // record.
                ResultTemplate.AddFieldsRange(lbChosen.Items.Cast<FlowEntryItemType>().ToList());
            };
            Controls.AddRange(new Control[] {
                new Label { Text = "Доступные поля:", Location = new Point(12, 9), AutoSize = true },
                new Label { Text = "Поля шаблона (по порядку):", Location = new Point(290, 9), AutoSize = true },
                lbAvailable, lbChosen,
                MakeButton(">", 60, (s, e) => MoveItem(lbAvailable, lbChosen)),
                MakeButton("<", 95, (s, e) => MoveItem(lbChosen, lbAvailable)),
                MakeButton("▲", 150, (s, e) => Shift(-1)),
                MakeButton("▼", 185, (s, e) => Shift(1)),
                cmdOK, cmdCancel });
            // Only the title depends on the format, and the editing works the same for both.
            Text = format == FlowExportFormat.IPFIX ? "Шаблон IPFIX" : "Шаблон NetFlow v9";
            ClientSize = new Size(522, 367);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        static Button MakeButton(string text, int top, EventHandler click)
        {
            var button = new Button { Text = text, Location = new Point(243, top), Size = new Size(36, 28) };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Appends the selected item to the end of the target list and selects it there; with
        /// nothing selected, nothing moves.
        /// </summary>
        static void MoveItem(ListBox from, ListBox to)
        {
            if (from.SelectedItem == null) return;
            to.SelectedIndex = to.Items.Add(from.SelectedItem);
            from.Items.Remove(from.SelectedItem);
        }

        void Shift(int step)
        {
            // For example, with A, B, C and B selected, a step of -1 gives B, A, C and keeps B
            // selected; moving past either end does nothing.
            int i = lbChosen.SelectedIndex, j = i + step;
            if (i < 0 || j < 0 || j >= lbChosen.Items.Count) return;
            object item = lbChosen.Items[i];
            lbChosen.Items.RemoveAt(i);
            lbChosen.Items.Insert(j, item);
            lbChosen.SelectedIndex = j;
        }
    }
}
