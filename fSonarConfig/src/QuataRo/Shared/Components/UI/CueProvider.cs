using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuataRo.Shared.Components.UI
{
    /// <summary>
    /// Показывает подсказку серым текстом в пустом поле ввода, не меняя его Text.
    /// </summary>
    public class CueProvider : Component, ISupportInitialize
    {
        public void SetCueText(Control control, string text)
        {
            // Подсказка - серая надпись внутри поля, видимая, пока поле пустое.
            var cue = new Label { Text = text, ForeColor = SystemColors.GrayText, BackColor = control.BackColor,
                                  AutoSize = true, Location = new Point(1, 1), Cursor = Cursors.IBeam,
                                  Visible = control.Text.Length == 0 };
            cue.Click += (s, e) => control.Focus();
            control.TextChanged += (s, e) => cue.Visible = control.Text.Length == 0;
            control.Controls.Add(cue);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
