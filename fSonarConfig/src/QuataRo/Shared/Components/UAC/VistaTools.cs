using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;

namespace QuataRo.Shared.Components.UAC
{
    /// <summary>
    /// User Account Control helpers: elevation test, restart with elevation, shield on buttons.
    /// </summary>
    public static class VistaTools
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private const uint BCM_SETSHIELD = 0x160C;

        /// <summary>
        /// True when the process runs with administrative rights.
        /// </summary>
        public static bool IsElevated()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Starts this program again with elevation ("runas") and exits this instance. When the
        /// start is refused, this instance goes on.
        /// </summary>
        public static void RestartElevated()
        {
            var info = new ProcessStartInfo(Application.ExecutablePath) { Verb = "runas", UseShellExecute = true };
            try
            {
                Process.Start(info);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return;
            }
            Application.Exit();
        }

        /// <summary>
        /// Marks the button with the shield icon, which tells that its action needs elevation.
        /// </summary>
        public static void AddShieldToButton(Button b)
        {
            b.FlatStyle = FlatStyle.System;
            SendMessage(b.Handle, BCM_SETSHIELD, IntPtr.Zero, new IntPtr(1));
        }
    }
}
