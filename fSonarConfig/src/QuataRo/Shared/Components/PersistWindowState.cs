using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace QuataRo.Shared.Components
{
    /// <summary>
    /// Keeps a form's position, size and window state under HKEY_CURRENT_USER\RegistryPath:
    /// restored when the form loads, saved when it closes.
    /// </summary>
    public class PersistWindowState
    {
        private Form parent;

        /// <summary>
        /// The registry path below HKEY_CURRENT_USER that holds the values.
        /// </summary>
        public string RegistryPath { get; set; }

        /// <summary>
        /// The form whose window state is kept.
        /// </summary>
        public Form Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                parent.Load += Parent_Load;
                parent.FormClosing += Parent_FormClosing;
            }
        }

        private void Parent_Load(object sender, EventArgs e)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
            {
                // Nothing saved yet: the form keeps its designed position and size.
                if (key == null || key.GetValue("Width") == null) return;
                parent.StartPosition = FormStartPosition.Manual;
                parent.Bounds = new Rectangle((int)key.GetValue("Left"), (int)key.GetValue("Top"),
                                              (int)key.GetValue("Width"), (int)key.GetValue("Height"));
                parent.WindowState = (FormWindowState)(int)key.GetValue("WindowState");
            }
        }

        private void Parent_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A maximized or minimized form saves its normal bounds; a minimized one comes back normal.
            Rectangle bounds = parent.WindowState == FormWindowState.Normal ? parent.Bounds : parent.RestoreBounds;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                key.SetValue("Left", bounds.Left);
                key.SetValue("Top", bounds.Top);
                key.SetValue("Width", bounds.Width);
                key.SetValue("Height", bounds.Height);
                key.SetValue("WindowState", (int)(parent.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : parent.WindowState));
            }
        }
    }
}
