using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FenmeBex.DesktopConsole
{
    /// <summary>
    /// Windows calls of the console. Where uxtheme or user32 is missing (Mono), they do nothing.
    /// </summary>
    public static class ConsoleInterop
    {
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        private static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Gives a tree or list view the look of Explorer.
        /// </summary>
        public static void SetExplorerTheme(Control control)
        {
            try
            {
                SetWindowTheme(control.Handle, "explorer", null);
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        /// <summary>
        /// Brings the top-level window of that class and title to the front. Returns false when
        /// there is no such window.
        /// </summary>
        public static bool ActivateWindow(string windowClass, string windowTitle)
        {
            try
            {
                var hWnd = FindWindow(windowClass, windowTitle);
                return hWnd != IntPtr.Zero && SetForegroundWindow(hWnd);
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }
    }
}
