/*
 * The API class that callers create. It drives the pad through ePadCore's feature and input
 * reports: device information, display settings, images, widgets and the PIN pad, calibration,
 * storage figures, and the configuration dialog. Widgets, ScreenSaver, SignaturePad and SIFonts
 * each hand their calls to the one instance that created them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Schema;

using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision.ePadInkUSB_IO;
using Garvoria.ePad.ePadVision.ePadVisionUSB_IO;

namespace Garvoria.ePad.ePadVision
{
    /// <summary>
    /// Builds the pad's API on ePadCore's feature and input reports, and gives this one instance to
    /// each of the four helper objects it creates. With ClassInterfaceType.None, COM clients see no
    /// generated class interface, only IePadVision and the events that ComSourceInterfaces declares
    /// through IPadVisionEvent.
    /// </summary>
    [
        ComSourceInterfaces(typeof(IPadVisionEvent)),
        ClassInterface(ClassInterfaceType.None),
        Guid("B97C9306-DB3A-42CA-A727-C32FE97E8405")
    ]
    public class ePadVision : ePadCore.ePadCore, IePadVision
    {
        /// <summary>
        /// MOSAIC draws every MOSAIC_STEP-th row, then the rows in between, in that many passes.
        /// </summary>
        private const int MOSAIC_STEP = 8;

        /// <summary>
        /// The helper objects are assigned only in the constructor and are exposed unchanged by the
        /// properties below.
        /// </summary>
        private Widgets m_widgets;
        private ScreenSaver m_screenSaver;
        private SignaturePad m_signaturePad;
        private SIFonts m_sifonts;

        /// <summary>
        /// Set while a calibration runs; pen samples then go to it instead of SignatureDataEvent.
        /// </summary>
        private Calibration m_calibration;

        /// <summary>
        /// PIN pad state read by Widgets.DisplayPinPad: the mode flag, the entered text (then the
        /// answer), and the event set once OK or Cancel gives the answer.
        /// </summary>
        internal bool m_bPinPadMode;
        /// <summary>
        /// Starts empty, gains a digit for each number key and loses one for each backspace. It is
        /// replaced by the answer on OK or Cancel, and LoadWidgetLayout does not reset it.
        /// </summary>
        internal string m_strPinPadText;
        internal ManualResetEvent m_ePinPad;
        /// <summary>
        /// Chooses between the real digits and stars in the CONTENT widget. It is set from the
        /// FUN_SEC checkbox events and cleared each time a layout is loaded.
        /// </summary>
        private bool m_bHideInput;

        /// <summary>
        /// Raised for each pen report unless a calibration is taking the samples.
        /// </summary>
        public event SignatureDataDelegate SignatureDataEvent;
        /// <summary>
        /// NotificationDataEvent and WgtEvent are both raised by RaiseNotification with the same
        /// widget, type and code; only NotificationDataEvent also gets the data bytes.
        /// </summary>
        public event EventDataDelegate NotificationDataEvent;
        public event WEventDataDelegate WgtEvent;

        /// <summary>
        /// The base class gets the product ID and the input report size it uses for this pad.
        /// </summary>
        public ePadVision()
            : base(new DeviceGeneralInfo(Const.PID, Const.DATA_RPT_SIZE))
        {
            // Starting with an empty string lets PinPadEvent append to it and read its Length
            // without a null check.
            m_strPinPadText = "";
            // Created unsignalled; PinPadEvent sets it when OK or Cancel gives an answer.
            m_ePinPad = new ManualResetEvent(false);
            m_widgets = new Widgets(this);
            m_signaturePad = new SignaturePad(this);
            m_sifonts = new SIFonts(this);
            m_screenSaver = new ScreenSaver(this);
        }

        #region Report helpers
        private T Query<T>(OUTPUT_REPORT_ID id) where T : struct
        {
            // The buffer is exactly the size of T, which meets RawDataToObject's size rule. Byte 0
            // carries the report ID, so T's layout must begin with that ID byte.
            byte[] raw = new byte[Marshal.SizeOf(typeof(T))];
            raw[0] = (byte)id;
            // The same buffer is read back as T once it returns, so no second buffer is needed.
            GetFeature(raw);
            return (T)Helper.RawDataToObject(ref raw, typeof(T));
        }

        private byte GetOneByte(OUTPUT_REPORT_ID id)
        {
            // Used for the one-byte settings: mode, backlight and report rate.
            return Query<OneByteReport>(id).data.bResult;
        }

        private void SetOneByte(OUTPUT_REPORT_ID id, byte value)
        {
            // The report ID alone tells the pad what to do: reset, reboot, save, mode, backlight
            // or report rate. The value byte is 0 for the plain commands.
            OneByteReport rpt = new OneByteReport();
            rpt.reportID = (byte)id;
            rpt.data.bResult = value;
            SetFeature(Helper.ObjectToRawData(rpt));
        }

        private static LCDColor ToLCDColor(LCD_Color c)
        {
            // Copies the color field by field between the public LCDColor and the wire struct
            // LCD_Color; ToLCD_Color below does the reverse.
            LCDColor color = new LCDColor();
            color.Alpha = c.alpha;
            color.Red = c.red;
            color.Green = c.green;
            color.Blue = c.blue;
            return color;
        }

        private static LCD_Color ToLCD_Color(LCDColor c)
        {
            LCD_Color color = new LCD_Color();
            color.alpha = c.Alpha;
            color.red = c.Red;
            color.green = c.Green;
            color.blue = c.Blue;
            return color;
        }

        /// <summary>
        /// The bitmap's pixels row by row as RGB565, two bytes a pixel, low byte first.
        /// </summary>
        private static byte[] ToRGB565(Bitmap bmp)
        {
            // Locking as Format32bppArgb makes GDI+ hand over any source format as 32-bit
            // 0xAARRGGBB values, so the conversion below handles only one layout.
            BitmapData bits = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] argb = new int[bmp.Width * bmp.Height];
            for (int row = 0; row < bmp.Height; row++)
            {
                // Rows are copied one at a time from Scan0 plus row times Stride. Stride can
                // include padding or be negative for bottom-up bitmaps, so a single block copy
                // could pick up the wrong bytes.
                Marshal.Copy(new IntPtr(bits.Scan0.ToInt64() + (long)row * bits.Stride), argb, row * bmp.Width, bmp.Width);
            }
            // The bits are unlocked once the managed copy holds every pixel, before any
            // conversion.
            bmp.UnlockBits(bits);

            byte[] pixels = new byte[argb.Length * 2];
            for (int i = 0; i < argb.Length; i++)
            {
                int c = argb[i];
                // Keeps the top 5 bits of red, the top 6 of green and the top 5 of blue, and drops
                // alpha. Pure red 0xFFFF0000 gives 0xF800, which is stored as 0x00 then 0xF8. The
                // masks also clear the bits that the arithmetic shift of the negative int copies
                // in.
                int rgb565 = ((c >> 8) & 0xF800) | ((c >> 5) & 0x07E0) | ((c >> 3) & 0x001F);
                pixels[2 * i] = (byte)rgb565;
                pixels[2 * i + 1] = (byte)(rgb565 >> 8);
            }
            // The result holds 2 × width × height bytes, in the same row-major order as the
            // bitmap.
            return pixels;
        }
        #endregion

        #region Device
        /// <summary>
        /// These four properties return the objects created in the constructor and never query the
        /// device.
        /// </summary>
        public Widgets Widgets
        {
            get { return m_widgets; }
        }

        public ScreenSaver ScreenSaver
        {
            get { return m_screenSaver; }
        }

        public SignaturePad SignaturePad
        {
            get { return m_signaturePad; }
        }

        public SIFonts SIFonts
        {
            get { return m_sifonts; }
        }

        public override string ProviderDescription
        {
            get { return "The ePad-vision feature provider."; }
        }

        public override DeviceFWInfo FWInfo
        {
            get
            {
                // Starts from the base firmware info and fills in only the build number, taken
                // from a BUILD_INFO feature report.
                DeviceFWInfo fwInfo = base.FWInfo;
                fwInfo.BuildNum = (int)Query<BuildInfoReport>(OUTPUT_REPORT_ID.BUILD_INFO_RPT_ID).data.buildNo;
                return fwInfo;
            }
        }

        public override string SerialNumber
        {
            get
            {
                // The read uses a full data-report buffer, and the ASCII text starts at byte 1,
                // just past the report ID.
                byte[] raw = new byte[Const.DATA_RPT_SIZE];
                raw[0] = (byte)OUTPUT_REPORT_ID.SERIAL_NUMBER_RPT_ID;
                GetFeature(raw);
                return Encoding.ASCII.GetString(raw, 1, Const.SERIAL_NUM_LENGTH);
            }
        }

        /// <summary>
        /// The 16 hex digits of the serial number behind SERIALNUMBER_GUID_PREFIX.
        /// </summary>
        public override Guid SerialNumberGUID
        {
            // If the joined text is not a valid GUID string, the Guid constructor throws
            // FormatException.
            get { return new Guid(Const.SERIALNUMBER_GUID_PREFIX + SerialNumber); }
        }

        public override DevicePadInfo PadInfo
        {
            get
            {
                // Every read asks the pad again. The physical sizes come in hundredths of an inch,
                // so a raw 350 becomes 3.5 inches.
                PadInfoData data = Query<PadInfoReport>(OUTPUT_REPORT_ID.PAD_INFO_RPT_ID).data;
                DevicePadInfo info = new DevicePadInfo();
                info.sigRange.XRange.Max = data.xMax;
                info.sigRange.YRange.Max = data.yMax;
                info.sigRange.PRange.Max = data.pMax;
                info.sigRange.TimeStampUnit = data.timeStampUnit;
                info.SignAreaWidthInInch = data.widthInch100 / 100.0;
                info.signAreaHeightInInch = data.heightInch100 / 100.0;
                return info;
            }
        }

        public override DeviceSignatureDataRange SignatureDataRange
        {
            // Each call makes a fresh PAD_INFO query through PadInfo.
            get { return PadInfo.sigRange; }
        }

        internal LCDPixels LCDPixels
        {
            get
            {
                // Reads the same PAD_INFO report as PadInfo and keeps only the screen size in
                // pixels, cast to Int16.
                PadInfoData data = Query<PadInfoReport>(OUTPUT_REPORT_ID.PAD_INFO_RPT_ID).data;
                LCDPixels pixels = new LCDPixels();
                pixels.XPixels = (Int16)data.xPixels;
                pixels.YPixels = (Int16)data.yPixels;
                return pixels;
            }
        }

        public override void Reset()
        {
            SetOneByte(OUTPUT_REPORT_ID.RESET_RPT_ID, 0);
        }

        public void RebootDevice()
        {
            SetOneByte(OUTPUT_REPORT_ID.REBOOT_RPT_ID, 0);
        }

        /// <summary>
        /// The password goes as ASCII, cut at ENCRYPTION_SIZE bytes.
        /// </summary>
        public void SetFWUpgrade(bool fOn, string password)
        {
            // Once marshalled, byte 0 is the report ID and byte 1 the on/off flag; the password
            // bytes are then copied in from byte 2.
            FWUpgradeReport rpt = new FWUpgradeReport();
            rpt.reportID = (byte)OUTPUT_REPORT_ID.FW_UPGRADE_RPT_ID;
            rpt.bOn = (byte)(fOn ? 1 : 0);
            byte[] raw = Helper.ObjectToRawData(rpt);
            if (password != null)
            {
                byte[] pwd = Encoding.ASCII.GetBytes(password);
                // A shorter password leaves the rest of the area zero, and a null password leaves
                // all of it zero.
                Array.Copy(pwd, 0, raw, 2, Math.Min(pwd.Length, (int)Const.ENCRYPTION_SIZE));
            }
            SetFeature(raw);
        }

        /// <summary>
        /// Ends the screen saver's slideshow and releases the device and the I/O plug-in. The
        /// device is closed first, so a slideshow round still drawing ends on its failed report.
        /// </summary>
        public void ReleaseMe()
        {
            // Order matters: the device is closed first, then the screen saver is disposed, then
            // this object.
            Close();
            m_screenSaver.Dispose();
            Dispose();
        }

        public override void ShowConfigurationDialog()
        {
            // The dialog is modal, gets this instance, and is disposed when it closes.
            using (Garvoria.Control.frmProperties dlg = new Garvoria.Control.frmProperties(this))
            {
                dlg.ShowDialog();
            }
        }

        public void SaveSettings()
        {
            // The device saves its own settings first, then the screen saver stores its settings
            // separately.
            SetOneByte(OUTPUT_REPORT_ID.SAVE_SETTINGS_RPT_ID, 0);
            m_screenSaver.SaveSettings();
        }

        public void ResetDefaults(DeviceDefaults flags)
        {
            DefaultsReport rpt = new DefaultsReport();
            rpt.reportID = (byte)OUTPUT_REPORT_ID.DEFAULTS_RPT_ID;
            // The public DeviceDefaults flags are cast straight to DEFAULT_BITS, so the two enums
            // must match bit for bit.
            rpt.data.bits = (DEFAULT_BITS)flags;
            SetFeature(Helper.ObjectToRawData(rpt));
        }

        internal bool SetMode(Mode_Code mode)
        {
            // The mode is written and then read back; the result is true only when the pad reports
            // the mode that was asked for.
            SetOneByte(OUTPUT_REPORT_ID.MODE_RPT_ID, (byte)mode);
            return GetOneByte(OUTPUT_REPORT_ID.MODE_RPT_ID) == (byte)mode;
        }
        #endregion

        #region Storage
        /// <summary>
        /// Flash or RAM figures in KB.
        /// </summary>
        private FSOpData FSInfo(OUTPUT_REPORT_ID id)
        {
            // Each storage property below makes its own query, so available and total figures can
            // come from different moments.
            return Query<FSOpReport>(id).data;
        }

        public int AvailableStorageSpace
        {
            get { return (int)FSInfo(OUTPUT_REPORT_ID.FLASH_INFO_RPT_ID).availableSpace; }
        }

        public int TotalFlashSpace
        {
            get { return (int)FSInfo(OUTPUT_REPORT_ID.FLASH_INFO_RPT_ID).TotalSpace; }
        }

        public int AvailableRAMSpace
        {
            get { return (int)FSInfo(OUTPUT_REPORT_ID.RAM_INFO_RPT_ID).availableSpace; }
        }

        public int TotalRAMSpace
        {
            get { return (int)FSInfo(OUTPUT_REPORT_ID.RAM_INFO_RPT_ID).TotalSpace; }
        }
        #endregion

        #region Display
        internal InkRegion InkRegion
        {
            get
            {
                // Flag bits decode as 0x01 enabled, 0x02 ink trails and 0x04 transform; for
                // example, flags 0x05 means enabled and transformed but with no trails.
                InkRegionData data = Query<InkRegionReport>(OUTPUT_REPORT_ID.INK_REGION_RPT_ID).data;
                InkRegion ink = new InkRegion();
                ink.Enabled = (data.flags & 0x01) != 0;
                ink.ShowInkTrails = (data.flags & 0x02) != 0;
                ink.Transform = (data.flags & 0x04) != 0;
                ink.Left = (Int16)data.topLeft.x;
                ink.Top = (Int16)data.topLeft.y;
                ink.Width = (Int16)data.width;
                ink.Height = (Int16)data.height;
                ink.PenColor = ToLCDColor(data.penColor);
                ink.PenWidth = data.penWidth;
                ink.InkTrailsTimeout = data.inkTrailsTimeout;
                return ink;
            }
            set
            {
                InkRegionReport rpt = new InkRegionReport();
                rpt.reportID = (byte)OUTPUT_REPORT_ID.INK_REGION_RPT_ID;
                // Builds the same flag byte the getter decodes. Coordinates are cast to UInt16,
                // and pen width and trail timeout are cut to one byte each.
                rpt.data.flags = (byte)((value.Enabled ? 0x01 : 0) | (value.ShowInkTrails ? 0x02 : 0) | (value.Transform ? 0x04 : 0));
                rpt.data.topLeft.x = (UInt16)value.Left;
                rpt.data.topLeft.y = (UInt16)value.Top;
                rpt.data.width = (UInt16)value.Width;
                rpt.data.height = (UInt16)value.Height;
                rpt.data.penColor = ToLCD_Color(value.PenColor);
                rpt.data.penWidth = (byte)value.PenWidth;
                rpt.data.inkTrailsTimeout = (byte)value.InkTrailsTimeout;
                SetFeature(Helper.ObjectToRawData(rpt));
            }
        }

        private void SetDesktopColor(DesktopColorBits bit, LCDColor color)
        {
            DesktopColorReport rpt = new DesktopColorReport();
            rpt.reportID = (byte)OUTPUT_REPORT_ID.DESKTOP_COLOR_RPT_ID;
            // The bit says which color the report changes, as the two setters below pass it. The
            // color is written into both fields so it travels whichever bit is chosen.
            rpt.data.bits = bit;
            rpt.data.bgColor = ToLCD_Color(color);
            rpt.data.markColor = rpt.data.bgColor;
            SetFeature(Helper.ObjectToRawData(rpt));
        }

        internal LCDColor BackgroundColor
        {
            // Both getters read the same DESKTOP_COLOR report and keep a different field of it.
            get { return ToLCDColor(Query<DesktopColorReport>(OUTPUT_REPORT_ID.DESKTOP_COLOR_RPT_ID).data.bgColor); }
            set { SetDesktopColor(DesktopColorBits.bBgColor, value); }
        }

        internal LCDColor WatermarkColor
        {
            get { return ToLCDColor(Query<DesktopColorReport>(OUTPUT_REPORT_ID.DESKTOP_COLOR_RPT_ID).data.markColor); }
            set { SetDesktopColor(DesktopColorBits.bMarkColor, value); }
        }

        internal byte BacklightLevel
        {
            get { return GetOneByte(OUTPUT_REPORT_ID.BACKLIGHT_RPT_ID); }
            set { SetOneByte(OUTPUT_REPORT_ID.BACKLIGHT_RPT_ID, value); }
        }

        internal ReportRateIndicator RptRate
        {
            // The raw byte is cast to the enum without any range check.
            get { return (ReportRateIndicator)GetOneByte(OUTPUT_REPORT_ID.REPORT_RATE_RPT_ID); }
            set { SetOneByte(OUTPUT_REPORT_ID.REPORT_RATE_RPT_ID, (byte)value); }
        }

        /// <summary>
        /// Clears the whole screen to the background color.
        /// </summary>
        internal void Refresh()
        {
            // Before the clear is sent, two feature reads fetch the screen size (PAD_INFO) and the
            // current background color (DESKTOP_COLOR).
            LCDPixels pixels = LCDPixels;
            ClrScrnReport rpt = new ClrScrnReport();
            rpt.reportID = (byte)OUTPUT_REPORT_ID.CLEAR_SCREEN_RPT_ID;
            rpt.data.widthInPixels = (UInt16)pixels.XPixels;
            rpt.data.heightInPixels = (UInt16)pixels.YPixels;
            rpt.data.color = ToLCD_Color(BackgroundColor);
            SetFeature(Helper.ObjectToRawData(rpt));
        }

        /// <summary>
        /// Draws the bitmap at pos, one row run at a time: FROMTOP from the top row down, MOSAIC
        /// in interleaved passes. Returns false as soon as traffic is signalled.
        /// </summary>
        internal bool DrawBitmap(Bitmap bmp, Point pos, ImageDisplayMode mode, ManualResetEvent traffic)
        {
            byte[] pixels = ToRGB565(bmp);
            // With MOSAIC and a 20-row image, pass 0 sends rows 0, 8 and 16, pass 1 sends rows 1,
            // 9 and 17, and so on up to pass 7, which sends rows 7 and 15. FROMTOP uses a step of
            // 1, so all rows go in one pass.
            int step = (mode == ImageDisplayMode.MOSAIC) ? MOSAIC_STEP : 1;
            ImageDataReport rpt = new ImageDataReport();
            rpt.reportID = (byte)OUTPUT_REPORT_ID.IMAGE_DATA_RPT_ID;

            for (int pass = 0; pass < step; pass++)
            {
                for (int row = pass; row < bmp.Height; row += step)
                {
                    // The check costs no wait and runs once per row, never between the chunks of a
                    // row. On a signal, the rows already sent stay on screen.
                    if (traffic != null && traffic.WaitOne(0, false))
                    {
                        return false;
                    }
                    for (int col = 0; col < bmp.Width; col += Const.MAX_PIXEL_NUM_IN_IMAGE_DATA)
                    {
                        // Each row is split into chunks of at most MAX_PIXEL_NUM_IN_IMAGE_DATA
                        // pixels, and the last chunk takes whatever is left.
                        int count = Math.Min(Const.MAX_PIXEL_NUM_IN_IMAGE_DATA, bmp.Width - col);
                        rpt.orgPoint.x = (UInt16)(pos.X + col);
                        rpt.orgPoint.y = (UInt16)(pos.Y + row);
                        rpt.nPixels = (UInt16)count;
                        byte[] raw = Helper.ObjectToRawData(rpt);
                        // The pixel bytes go at offset 7, after the report ID, the two UInt16
                        // coordinates and the UInt16 pixel count. The source offset is two bytes
                        // per pixel into row-major data.
                        Array.Copy(pixels, 2 * (row * bmp.Width + col), raw, 7, 2 * count);
                        SetFeature(raw);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Stores the image, scaled to width by height, as a file on the pad: the background
        /// (tagged with imageID when it is not empty) or the screen saver image in slot. The file
        /// is opened with report 0x29, its RGB565 pixels follow in write reports 0x2a, and a write
        /// report of no data ends it.
        /// </summary>
        internal void WriteImageData(Image img, int x, int y, int width, int height, bool background, int slot, Guid imageID)
        {
            // The slot matters for screen saver images; for backgrounds the empty-GUID test picks
            // the plain or the tagged write.
            FILE_USAGE usage = FILE_USAGE.SS_IMAGE;
            if (background)
            {
                usage = imageID.Equals(Guid.Empty) ? FILE_USAGE.BK_IMAGE_WRITE : FILE_USAGE.CB_IMAGE_WRITE;
            }

            FileInfoReport info = new FileInfoReport();
            info.reportID = 0x29;    // RID_IE_FILENAME
            info.data.fileUsage = (byte)usage;
            info.data.fileIndex = (byte)slot;
            info.data.orgPoint.x = (UInt16)x;
            info.data.orgPoint.y = (UInt16)y;
            info.data.width = (UInt16)width;
            info.data.height = (UInt16)height;
            byte[] raw = Helper.ObjectToRawData(info);
            // The GUID bytes start at FileInfo.imageGUID, offset 10 of the data after the ID.
            Array.Copy(imageID.ToByteArray(), 0, raw, 11, 16);
            SetFeature(raw);

            byte[] pixels;
            // This Bitmap constructor scales the image to the requested size. It is disposed as
            // soon as its pixels have been converted.
            using (Bitmap bmp = new Bitmap(img, width, height))
            {
                pixels = ToRGB565(bmp);
            }
            WriteFileReport writeRpt = new WriteFileReport();
            writeRpt.reportID = 0x2a;    // RID_IE_WRITE
            // A 100 × 50 image gives 10000 pixel bytes, sent in pieces of MAX_REPORT_DATA_SIZE
            // bytes with a shorter last piece. Each piece starts at offset 3, after the report ID
            // and the UInt16 byte count.
            for (int offset = 0; offset < pixels.Length; offset += Const.MAX_REPORT_DATA_SIZE)
            {
                int count = Math.Min(Const.MAX_REPORT_DATA_SIZE, pixels.Length - offset);
                writeRpt.data.wDataBytes = (UInt16)count;
                raw = Helper.ObjectToRawData(writeRpt);
                Array.Copy(pixels, offset, raw, 3, count);
                SetFeature(raw);
            }
            // The same report struct is reused with the count set to zero.
            writeRpt.data.wDataBytes = 0;
            SetFeature(Helper.ObjectToRawData(writeRpt));
        }
        #endregion

        #region Calibration
        internal void DoCalibration()
        {
            // Setup runs before the field is set, so pen samples that arrive during Setup still go
            // to SignatureDataEvent.
            Calibration cal = new Calibration(this);
            cal.Setup();
            m_calibration = cal;
        }

        internal void CancelCalibration()
        {
            // The field is read once into a local, so the test and the use see the same object.
            Calibration cal = m_calibration;
            if (cal == null)
            {
                // A cancel with no calibration running is only reported, as CAL_CANCEL_INVALID.
                RaiseNotification(0, EventType.CALIBRATION, EventCode.CAL_CANCEL_INVALID, null);
                return;
            }
            // The field is cleared before Cleanup, so samples that arrive during Cleanup no longer
            // reach this calibration.
            m_calibration = null;
            cal.Cleanup();
            RaiseNotification(0, EventType.CALIBRATION, EventCode.CAL_CANCEL, null);
        }

        /// <summary>
        /// Once the fifth target is taken, the calibration is applied, the pad goes back to normal
        /// mode, and the result is notified.
        /// </summary>
        private void CalibrationSample(Calibration cal, int x, int y, int pressure)
        {
            // ProcessSampleData returns how many targets are done; below five, the sample is
            // simply taken and nothing more happens.
            if (cal.ProcessSampleData(x, y, pressure) < 5)
            {
                return;
            }
            // Cleared before the calibration is applied, so later pen reports go to
            // SignatureDataEvent and are not fed back into it.
            m_calibration = null;
            bool applied = cal.ApplyCalibration();
            cal.Cleanup();
            RaiseNotification(0, EventType.CALIBRATION, applied ? EventCode.CAL_SUCCEED : EventCode.CAL_FAILED, null);
        }
        #endregion

        #region Widgets
        private static void CheckWidgetID(byte widgetID)
        {
            // Both ends of the range are allowed. RemoveAllWidgets sends ID 0 without this check.
            if (widgetID < Const.MIN_WIDGET_ID || widgetID > Const.MAX_WIDGET_ID)
            {
                throw new ePadException(HERROR.F_INVALIDVALUE);
            }
        }

        private void WidgetCommand(byte widgetID, WIDGET_COMMAND command, bool value, Int16 x, Int16 y)
        {
            WidgetCommandReport rpt = new WidgetCommandReport();
            rpt.reportID = (byte)OUTPUT_REPORT_ID.WIDGET_COMMAND_RPT_ID;
            rpt.data.widgetID = widgetID;
            rpt.data.command = command;
            rpt.data.bValue = (byte)(value ? 1 : 0);
            // Negative coordinates wrap around in the cast, so -1 goes out as 65535. Commands that
            // ignore position pass 0, 0.
            rpt.data.position.x = (UInt16)x;
            rpt.data.position.y = (UInt16)y;
            SetFeature(Helper.ObjectToRawData(rpt));
        }

        /// <summary>
        /// ASCII text is the same bytes in UTF-8, so the widget goes out as UniCreateWidget sends it.
        /// </summary>
        internal void CreateWidget(WidgetInfo info)
        {
            // No ID check is made here; the Unicode path in Widgets handles the request.
            m_widgets.UniCreateWidget(info);
        }

        internal void SetWidgetText(byte widgetID, string text)
        {
            m_widgets.UniSetWidgetText(widgetID, text);
        }

        internal void DeleteWidget(byte widgetID)
        {
            CheckWidgetID(widgetID);
            WidgetCommand(widgetID, WIDGET_COMMAND.DELETE, false, 0, 0);
        }

        internal void EnableWidget(byte widgetID, bool bEnable)
        {
            CheckWidgetID(widgetID);
            WidgetCommand(widgetID, WIDGET_COMMAND.ENABLE, bEnable, 0, 0);
        }

        internal void ShowWidget(byte widgetID, bool bShow)
        {
            CheckWidgetID(widgetID);
            WidgetCommand(widgetID, WIDGET_COMMAND.SHOW, bShow, 0, 0);
        }

        internal void MoveWidget(byte widgetID, Int16 xPos, Int16 yPos)
        {
            CheckWidgetID(widgetID);
            WidgetCommand(widgetID, WIDGET_COMMAND.MOVE, false, xPos, yPos);
        }

        internal void SetWidgetChecked(byte widgetID, bool check)
        {
            CheckWidgetID(widgetID);
            WidgetCommand(widgetID, WIDGET_COMMAND.CHECK, check, 0, 0);
        }

        /// <summary>
        /// pinPad is true when the screen is cleared for a PIN pad that LoadWidgetLayout then
        /// shows; otherwise the PIN pad mode ends.
        /// </summary>
        internal void RemoveAllWidgets(bool pinPad)
        {
            if (!pinPad)
            {
                m_bPinPadMode = false;
            }
            // The command is sent even when the PIN pad mode was already off.
            WidgetCommand(0, WIDGET_COMMAND.REMOVE_ALL, false, 0, 0);
        }

        /// <summary>
        /// Creates a widget for each Widget element of the layout, each validated against
        /// WidgetLayoutSchema.Schema. A layout that is not well-formed or breaks the schema throws
        /// XmlException before any widget is created. For a PIN pad, keys without Text get the
        /// captions of PinPadConstants.
        /// </summary>
        internal void LoadWidgetLayout(string xml, bool pinPad)
        {
            // Parsing throws XmlException on text that is not well-formed, before anything else
            // happens.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            // With warnings reported, the handler below turns every schema error and every warning
            // into an XmlException that aborts the load.
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.Schemas.Add(null, XmlReader.Create(new StringReader(WidgetLayoutSchema.Schema)));
            settings.ValidationEventHandler += delegate(object sender, ValidationEventArgs e)
            {
                throw new XmlException(e.Message);
            };

            System.Collections.Generic.List<WidgetInfo> widgets = new System.Collections.Generic.List<WidgetInfo>();
            // This visits every element at any depth in document order. Matching on LocalName
            // ignores the namespace.
            foreach (XmlElement element in doc.GetElementsByTagName("*"))
            {
                if (element.LocalName != WidgetLayoutSchema.EntryName)
                {
                    continue;
                }
                using (XmlReader reader = XmlReader.Create(new StringReader(element.OuterXml), settings))
                {
                    // Reading each widget element to its end is what runs the schema validation;
                    // the content itself is discarded.
                    while (reader.Read())
                    {
                    }
                }
                // Every widget is validated and converted before any is created, so a bad element,
                // including a parse failure in ToWidgetInfo, leaves the screen unchanged.
                widgets.Add(ToWidgetInfo(element, pinPad));
            }

            // Mode and masking change only once the whole layout is accepted. The entered PIN text
            // is kept as it is.
            m_bPinPadMode = pinPad;
            m_bHideInput = false;
            foreach (WidgetInfo info in widgets)
            {
                CreateWidget(info);
            }
        }

        private static WidgetInfo ToWidgetInfo(XmlElement element, bool pinPad)
        {
            WidgetInfo info = new WidgetInfo();
            // byte.Parse throws for IDs above 255. Enum names are matched without regard to case.
            info.WidgetID = byte.Parse(element.GetAttribute(WidgetLayoutSchema.ID));
            info.WidgetType = (WidgetType)Enum.Parse(typeof(WidgetType), element.GetAttribute(WidgetLayoutSchema.Type), true);
            if (element.HasAttribute(WidgetLayoutSchema.FontName))
            {
                info.FontID = (byte)(FontID)Enum.Parse(typeof(FontID), element.GetAttribute(WidgetLayoutSchema.FontName), true);
            }
            // A widget without color attributes gets black text on white.
            info.BgColor = ToLCDColor(element, WidgetLayoutSchema.BGColor, Color.White);
            info.FgColor = ToLCDColor(element, WidgetLayoutSchema.FGColor, Color.Black);
            info.Width = ToInt16(element, WidgetLayoutSchema.Width);
            info.Height = ToInt16(element, WidgetLayoutSchema.Height);
            info.Left = ToInt16(element, WidgetLayoutSchema.X);
            info.Top = ToInt16(element, WidgetLayoutSchema.Y);
            if (element.HasAttribute(WidgetLayoutSchema.Effect))
            {
                info.Effect = (WidgetEffect)Enum.Parse(typeof(WidgetEffect), element.GetAttribute(WidgetLayoutSchema.Effect), true);
            }
            if (element.HasAttribute(WidgetLayoutSchema.GrpID))
            {
                info.GroupID = byte.Parse(element.GetAttribute(WidgetLayoutSchema.GrpID));
            }
            if (element.HasAttribute(WidgetLayoutSchema.Text))
            {
                info.Text = element.GetAttribute(WidgetLayoutSchema.Text);
            }
            else if (pinPad)
            {
                // Only the four function keys get a default caption, so a digit key without Text
                // gets a null Text.
                info.Text = PinPadCaption((PinPadControls)info.WidgetID);
            }
            return info;
        }

        /// <summary>
        /// The schema's unsignedShort taken as the Int16 of WidgetInfo; values above 32767 turn
        /// negative and fail the range checks.
        /// </summary>
        private static Int16 ToInt16(XmlElement element, string name)
        {
            // A missing attribute gives 0, and "40000" becomes -25536 through the unchecked cast.
            return element.HasAttribute(name) ? unchecked((Int16)UInt16.Parse(element.GetAttribute(name))) : (Int16)0;
        }

        /// <summary>
        /// A color attribute is an HTML color: a name or #RRGGBB.
        /// </summary>
        private static LCDColor ToLCDColor(XmlElement element, string name, Color missing)
        {
            // "#FF0000" gives R 255, G 0, B 0 with alpha 255, and named colors such as "Red" also
            // work.
            Color c = element.HasAttribute(name) ? ColorTranslator.FromHtml(element.GetAttribute(name)) : missing;
            LCDColor color = new LCDColor();
            color.Alpha = c.A;
            color.Red = c.R;
            color.Green = c.G;
            color.Blue = c.B;
            return color;
        }

        private static string PinPadCaption(PinPadControls control)
        {
            switch (control)
            {
                case PinPadControls.FUN_BACKSPACE:
                    return PinPadConstants.BACKSPACE_BUTTON_DEFAULTTEXT;
                case PinPadControls.FUN_OK:
                    return PinPadConstants.OK_BUTTON_DEFAULTTEXT;
                case PinPadControls.FUN_CANCEL:
                    return PinPadConstants.CANCEL_BUTTON_DEFAULTTEXT;
                case PinPadControls.FUN_SEC:
                    return PinPadConstants.SEC_CHECKBOX_DEFAULTTEXT;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A PIN pad key event: digits and backspace edit the entered text, shown in the CONTENT
        /// widget (as stars while the hide-input checkbox is checked). OK answers the entered text
        /// followed by "_K", Cancel answers "CANCEL".
        /// </summary>
        private void PinPadEvent(byte widgetID, EventCode eventCode)
        {
            PinPadControls control = (PinPadControls)widgetID;
            // Checking or unchecking the FUN_SEC box only flips the masking, then falls through to
            // redraw the content in the new form.
            if (control == PinPadControls.FUN_SEC && (eventCode == EventCode.CHECKED || eventCode == EventCode.UNCHECKED))
            {
                m_bHideInput = (eventCode == EventCode.CHECKED);
            }
            else if (eventCode != EventCode.CLICKED)
            {
                // Any other event that is not a click, on any key, is ignored.
                return;
            }
            else if (widgetID >= (byte)PinPadControls.NUM_1 && widgetID <= (byte)PinPadControls.NUM_0)
            {
                // The digit is the key's ID modulo 10, so for example an ID of 13 would give '3'.
                m_strPinPadText += (char)('0' + widgetID % 10);
            }
            else if (control == PinPadControls.FUN_BACKSPACE)
            {
                // A backspace on empty text changes nothing but still redraws the content.
                if (m_strPinPadText.Length > 0)
                {
                    m_strPinPadText = m_strPinPadText.Substring(0, m_strPinPadText.Length - 1);
                }
            }
            else if (control == PinPadControls.FUN_OK || control == PinPadControls.FUN_CANCEL)
            {
                // The answer replaces the entered text. The mode is turned off so later
                // notifications skip this method, and the waiting DisplayPinPad is released; the
                // display is not redrawn.
                m_strPinPadText = (control == PinPadControls.FUN_OK) ? m_strPinPadText + "_K" : "CANCEL";
                m_bPinPadMode = false;
                m_ePinPad.Set();
                return;
            }
            else
            {
                return;
            }
            // Reached after a digit, a backspace or a FUN_SEC change, and redraws the CONTENT
            // widget.
            SetWidgetText((byte)PinPadControls.CONTENT, m_bHideInput ? new string('*', m_strPinPadText.Length) : m_strPinPadText);
        }
        #endregion

        #region Input reports
        private void RaiseNotification(byte widgetID, EventType widgetType, EventCode eventCode, byte[] data)
        {
            // Each delegate is copied to a local before the null test, so a handler removed on
            // another thread in between cannot cause a NullReferenceException.
            EventDataDelegate notification = NotificationDataEvent;
            if (notification != null)
            {
                notification(widgetID, widgetType, eventCode, data);
            }
            WEventDataDelegate wgtEvent = WgtEvent;
            if (wgtEvent != null)
            {
                wgtEvent(widgetID, widgetType, eventCode);
            }
        }

        /// <summary>
        /// Raw reports still go to USBInDataReportEvent. Pen reports signal the screen saver's
        /// traffic and become SignatureDataEvent, or calibration samples while calibrating;
        /// notification reports raise NotificationDataEvent and WgtEvent, and drive the PIN pad.
        /// </summary>
        internal override void InformInReport(byte[] rept)
        {
            // The base class sees every report first, before this class decodes it.
            base.InformInReport(rept);

            // The first byte is the report ID; any ID other than pen or notification gets only the
            // base class's handling.
            if (rept[0] == (byte)INPUT_REPORT_ID.PEN_DATA_RPT_ID)
            {
                ePadInk.DATA_REPORT pen = (ePadInk.DATA_REPORT)Helper.RawDataToObject(ref rept, typeof(ePadInk.DATA_REPORT));
                // Every pen report tells the screen saver about the traffic, whether or not anyone
                // receives the sample.
                m_screenSaver.SignalTraffic();
                // A local copy keeps the calibration that was seen here, even if CancelCalibration
                // clears the field at the same time.
                Calibration cal = m_calibration;
                if (cal != null)
                {
                    CalibrationSample(cal, pen.absX, pen.absY, pen.pressure);
                }
                else if (SignatureDataEvent != null)
                {
                    SignatureDataEvent(pen.absX, pen.absY, pen.pressure, pen.sampleID);
                }
            }
            else if (rept[0] == (byte)INPUT_REPORT_ID.NOTIFICATION_RPT_ID)
            {
                NotificationReport note = (NotificationReport)Helper.RawDataToObject(ref rept, typeof(NotificationReport));
                // The data bytes follow the fixed fields, from offset 5.
                byte[] data = new byte[Math.Min((int)note.dataLength, Const.MAX_EVENTDATA_LENGTH)];
                Array.Copy(rept, 5, data, 0, data.Length);
                EventCode eventCode = (EventCode)note.eventCode;

                RaiseNotification(note.widgetID, (EventType)note.widgetType, eventCode, data);
                // The PIN pad sees the key only after the notification handlers have run, and only
                // while the mode is set.
                if (m_bPinPadMode)
                {
                    PinPadEvent(note.widgetID, eventCode);
                }
            }
        }
        #endregion
    }
}
