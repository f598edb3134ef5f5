/*
 * Windows API declarations used by ePadCore (events and waits for the input report reader, the HID
 * class GUID) and by ePadManage (window messages), with the USB device setup class GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvoria.ePad
{
    [ComVisible(false)]
    internal class Win32
    {
        /// <summary>
        /// The USB device setup class, reported as the bus type of the pad.
        /// </summary>
        public static readonly Guid GUID_DEVCLASS_USB = new Guid("36FC9E60-C465-11CF-8056-444553540000");

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetEvent(IntPtr hEvent);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ResetEvent(IntPtr hEvent);

        /// <summary>
        /// Returns the index of the signalled handle, or 258 (WAIT_TIMEOUT) when dwMilliseconds
        /// pass first.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int MsgWaitForMultipleObjects(uint nCount, IntPtr[] pHandles, bool bWaitAll, uint dwMilliseconds, uint dwWakeMask);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("hid.dll")]
        public static extern void HidD_GetHidGuid(ref Guid HidGuid);
    }

    /// <summary>
    /// Indexes of the two events ePadCore waits on.
    /// </summary>
    internal enum DVISION_INDEX : uint
    {
        DVISION_DATAREPORT_INDEX = 0,
        DVISION_EMGTHREAD_INDEX = 1
    }
}
