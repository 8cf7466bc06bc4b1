using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Taskbar flashing through user32. Where user32 is missing (Mono on Linux) both calls do
    /// nothing.
    /// </summary>
    internal static class Interop
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        private const uint FLASHW_STOP = 0;
        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        /// <summary>
        /// Flashes the caption and taskbar button until the window comes to the foreground.
        /// </summary>
        public static bool FlashWindowEx(Form form)
        {
            return Flash(form, FLASHW_ALL | FLASHW_TIMERNOFG);
        }

        public static bool FlashWindowsExStop(Form form)
        {
            return Flash(form, FLASHW_STOP);
        }

        private static bool Flash(Form form, uint flags)
        {
            FLASHWINFO fi = new FLASHWINFO();
            fi.cbSize = (uint)Marshal.SizeOf(fi);
            fi.hwnd = form.Handle;
            fi.dwFlags = flags;
            fi.uCount = uint.MaxValue;
            try
            {
                return FlashWindowEx(ref fi);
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
