/*
 * Drives one HID pad through an IOHelper plug-in instance. The internal constructor creates two
 * auto-reset events, starts ePadManage on its own thread to track plugging and removal, and loads
 * the plug-in. Open opens the device and starts two asynchronous delegates: DeviceDataRetrieve
 * reads input reports with overlapped I/O into dataQueue, and DataSending takes them off the queue
 * and raises USBInDataReportEvent. Close signals the second event to stop the reader and closes
 * the handle, and feature reports pass only while a handle is open and ePadManage.Stopflag is
 * false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Collections;
using System.Diagnostics;


namespace Garvoria.ePad.ePadCore
{
    [
        ComSourceInterfaces(typeof(IUSBInDataReportEvent)),
        ClassInterface(ClassInterfaceType.None),
        Guid("1C337710-B168-4af7-90A9-82F581D16250")
    ]
    public class ePadCore : IePadCore, IDisposable
    {
        /// <summary>
        /// Passed to OpenDevice to ask for exclusive access; DeviceCount counts with 0 instead.
        /// </summary>
        private const int m_fExclusive = 0x00000001;
        private Boolean disposed = false;

        #region USERLAND CONTROL
        private DeviceGeneralInfo devInfo;

        /// <summary>
        /// uint.MaxValue means no device is open, and OpenedDeviceIndex reports it as -1.
        /// </summary>
        private uint nDevIndex;
        private IntPtr hFile;
        private Guid hidGuid;
        private delegate void DeviceDataRetrieveDelegate();
        private delegate void DataSendingDelegate();

        /// <summary>
        /// Open sets this to wake DataSending from its one-second waits while no device is open.
        /// </summary>
        private AutoResetEvent connectedEvent;
        /// <summary>
        /// Volatile because the worker loops read it while Open writes it on the caller's thread.
        /// </summary>
        private volatile Boolean bClosed;
        private Queue<byte[]> dataQueue;

        /// <summary>
        /// 0. Input report event
        /// 1. Emergency exit event
        /// </summary>
        private IntPtr[] objArray;

        ePadManage emg;
        Thread emgThrd;

        /// <summary>
        /// Non-null while a reader started by Open may be running; Close waits on it and then
        /// clears it.
        /// </summary>
        private IAsyncResult iAR;
        /// <summary>
        /// Set by the first successful Open and never cleared, so only one DataSending loop runs
        /// per object.
        /// </summary>
        private IAsyncResult iARDataSending;

        /// <summary>
        /// Backing delegate for USBInDataReportEvent; the synchronized accessors lock this instance
        /// while handlers are added or removed.
        /// </summary>
        private USBInReportDelegate usbInReportHandler;

        private IntPtr m_IOInstance;

        public event USBInReportDelegate USBInDataReportEvent
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this.usbInReportHandler += value;
            }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this.usbInReportHandler -= value;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread started by Open. Each pass issues one overlapped read of
        /// InRptLength bytes, then waits on both events until a report arrives, a stop is signalled
        /// or the wait times out.
        /// </summary>
        private void DeviceDataRetrieve()
        {
            byte[] bufRead;
            Boolean fReadStatus;
            int nErr = 0;
            uint dwTimeout = IOHelper.GetTimeoutValue(this.m_IOInstance, this.hFile);

            // uint.MaxValue is the Win32 INFINITE wait and is kept as is; any other timeout gets
            // 500 ms more, so 1000 becomes 1500.
            if (dwTimeout != uint.MaxValue)
            {
                dwTimeout += 500;
            }

            uint nBytesRead = 0;
            short nIOMode = IOHelper.GetIoMode(this.m_IOInstance, this.hFile);
            Boolean quit = false;
            NativeOverlapped olReaderR1;


            olReaderR1 = new NativeOverlapped();
            // The read completes by signalling objArray[0], which is also index 0 of the wait
            // below.
            olReaderR1.EventHandle = objArray[0];

            while (!bClosed && hFile != IntPtr.Zero)
            {
                // A fresh array each pass, because the filled one goes into the queue and
                // DataSending reads it later.
                bufRead = new byte[devInfo.InRptLength];
                IntPtr ptrRead = Marshal.AllocHGlobal((Int32)devInfo.InRptLength);
                quit = true;

                fReadStatus = false;
                try
                {
                    nBytesRead = 0;

                    fReadStatus = IOHelper.ReadFile(this.m_IOInstance, this.hFile, ptrRead, devInfo.InRptLength, out nBytesRead, ref olReaderR1);

                    nErr = Marshal.GetLastWin32Error();
                }
                catch (Exception)
                {
                }

                // quit stays true, meaning wait for the read, unless ReadFile fails while the I/O
                // mode is 2 or 4; in that case the loop sleeps 1 ms and tries again.
                if (!fReadStatus)
                {
                    if (2 == nIOMode || 4 == nIOMode)
                    {
                        quit = false;
                    }
                }

                if (quit)
                {
                    // The result is the index of the signalled handle: 0 when the read completed,
                    // 1 when Close set the stop event, 258 on timeout. Any other result falls
                    // through with fReadStatus as ReadFile left it.
                    int nRes = Win32.MsgWaitForMultipleObjects(2, objArray, false, dwTimeout, 0x4FF);

                    if (1 == nRes)
                    {
                        // As on a timeout, the pending read is cancelled and waited for before
                        // its buffer is freed.
                        IOHelper.CancelIo(this.m_IOInstance, hFile);
                        IOHelper.GetOverlappedResult(this.m_IOInstance, hFile, ref olReaderR1, out nBytesRead, true);
                        Marshal.FreeHGlobal(ptrRead);
                        break; // from while() directly.
                    }
                    else if (258 == nRes) // WAIT_TIMEOUT
                    {
                        // The pending read is cancelled and waited for, so its buffer is freed
                        // below only once the device can no longer write into it; a report that
                        // completed meanwhile is still queued.
                        IOHelper.CancelIo(this.m_IOInstance, hFile);
                        IOHelper.GetOverlappedResult(this.m_IOInstance, hFile, ref olReaderR1, out nBytesRead, true);
                        fReadStatus = (nBytesRead == devInfo.InRptLength);
                        if (fReadStatus)
                        {
                            Marshal.Copy(ptrRead, bufRead, 0, (Int32)devInfo.InRptLength);
                        }
                    }
                    else if (0 == nRes) // WAIT_OBJECT_0
                    {
                        fReadStatus = false;

                        // bWait is false, so an unfinished read reports ERROR_IO_INCOMPLETE; it is
                        // then cancelled and waited for, so its buffer can be freed below.
                        IOHelper.GetOverlappedResult(this.m_IOInstance, hFile, ref olReaderR1, out nBytesRead, false);

                        nErr = Marshal.GetLastWin32Error();
                        if (996 == nErr) // ERROR_IO_INCOMPLETE
                        {
                            IOHelper.CancelIo(this.m_IOInstance, hFile);
                            IOHelper.GetOverlappedResult(this.m_IOInstance, hFile, ref olReaderR1, out nBytesRead, true);
                        }
                        // Only a read of exactly InRptLength bytes is copied and queued; shorter
                        // reads are dropped.
                        if (nBytesRead == devInfo.InRptLength)
                        {
                            Marshal.Copy(ptrRead, bufRead, 0, (Int32)devInfo.InRptLength);
                            fReadStatus = true;
                        }
                    }
                }
                else
                {
                    Marshal.FreeHGlobal(ptrRead);
                    Thread.Sleep(0x01);
                    continue;
                }
                if (fReadStatus)
                {
                    lock (dataQueue)
                    {
                        dataQueue.Enqueue(bufRead);
                    }
                    KeepActive();
                }

                Marshal.FreeHGlobal(ptrRead);
                // objArray[0] is reset before the next read, so its signal belongs to that read
                // alone.
                Win32.ResetEvent(objArray[0]);

                Thread.Sleep(0);
            }

            // Any read still pending is cancelled, and the index is cleared so OpenedDeviceIndex
            // returns -1.
            IOHelper.CancelIo(this.m_IOInstance, hFile);

            nDevIndex = uint.MaxValue;

        }

        /// <summary>
        /// Once Open starts it, this loop runs until bClosed is set. Queued reports go first, then
        /// a short idle while the device is open; otherwise it waits up to one second for Open to
        /// set connectedEvent.
        /// </summary>
        private void DataSending()
        {
            do
            {
                // The queue is shared with the reader and with Close, so it is only touched under
                // its lock; handlers run outside it.
                byte[] rept = null;
                lock (dataQueue)
                {
                    if (dataQueue.Count > 0)
                    {
                        rept = dataQueue.Dequeue();
                    }
                }
                if (rept != null)
                {
                    // Handlers run on this thread, so a slow handler holds up the reports queued
                    // behind it.
                    InformInReport(rept);
                    KeepActive();
                }
                else if (!bClosed && hFile != IntPtr.Zero)
                {
                    this.Idle4DataSending();
                }
                else
                {
                    connectedEvent.WaitOne(1000, false);
                }
            } while (!bClosed);
        }

        internal void ResetDataBuffer()
        {
            lock (dataQueue)
            {
                dataQueue.Clear();
            }
        }
        /// <summary>
        /// some work here for the thread.
        /// </summary>
        internal virtual void Idle4DataSending()
        {
            // Derived classes may override this to do periodic work; the default polls every 5 ms.
            Thread.Sleep(5);
        }

        internal virtual void KeepActive()
        {
        }

        #endregion

        /// <summary>
        /// Leaves devInfo, objArray and emg unset and loads no plug-in, so Open and the other
        /// device calls depend on the internal constructor.
        /// </summary>
        public ePadCore()
        {
            dataQueue = new Queue<byte[]>();
            connectedEvent = new AutoResetEvent(false);
            this.m_IOInstance = IntPtr.Zero;
        }

        internal ePadCore(DeviceGeneralInfo device)
        {
            devInfo = device;

            nDevIndex = uint.MaxValue;
            hFile = System.IntPtr.Zero;
            bClosed = true;
            iAR = null;
            iARDataSending = null;
            hidGuid = new Guid();
            Win32.HidD_GetHidGuid(ref hidGuid);
            dataQueue = new Queue<byte[]>();
            connectedEvent = new AutoResetEvent(false);

            objArray = new IntPtr[2];
            // Both events are unnamed, auto-reset and start unsignalled: index 0 is the
            // read-complete event and index 1 the stop event.
            objArray[0] = Win32.CreateEvent(IntPtr.Zero, false, false, null);
            objArray[1] = Win32.CreateEvent(IntPtr.Zero, false, false, null);

            emg = new ePadManage(devInfo.pID, devInfo.vID);
            // monitor only starts the WMI watchers and returns, so this thread ends soon while the
            // watchers keep running.
            emgThrd = new Thread(new ThreadStart(emg.monitor));

            if (!emgThrd.IsAlive)
            {
                emgThrd.Start();
            }

            //Initializing the IO library instance also
            String pluginImpl = "epadvis";

            m_IOInstance = IOHelper.CreateUSBIODLL(pluginImpl);
        }

        #region Disposable support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            // Once disposed is set, repeated calls do nothing.
            if (disposed) return;
            if (disposing)
            {
                // Close runs before the plug-in is released, because it calls CloseDevice through
                // m_IOInstance. DataSending outlives Close for a later Open, so only disposal
                // ends its loop.
                Close();
                bClosed = true;
            }

            if (this.m_IOInstance != IntPtr.Zero)
            {
                IOHelper.DeleteUSBIODLL(this.m_IOInstance);
                this.m_IOInstance = IntPtr.Zero;
            }
            // perform cleanup
            try
            {
                // Stops the WMI watchers and aborts the monitor thread; any exception here is
                // logged and disposal still completes.
                emg.RequestStop();
                emg = null;
                emgThrd.Abort();
                Thread.Sleep(0);
                emgThrd = null;
            }
            catch (Exception e) 
            {
                Debug.WriteLine("cleanup emg got exception!! " + e.Message.ToString());
            }
            disposed = true;
        }

        ~ePadCore()
        {
            // Finalization skips Close and only releases the plug-in and the monitor.
            Dispose(false);
        }
        #endregion




        public virtual void Open(byte devIndex)
        {
            Boolean result = false;

            if (disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            // An open handle is closed first, also after ePadManage reported the pad removed, so
            // its reader ends with it.
            if (IntPtr.Zero != hFile)
            {
                Close();
            }

            nDevIndex = uint.MaxValue;

            // devIndex picks among matching devices; pid and vid must fit in 16 bits, or
            // Convert.ToUInt16 throws OverflowException.
            hFile = IOHelper.OpenDevice(m_IOInstance, Convert.ToUInt32(devIndex), Convert.ToUInt16(devInfo.pID), Convert.ToUInt16(devInfo.vID), m_fExclusive);
            Debug.WriteLine("OPen: openDevice: hFile=" + hFile);
            if (IntPtr.Zero != hFile)
            {
                // Both events are reset so that a stop signal left over from an earlier Close does
                // not end the new reader at once.
                Win32.ResetEvent(objArray[(uint)DVISION_INDEX.DVISION_DATAREPORT_INDEX]);
                Win32.ResetEvent(objArray[(uint)DVISION_INDEX.DVISION_EMGTHREAD_INDEX]);
           
                bClosed = false;

                ResetDataBuffer();

                DeviceDataRetrieveDelegate ddr = new DeviceDataRetrieveDelegate(DeviceDataRetrieve);
                
                // The reader runs on a thread-pool thread, and iAR lets Close wait for it.
                iAR = ddr.BeginInvoke(null, null);

                if (null == iARDataSending)
                {
  
                    DataSendingDelegate ds = new DataSendingDelegate(DataSending);
                    iARDataSending = ds.BeginInvoke(null, null);

                }

                nDevIndex = devIndex;

                result = true;
                // Wakes DataSending if it is waiting for a connection.
                connectedEvent.Set();
            }
            else
            {
                this.hFile = System.IntPtr.Zero;
            }

            // A failed open leaves hFile zero and throws F_INVALIDVALUE.
            if (!result)
            {
                throw new ePadException(HERROR.F_INVALIDVALUE);

            }
        }

        public virtual void Close()
        {

            if (disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            if (null != iAR)
            {
                // The stop event is index 1, so the reader's wait returns 1 and its loop ends;
                // Close waits at most one second for that.
                Win32.SetEvent(objArray[(uint)DVISION_INDEX.DVISION_EMGTHREAD_INDEX]);
                iAR.AsyncWaitHandle.WaitOne(1000, false);

                iAR = null;
            }

            // The reader may still enqueue after the stop, so the queue is cleared in 10 ms steps
            // until it stays empty.
            while (dataQueue.Count > 0)
            {
                Thread.Sleep(10);
                ResetDataBuffer();
            }

            IOHelper.CloseDevice(this.m_IOInstance, hFile);

            hFile = System.IntPtr.Zero;

            GC.Collect();
        }

        internal Boolean IsOpen()
        {
            return (this.hFile != IntPtr.Zero);
        }

        /// <summary>
        /// Stopflag is static and set by the WMI handlers, so this answers for the pad's VID/PID,
        /// not for this handle.
        /// </summary>
        internal Boolean IsConnected()
        {
           return  !ePadManage.Stopflag;
        }


        /// <summary>
        /// Sending the feature report to the device/endpoint.
        /// </summary>
        /// <param name="lpReport">The report to be delivered.</param>
        [System.Runtime.InteropServices.ComVisible(false)]
        public virtual void SetFeature(byte[] lpReport)
        {
            Boolean result = false;

            if (disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
            // A report goes out only with an open handle while the pad is marked present,
            // otherwise F_NOTOPEN is thrown; a failed HidSetFeature throws F_USBAPI_ERROR.
            if (this.hFile != IntPtr.Zero && ePadManage.Stopflag == false)
            {
                result = IOHelper.HidSetFeature(this.m_IOInstance, this.hFile, lpReport, (uint)lpReport.Length);
                if (!result)
                {
                    throw new ePadException(HERROR.F_USBAPI_ERROR);
                }
            }
            else
            {
                throw new ePadException(HERROR.F_NOTOPEN);
            }

        }

        /// <summary>
        /// Retrieve the feature report from the device/endpoint.
        /// </summary>
        /// <param name="lpReport">The report to be filled.</param>
        [System.Runtime.InteropServices.ComVisible(false)]
        public virtual void GetFeature(byte[] lpReport)
        {
            Boolean result = false;

            if (disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            if (IntPtr.Zero != hFile && ePadManage.Stopflag == false)
            {
                Debug.WriteLine("common: GetFeature calling HidGetFeature...");
                // The device's answer is written into lpReport, and its length sets how many bytes
                // the plug-in fills.
                result = IOHelper.HidGetFeature(this.m_IOInstance, hFile, lpReport, (uint)lpReport.Length);

                Debug.WriteLine("common: GetFeature calling HidGetFeature return=" + result );
            }
            else
            {
                throw new ePadException(HERROR.F_NOTOPEN);
            }

            if (!result)
            {
                throw new ePadException(HERROR.F_USBAPI_ERROR);
            }

        }


        internal virtual void InformInReport(byte[] rept)
        {
            if (this.usbInReportHandler != null)
            {
                this.usbInReportHandler(rept);
            }
            return;
        }

        public virtual int DeviceCount
        {
            get
            {
                return (int)IOHelper.GetNumDevices(this.m_IOInstance, Convert.ToUInt16(devInfo.pID), Convert.ToUInt16(devInfo.vID), 0); // 0 is not exclusive
            }
        }

        public virtual int OpenedDeviceIndex
        {
            get
            {
                // nDevIndex 2 gives 2, and uint.MaxValue gives -1.
                return nDevIndex != uint.MaxValue ? (int)nDevIndex : -1;
            }
        }

        public virtual string ProviderDescription
        {
            get { return "The ePad core feature provider."; }
        }

        public virtual DevicePadInfo PadInfo
        {
            get
            {
                DevicePadInfo di = new DevicePadInfo();
                return di;
            }
        }

        public virtual DeviceFWInfo FWInfo
        {
            get
            {
                DeviceFWInfo fwInfo = new DeviceFWInfo();
                fwInfo.BusType = Win32.GUID_DEVCLASS_USB;

                uint ver;
                // BusType is always set, but Pid, Vid and BcdRevision are filled only if the
                // revision is read. The cast keeps the low 16 bits, so 0x00010203 becomes 0x0203.
                Boolean fRes = IOHelper.GetFWRevision(this.m_IOInstance, this.hFile, out ver);

                if (fRes)
                {
                    fwInfo.Pid = (short)devInfo.pID;
                    fwInfo.Vid = (short)devInfo.vID;
                    fwInfo.BcdRevision = (short)ver;
                }

                return fwInfo;
            }
        }

        public virtual string SerialNumber
        {
            get { return ""; }
        }

        public virtual Guid SerialNumberGUID
        {
            get { return Guid.Empty; }
        }

        public virtual DeviceSignatureDataRange SignatureDataRange
        {
            get { return new DeviceSignatureDataRange(); }
        }

        public virtual void Reset()
        {
        }

        public virtual void ShowConfigurationDialog()
        {
        }
    }
}
