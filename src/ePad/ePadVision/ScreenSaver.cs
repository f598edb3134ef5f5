/*
 * Keeps the pad's screen-saver settings and image list, saves them to application settings, sends
 * them to the device as feature reports, and runs a slideshow in the background. The constructor
 * starts SSProcess asynchronously. SSProcess waits for a quiet period with no pen traffic, sends a
 * start report, and then draws the stored images one after another, holding each for the interval,
 * until SignalTraffic sets the shared event. Dispose raises m_bStop and keeps setting that event
 * until the loop returns. The loop reads the same fields that the property setters and image calls
 * change while it runs.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision.ePadVisionUSB_IO;

namespace Garvoria.ePad.ePadVision
{
    // Summary:
    //     A implemented interface of IScreenSaver for obtaining the capability of controlling
    //     the screen save function and signal captureing of the pen to end the suspend status
    //     for eP650.
    [Guid("CDF356D9-BB29-4cc9-BB84-E417A9D39B72")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ScreenSaver : IScreenSaver
    {
        /// <summary>
        /// Section of default values
        /// </summary>
        static readonly short _DEFAULT_INTERVAL = 300;
        /// <summary>
        /// This is the fallback idle wait in milliseconds. It is multiplied by 10 where it is used,
        /// so it gives 30 000 ms when m_timeOut is negative.
        /// </summary>
        static readonly int _DEFAULT_TIMEOUT = 3000;
        /// <summary>
        /// Ticks are 100 ns each, so dividing elapsed ticks by 100000 counts 10 ms units.
        /// </summary>
        static readonly long _100NANOto10MILL = 100000L;
        /// <summary>
        /// Milliseconds to sleep between checks of the traffic event while an image is being held.
        /// </summary>
        static readonly int _TRAFFIC_CHECK_INTERVAL = 10;


        /// <summary>
        /// Sent to the device and to stored settings; SSProcess itself does not read it.
        /// </summary>
        private bool m_bEnable;
        private bool m_bStandAlone;      
        /// <summary>
        /// Only Dispose sets this; SSProcess tests it to leave its loop.
        /// </summary>
        private bool m_bStop;

        delegate void SSProcessDelegate();
        /// <summary>
        /// The event is set by SignalTraffic whenever pen traffic arrives. SSProcess polls it to
        /// skip or end a slideshow round.
        /// </summary>
        private ManualResetEvent m_traffic;

        /// <summary>
        /// Every report and every draw goes through this provider. It is null only when the private
        /// constructor is used.
        /// </summary>
        ePadVision m_provider;

        /// <summary>
        /// Holds decoded Image objects in slideshow order. StoreSettings uses each list index as
        /// the device image index.
        /// </summary>
        ArrayList m_Images;
        /// <summary>
        /// Seconds of quiet before a slideshow round starts; device reports carry this value times
        /// 100.
        /// </summary>
        int m_timeOut;
        /// <summary>
        /// Seconds each image is held; device reports carry this value times 100.
        /// </summary>
        short m_interval;
        ImageDisplayMode m_mode;

        /// <summary>
        /// Tracks the asynchronous SSProcess run. Dispose waits on its handle and then clears it,
        /// so a second Dispose call does nothing.
        /// </summary>
        IAsyncResult iAR = null;


        private ScreenSaver()
        {
            m_provider = null;
            m_traffic = null;
        }

        /// <summary>
        /// Only the display mode and the image list come from stored settings. Enable, stand-alone,
        /// a timeout of 30 and an interval of 5 are fixed defaults. Reset also calls this, which
        /// replaces the current image list.
        /// </summary>
        internal void _SetDefaults()
        {
            m_bEnable = true;
            m_bStandAlone = true;
            m_bStop = false;
            m_Images = null;
            m_timeOut = 30;
            m_interval = 5;
            try
            {
                // If reading the stored mode throws, MOSAIC is used instead.
                m_mode = (ImageDisplayMode)ePadService.Properties.Settings.Default.SSMode;
            }
            catch (Exception)
            {
                m_mode = ImageDisplayMode.MOSAIC;
            }

            m_Images = ePadService.Properties.Settings.Default.SSImages;
            if (m_Images == null)
            {
                m_Images = new ArrayList();
            }
        }

        /// <summary>
        /// Copies the current fields into application settings. It returns true only if Save
        /// completes; any exception from Save is swallowed and gives false.
        /// </summary>
        internal bool SaveSettings()
        {
            bool bResult = false;

            ePadService.Properties.Settings.Default.SSEnable = m_bEnable;
            ePadService.Properties.Settings.Default.SSInterval = m_interval;            
            ePadService.Properties.Settings.Default.SSTimeout = m_timeOut;
            ePadService.Properties.Settings.Default.SSMode = (byte)m_mode;
            ePadService.Properties.Settings.Default.SSImages = m_Images;
            try
            {
                ePadService.Properties.Settings.Default.Save();
                bResult = true;
            }
            catch (Exception)
            {
            	
            }
            return bResult;
        }

        /// <summary>
        /// The event and fields are set up before SSProcess starts on a pool thread, because the
        /// loop reads them straight away.
        /// </summary>
        internal ScreenSaver(ePadVision provider)
        {
            m_provider = provider;
            m_traffic = new ManualResetEvent(false);
            _SetDefaults();
            iAR = new SSProcessDelegate(SSProcess).BeginInvoke(null, null);
        }

        #region IScreenSaver Members

        ///<summary>
        /// Releases the resources used by the ScreenSaver.
        ///</summary>
        public virtual void Dispose()
        {
            // The flag is raised before waiting because the SSProcess loop checks m_bStop at the
            // top of each pass and after each round. The traffic event is set until SSProcess
            // ends, so an idle wait or a running round ends as it would on pen traffic.
            if (iAR != null)
            {
                m_bStop = true;
                do
                {
                    m_traffic.Set();
                } while (!iAR.AsyncWaitHandle.WaitOne(100, false));
                // Once SSProcess has returned, the event is closed and set to null. SignalTraffic
                // checks for null, so later pen traffic is ignored.
                iAR = null;
                m_traffic.Close();
                m_traffic = null;
            }
        }

        public ImageDisplayMode DisplayMode
        {
            get
            {
                return m_mode;
            }
            set
            {
                m_mode = value;
            }
        }
        public int TimeOut
        {
            get
            {
                return m_timeOut;
            }
            set
            {
                // Seconds from 1 to 60 that SSProcess waits without pen traffic before a round;
                // values outside that range throw F_INVALIDVALUE.
                if (value >= 1 && value <= 60)
                {
                    m_timeOut = value;
                }
                else
                {
                    throw new ePadException(HERROR.F_INVALIDVALUE);
                }
            }
        }
        public short Interval
        {
            get
            {
                return m_interval;
            }
            set
            {
                // Seconds from 1 to 60 that each image is shown; values outside that range throw
                // F_INVALIDVALUE.
                if (value >= 1 && value <= 60)
                {
                    m_interval = value;
                }
                else
                {
                    throw new ePadException(HERROR.F_INVALIDVALUE);
                }
            }
        }
        public int ImageCount
        {
            get
            {
                return m_Images.Count;
            }
        }

        public bool EnableStandAlone
        {
            get
            {
                return m_bStandAlone;
            }
            set
            {
                m_bStandAlone = value;
            }
        }

        public bool IsRunning
        {
            get
            {
                // Reads the screen-saver feature report with its report ID in byte 0. It reports
                // running only when the transfer type equals the begin-operation value.
                SSTransferRpt fInfo = new SSTransferRpt();
                byte[] retBuf = new byte[Marshal.SizeOf(fInfo)];
                retBuf[0] = (byte)SCREEN_REPORT_ID.SCREEN_REPORTRT_ID;
                m_provider.GetFeature(retBuf);
                fInfo = (SSTransferRpt)Helper.RawDataToObject(ref retBuf, typeof(SSTransferRpt));

                if (fInfo.data.transferType != (byte)SS_TRANSTYPE.SS_BEGINSS_OPERATION)
                {
                    return false;
                }
                return true;
            }
        }

        public Repository DefaultRepository
        {
            get
            {
                // Always returns the device; the setter ignores its value.
                return Repository.DEVICE;
            }
            set
            {
            }
        }

        public void AddImage(int index, byte[] imageData)
        {
            // An index past the end appends: with 3 images, index 7 inserts at position 3. A
            // negative index makes Insert throw, and the catch turns that into F_INVALIDVALUE.
            int insertIndex = m_Images.Count >= index ? index : m_Images.Count;
            // The check counts images already held, so the list can reach MAX_SS_IMAGES but never
            // pass it.
            if (m_Images.Count >= Const.MAX_SS_IMAGES)
            {
                throw new ePadException(HERROR.F_TOOLONG);
            }
            try
            {
                Image img = Image.FromStream(new MemoryStream(imageData));
                m_Images.Insert(insertIndex, img);
            }
            catch (Exception)
            {
                // Data that cannot be decoded is also reported as F_INVALIDVALUE.
                throw new ePadException(HERROR.F_INVALIDVALUE);
            }
        }

        public void DeleteImage(int index)
        {
            // Only the upper bound is checked here; a negative index lets RemoveAt throw its own
            // exception.
            if (index >= m_Images.Count)
            {
                throw new ePadException(HERROR.F_INVALIDVALUE);
            }
            m_Images.RemoveAt(index);
        }

        public bool Enabled
        {
            get
            {
                return m_bEnable;
            }
            set
            {
                m_bEnable = value;
            }
        }

        public void StoreSettings(Repository location)
        {
            // Only device storage is supported; HOST throws F_INTERNAL_ERROR.
            if (Repository.HOST == location)
            {
                throw new ePadException(HERROR.F_INTERNAL_ERROR);
            }
            SSTransferRpt ss2RptData = new SSTransferRpt();
            ss2RptData.reportID = (byte)SCREEN_REPORT_ID.SCREEN_REPORTRT_ID;
            // An empty list sends the clear-image type with nImage set to 0xFFFF. Otherwise it
            // sends the parameter type with the image count.
            ss2RptData.data.transferType = (byte)(m_Images.Count == 0 ? SS_TRANSTYPE.SS_CLEARIMAGE : SS_TRANSTYPE.SS_TRANSFER_PARAMETER);
            ss2RptData.data.nImage = (uint)(m_Images.Count == 0 ? 0xFFFF : (UInt16)m_Images.Count);
            // Seconds are sent times 100, so a timeout of 30 becomes 3000 and an interval of 5
            // becomes 500. RetrieveSettings divides by 100 to undo this.
            ss2RptData.data.timeOut = (uint)m_timeOut  * 100;
            ss2RptData.data.interval = (ushort)(m_interval * 100);
            ss2RptData.data.enabled = (byte)(m_bEnable ? 1 : 0);
            ss2RptData.data.bStandAlone = (byte)(m_bStandAlone ? 1 : 0);
            byte[] bytes = Helper.ObjectToRawData(ss2RptData);
            m_provider.SetFeature(bytes);
            // Each image is written at full LCD size under its list index, after the parameter
            // report and before the finish report.
            for (int i = 0; i < m_Images.Count; ++i)
            {
                Image img = (Image)m_Images[i];
                m_provider.WriteImageData(img, 0, 0, m_provider.LCDPixels.XPixels, m_provider.LCDPixels.YPixels, false, i, Guid.Empty);
            }
            if (m_Images.Count > 0)
            {
                // The finish report reuses the same parameters with only the transfer type
                // changed. It is sent only when images were written.
                ss2RptData.data.transferType = (byte)SS_TRANSTYPE.SS_FINISH;
                bytes = Helper.ObjectToRawData(ss2RptData);
                m_provider.SetFeature(bytes);
            }
        }

        public void Stop()
        {
            SSTransferRpt ss2RptData = new SSTransferRpt();
            ss2RptData.reportID = (byte)SCREEN_REPORT_ID.SCREEN_REPORTRT_ID;
            // Only the pause transfer type is set; Resume sends the matching resume type.
            ss2RptData.data.transferType = (byte)SS_TRANSTYPE.SS_PAUSE;
            byte[] bytes = Helper.ObjectToRawData(ss2RptData);
            m_provider.SetFeature(bytes);            
        }
               
        public void Resume()
        {
            SSTransferRpt ss2RptData = new SSTransferRpt();
            ss2RptData.reportID = (byte)SCREEN_REPORT_ID.SCREEN_REPORTRT_ID;
            ss2RptData.data.transferType = (byte)SS_TRANSTYPE.SS_RESUME;
            byte[] bytes = Helper.ObjectToRawData(ss2RptData);
            m_provider.SetFeature(bytes);
        }

        public void Reset()
        {
            // Reloads the defaults and the stored image list. The device sees none of this until
            // StoreSettings is called.
            _SetDefaults();
        }
        
        public void ImagePreview(int index)
        {
            SSTransferRpt ss2RptData = new SSTransferRpt();
            ss2RptData.reportID = (byte)SCREEN_REPORT_ID.SCREEN_REPORTRT_ID;
            ss2RptData.data.transferType = (byte)SS_TRANSTYPE.SS_IMG_PREVIEW;
            // The index goes to the device without being checked against the local image list.
            ss2RptData.data.nImage = (uint)index;
            byte[] bytes = Helper.ObjectToRawData(ss2RptData);
            m_provider.SetFeature(bytes);
        }

        public void RetrieveSettings(Repository location)
        {
            if (Repository.HOST == location)
            {
                throw new ePadException(HERROR.F_INTERNAL_ERROR);
            }
            SSTransferRpt fInfo = new SSTransferRpt();
            byte[] retBuf = new byte[Marshal.SizeOf(fInfo)];
            retBuf[0] = (byte)SCREEN_REPORT_ID.SCREEN_REPORTRT_ID;
            m_provider.GetFeature(retBuf);
            fInfo = (SSTransferRpt)Helper.RawDataToObject(ref retBuf, typeof(SSTransferRpt));

            m_bEnable = (fInfo.data.enabled == 0) ? false : true;
            m_bStandAlone = (fInfo.data.bStandAlone == 0) ? false : true;
            // The device stores these values times 100, so 3000 gives a timeout of 30 and 500
            // gives an interval of 5. Mode and images are left unchanged.
            m_timeOut = (int)(fInfo.data.timeOut / 100);
            m_interval = (short)(fInfo.data.interval / 100);
        }
        #endregion

        /// <summary>
        /// Called on pen traffic; it wakes SSProcess from its idle wait or ends a running round.
        /// </summary>
        internal void SignalTraffic()
        {
            if (null != m_traffic)
            {
                m_traffic.Set();
            }          
        }

        void SSProcess()
        {            
            while (!m_bStop)
            {
                // Clearing the event first means only traffic during this wait counts.
                m_traffic.Reset();
                if (m_timeOut >= 0)
                {
                    // The wait is m_timeOut seconds; for example, a timeout of 30 gives 30 s. Pen
                    // traffic, or Dispose, ends it early.
                    m_traffic.WaitOne(m_timeOut * 1000, false);
                }
                else
                {
                    m_traffic.WaitOne(_DEFAULT_TIMEOUT * 10, false);
                }
                // Traffic during the wait restarts the idle period, so a round starts only after a
                // full quiet timeout. Rounds are also skipped when there are no images, when the
                // timeout is 0 or less, or when the device is closed.
                if (m_traffic.WaitOne(0, true) || m_Images.Count == 0 || m_timeOut <= 0  || !m_provider.IsOpen())
                {
                    m_traffic.Reset();
                    continue;
                }

                bool bToken = false;

                OneByteReport ssResultRpt = new OneByteReport();
                byte[] retBuf = new byte[Marshal.SizeOf(ssResultRpt)];
                ssResultRpt.reportID = (byte)OUTPUT_REPORT_ID.SS_RESULT_INFORMATION_RPT_ID;
                retBuf = Helper.ObjectToRawData(ssResultRpt);
                try
                {
                    // If this read fails, the locally built report, with its ID already set, is
                    // still used for the start report below.
                    m_provider.GetFeature(retBuf);                    
                    ssResultRpt = (OneByteReport)Helper.RawDataToObject(ref retBuf, typeof(OneByteReport));
                }catch(Exception)
                {
                }

                // Tells the device a round is starting. If this send fails, control jumps to the
                // catch below, so no end report is sent.
                ssResultRpt.data.bResult = (byte)SS_TRANSRESULT.TRANSTART;
                retBuf = Helper.ObjectToRawData(ssResultRpt);
                try
                {
                m_provider.SetFeature(retBuf);
               
                // The round also ends once the images are deleted, which would leave nothing to
                // draw and no traffic check.
                while (!bToken && m_Images.Count > 0)
                {
                    // A copy of the list is cycled, so images added or deleted meanwhile do not
                    // break the round.
                    foreach (Image img in m_Images.ToArray())
                    {
                        bool bDrawn;
                        using (Bitmap bmp = new Bitmap(img))
                        {
                            // The traffic event is passed to the provider along with the bitmap;
                            // false means the image was not drawn.
                            bDrawn = m_provider.DrawBitmap(bmp, new Point(0, 0), m_mode, m_traffic);
                        }
                        if (bDrawn)
                        {
                           // The image was drawn, so it is now held for the interval unless
                           // traffic arrives first.
                           long before = DateTime.Now.Ticks;
                            // Elapsed time here is counted in 10 ms units, so an interval of 5
                            // seconds waits 500 units. The event is polled every 10 ms.
                            while ((DateTime.Now.Ticks - before) / _100NANOto10MILL < m_interval * 100)
                            {
                                Thread.Sleep(_TRAFFIC_CHECK_INTERVAL);
                                if (m_traffic.WaitOne(0, false))
                                {
                                    bToken = true;
                                    break;
                                }
                            }
                            if (bToken)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // A failed draw leaves this pass. If traffic was signalled, the round
                            // ends; otherwise the outer loop starts again from the first image.
                            if (m_traffic.WaitOne(0, false))
                            {
                                bToken = true;
                                break;
                            }
                            break;
                        }
                    }
                }

                ssResultRpt.reportID = (byte)OUTPUT_REPORT_ID.SS_RESULT_INFORMATION_RPT_ID;
                // Tells the device the round has ended, whether it ended because of traffic or
                // because the list became empty.
                ssResultRpt.data.bResult = (byte)SS_TRANSRESULT.TRANSEND;
                retBuf = Helper.ObjectToRawData(ssResultRpt);
                m_provider.SetFeature(retBuf);
                
                }catch (Exception)
                {
                }

                // A short pause before the next idle wait, skipped when stopping so that Dispose
                // returns sooner.
                if (!m_bStop)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
