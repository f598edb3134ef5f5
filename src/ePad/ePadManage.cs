/*
 * Watches WMI for USB controller-device links being created or deleted. When the two-step match in
 * ProcessEvent finds the pad's VID/PID string, it flips the static Stopflag and sends a window
 * message to the running copies of this program. monitor starts both watchers and returns at once,
 * and the watchers raise their events on their own threads until RequestStop stops and disposes
 * them. Stopflag is static, so every ePadCore in the process reads the same present/removed state
 * through it.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Management;

using System.Resources;

namespace Garvoria.ePad
{
    [ClassInterface(ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(false)]

    internal class ePadManage
    {
        /// <summary>
        /// Message ids sent to peer windows; receivers must handle these same values.
        /// </summary>
        private const int WM_EPAD_ADDED = 0x0490;
        private const int WM_EPAD_REMOVED = 0x04a0;

        private ManagementEventWatcher wAdded;
        private ManagementEventWatcher wRemoved;


        private int m_pid;
        private int m_vid;

        /// <summary>
        /// Static and set by the constructor, so the last ePadManage created decides the string
        /// that every instance matches against.
        /// </summary>
        private static string targetStr;

        #region USB_Capture
        static public bool stopflag;

        /// <summary>
        /// Carries state from one event to the next: set when an event path mentions HID, and
        /// cleared once a later USB event matches targetStr.
        /// </summary>
        bool hid;
        volatile bool _shouldStop;

        public void RequestStop()
        {
            // Watchers are nulled after disposal, so a second call skips them.
            _shouldStop = true;
            if (wAdded != null)
            {
                wAdded.Stop();
                wAdded.Dispose();
                wAdded = null;
            }

            if (wRemoved != null)
            {
                wRemoved.Stop();
                wRemoved.Dispose();
                wRemoved = null;
            }
            return;
        }


        #endregion

        public ePadManage(int pid, int vid)
        {
            m_pid = pid;
            m_vid = vid;
            _shouldStop = false;

            // Both IDs are padded to four hex digits as in device paths: vid 0xABC and pid 0x5A
            // give "VID_0ABC&PID_005A", and pid 0x1234 gives "PID_1234".
            targetStr = "VID_" + m_vid.ToString("X4") + "&" +
                "PID_" + m_pid.ToString("X4");

        }

        public void monitor()
        {


            AddInsertUSBHandler();
            AddRemoveUSBHandler();

        }

        private void AddRemoveUSBHandler()
        {
            WqlEventQuery q;
            ManagementScope scope = new ManagementScope("root\\CIMV2");
            scope.Options.EnablePrivileges = true;

            try
            {
                q = new WqlEventQuery();
            
                q.EventClassName = "__InstanceDeletionEvent";
                // WMI polls every three seconds, so an arrival or removal may be reported up to
                // that late.
                q.WithinInterval = new TimeSpan(0, 0, 3);
                // Each Win32_USBControllerDevice instance links a controller to a device, and its
                // Dependent property is the device's object path that ProcessEvent searches.
                q.Condition = "TargetInstance ISA 'Win32_USBControllerdevice'";
                wRemoved = new ManagementEventWatcher(scope, q);
                wRemoved.EventArrived += new EventArrivedEventHandler(USBRemoved);
                wRemoved.Start();
            }
            catch (Exception e)
            {
                // On failure the error only goes to the console and no removal events arrive; the
                // arrival watcher is unaffected.
                System.Console.WriteLine(e.Message);
                if (wRemoved != null)
                {
                    wRemoved.Stop();
                    wRemoved.Dispose();
                    wRemoved = null;
                }
            }
        }


        public static bool Stopflag
        {
            get
            {
                return stopflag;
            }
            set
            {
                stopflag = value;
            }
        }

        public void AddInsertUSBHandler()
        {
            WqlEventQuery q;
            ManagementScope scope = new ManagementScope("root\\CIMV2");
            scope.Options.EnablePrivileges = true;

            try
            {
                //for Device relation:

                q = new WqlEventQuery();
                q.EventClassName = "__InstanceCreationEvent";
                q.WithinInterval = new TimeSpan(0, 0, 3);
                q.Condition = "TargetInstance ISA 'Win32_USBControllerdevice'";
                wAdded = new ManagementEventWatcher(scope, q);
                wAdded.EventArrived += new EventArrivedEventHandler(USBAdded);
                wAdded.Start();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                if (wAdded != null)
                {
                    wAdded.Stop();
                    wAdded.Dispose();
                    wAdded = null;
                }
            }
        }

        /// <summary>
        /// Returns 1 only on the second of two events. First, a path holding "HID" arms hid. Then a
        /// path holding "USB" that, after cleanup, contains targetStr returns 1. Every other event,
        /// and any exception, gives 0. The arrival and removal watchers call it on their own
        /// threads, so it runs for one event at a time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public int ProcessEvent(EventArrivedEventArgs e)
        {
            int rtn = 0;
            bool trans = false;

            try
            {
                ManagementBaseObject pd1 = e.NewEvent;
                PropertyData pd = pd1.Properties["TargetInstance"];

                if (pd != null)
                {
                    ManagementBaseObject mbo = pd.Value as ManagementBaseObject;
                    if (mbo != null)
                    {
                        string dependent = mbo.Properties["Dependent"].Value.ToString();

                        int idStart;
                        string subStr = null;

                        // Any HID path arms hid, not only this pad's, and hid stays armed after a
                        // USB event that misses targetStr.
                        if (!hid)
                        {
                            idStart = dependent.IndexOf("HID");
                            // A hit at index 0 counts as not found, because the test is idStart >
                            // 0.
                            if (idStart > 0)
                            {
                                subStr = dependent.Substring(idStart);
                                hid = true;
                            }
                        }
                        else
                        {
                            idStart = dependent.IndexOf("USB");
                            if (idStart > 0)
                            {
                                subStr = dependent.Substring(idStart);
                                trans = true;
                            }
                        }

                        if (subStr != null && subStr.Length > 0)
                        {

                            // Two passes shrink a run of four backslashes to one: four become two,
                            // then two become one.
                            subStr = subStr.Replace(@"\\", @"\");
                            subStr = subStr.Replace(@"\\", @"\");
                            subStr = subStr.TrimEnd(new char[] { '\\', '"' });

                            idStart = subStr.IndexOf(targetStr);
                            if (idStart > 0)
                            {
                                if (trans)
                                {
                                    rtn = 1;
                                    // Disarming hid makes the next pad event start the two-step
                                    // match again.
                                    hid = false;
                                    trans = false;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            return rtn;
        }

        public void USBAdded(object sender, EventArrivedEventArgs e)
        {
            int r = ProcessEvent(e);


            if (r == 1)
            {
                // Cleared before any message is sent, so when this copy messages its own window,
                // ePadCore.IsConnected already returns true.
                Stopflag = false;
                System.Diagnostics.Process cur = System.Diagnostics.Process.GetCurrentProcess();

                System.Diagnostics.Process[] pp = System.Diagnostics.Process.GetProcessesByName(cur.ProcessName);

                //found one other process
                if (pp.Length > 1)
                {
                    foreach (Process p in pp)
                    {
                        if (p.Id != cur.Id)
                        {

                            Win32.SendMessage(p.MainWindowHandle, WM_EPAD_ADDED, IntPtr.Zero, IntPtr.Zero);
                        }
                    }

                }
                else
                {  //just one...
                    if (pp.Length == 1)
                    {

                        Win32.SendMessage(cur.MainWindowHandle, WM_EPAD_ADDED, IntPtr.Zero, IntPtr.Zero);
                    }
                }
                // The Process objects hold OS handles, so each is released once messaged.
                cur.Dispose();
                foreach (Process p in pp)
                {
                    p.Dispose();
                }
            }
        }

        public void USBRemoved(object sender, EventArrivedEventArgs e)
        {
            int r = ProcessEvent(e);

            if (r == 1)
            {
                // Set before messaging, so SetFeature and GetFeature in this process throw
                // F_NOTOPEN from now on.
                Stopflag = true;
                System.Diagnostics.Process cur = System.Diagnostics.Process.GetCurrentProcess();

                System.Diagnostics.Process[] pp = System.Diagnostics.Process.GetProcessesByName(cur.ProcessName);

                if (pp.Length > 1)
                {
                    foreach (Process p in pp)
                    {
                        if (p.Id != cur.Id)
                        {

                            Win32.SendMessage(p.MainWindowHandle, WM_EPAD_REMOVED, IntPtr.Zero, IntPtr.Zero);
                        }
                    }

                }
                else
                {  //just one...
                    if (pp.Length == 1)
                    {

                        Win32.SendMessage(cur.MainWindowHandle, WM_EPAD_REMOVED, IntPtr.Zero, IntPtr.Zero);

                    }
                }
                cur.Dispose();
                foreach (Process p in pp)
                {
                    p.Dispose();
                }
            }

        }

    }
}
