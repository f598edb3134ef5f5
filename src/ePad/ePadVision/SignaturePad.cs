/*
 * Exposes the pad's display and input settings, mostly by passing calls and properties through to
 * the shared ePadVision provider. The two enable flags and the customized background ID are read
 * and written directly as feature reports, with the report ID in byte 0 and the value after it.
 * Image calls decode the caller's bytes with Image.FromStream. The result goes to the provider
 * either to be drawn at once or to be stored as a background.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Management;
using System.Drawing;
using System.Drawing.Imaging;

using Garvoria.ePad;
using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision;
using Garvoria.ePad.ePadVision.ePadVisionUSB_IO;

namespace Garvoria.ePad.ePadVision
{
    // Summary:
    //     A implemented interface for obtaining the capability of controlling the brighteness
    //     backlight LED and reporting rate for eP650.
    [Guid("C3E289E8-57A4-4ce6-9B5B-C907F88258FE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SignaturePad : ISignaturePad
    { 
         /// <summary>
         /// Every call goes to this provider; it is null only when the private constructor is used.
         /// </summary>
         ePadVision m_provider;

        private SignaturePad()
        {
            m_provider = null;
        }

        public SignaturePad(ePadVision provider)
        {
            m_provider = provider;
        }

        #region ISignaturePad Members
        public DevicePadInfo PadInfo
        {
            get
            {
                return m_provider.PadInfo;
            }
        }

        public LCDPixels LCDPixels
        {
            get
            {
                return m_provider.LCDPixels;
            }
        }

        public InkRegion InkRegion
        {
            get
            {
                return m_provider.InkRegion;
            }
            set
            {
                // Pen width must lie between MIN_PEN_WIDTH and MAX_PEN_WIDTH inclusive. Otherwise
                // F_INVALIDVALUE is thrown and the provider is left unchanged.
                if (value.PenWidth > Const.MAX_PEN_WIDTH ||
                    value.PenWidth < Const.MIN_PEN_WIDTH)
                {
                    throw new ePadException(HERROR.F_INVALIDVALUE);
                }
                m_provider.InkRegion = value;
            }
        }
        
        /// <summary>
        /// Applies the same check and has the same effect as the InkRegion setter; this method only
        /// reads the ref argument.
        /// </summary>
        public void SetInkRegion(ref InkRegion ink)
        {
            if (ink.PenWidth > Const.MAX_PEN_WIDTH ||
                    ink.PenWidth < Const.MIN_PEN_WIDTH)
            {
                throw new ePadException(HERROR.F_INVALIDVALUE);
            }
            m_provider.InkRegion = ink;
        }

        public LCDColor BackgroundColor
        {
            get
            {
                return m_provider.BackgroundColor;
            }
            set
            {
                m_provider.BackgroundColor = value;
            }
        }

        public LCDColor WatermarkColor
        {
            get
            {
                return m_provider.WatermarkColor;
            }
            set
            {
                m_provider.WatermarkColor = value;
            }
        }

        public byte BacklightLevel
        {
            get
            {
                return m_provider.BacklightLevel;
            }
            set
            {
                m_provider.BacklightLevel = value; 
            }
        }

        public ReportRateIndicator RptRate
        {
            get
            {
                return m_provider.RptRate;
            }
            set
            {
                m_provider.RptRate = value;
            }
        }

        public bool EnableBackgroundImage
        {
            get
            {
                // Reads the background-picture enable report; any nonzero result byte counts as
                // enabled.
                OneByteReport fun_info = new OneByteReport();
                byte[] bytes = new byte[Marshal.SizeOf(fun_info)];
                bytes[0] = (byte)OUTPUT_REPORT_ID.LCD_PICTURE_ENABLE_INFORMATION_RPT_ID;
            
                m_provider.GetFeature(bytes);
                fun_info = (OneByteReport)Helper.RawDataToObject(ref bytes, typeof(OneByteReport));

                if (fun_info.data.bResult == 0)
                {
                    return false;
                }

                return true;
            }
            set
            {   
                OneByteReport fun_info = new OneByteReport();
                fun_info.reportID = (byte)OUTPUT_REPORT_ID.LCD_PICTURE_ENABLE_INFORMATION_RPT_ID;
                // Sends true as 1 and false as 0.
                fun_info.data.bResult = (byte)(value ? 1 : 0);
                byte[] bytes = Helper.ObjectToRawData(fun_info);
                m_provider.SetFeature(bytes);
            }
        }
        
        public void Refresh()
        {
            m_provider.Refresh();
        }

        public void DoCalibration()
        {
            m_provider.DoCalibration();
        }

        public void CancelCalibration()
        {
            m_provider.CancelCalibration();
        }

        public void DrawImage(LCDPixelRange range, byte[] imageData)
        {
            // Invalid image data surfaces as the imaging library's exception, not as an
            // ePadException.
            Image img = Image.FromStream(new MemoryStream(imageData));
	    	Point pos = new Point(range.X, range.Y);
	    	// The image is scaled to the range's width and height. It is then drawn at the range's
	    	// top-left corner with FROMTOP and no traffic event.
	    	Bitmap bmp = new Bitmap(range.Width, range.Height);
            Graphics delG = Graphics.FromImage(bmp);
            delG.DrawImage(img, 0, 0, bmp.Width, bmp.Height);
            delG.Flush();
            delG.Dispose();
            img.Dispose();
            m_provider.DrawBitmap(bmp, pos, ImageDisplayMode.FROMTOP, null);
            bmp.Dispose();
	    }

        public void SetBackgroundImage(LCDPixelRange range, byte[] imageData)
        {
            Image img = Image.FromStream(new MemoryStream(imageData));
            // Stored as a background (flag true) at index 0 with an empty Guid;
            // SetCustomizedBackgroundImage passes its own ID in that same argument.
            m_provider.WriteImageData(img, range.X, range.Y, range.Width, range.Height, true, 0, Guid.Empty);
            img.Dispose();
        }

        public Guid CustomizedBackgroundImageID
        {
            get
            {
                Guid retGUID;
                CustomizedBKImageGUIDReport fun_info = new CustomizedBKImageGUIDReport();
                byte[] bytes = new byte[Marshal.SizeOf(fun_info)];
                byte[] guidBytes = new byte[16];
                bytes[0] = (byte)OUTPUT_REPORT_ID.LCD_CUSTOMIZED_BACKGROUND_INFORMATION_RPT_ID;
                m_provider.GetFeature(bytes);
                // The 16 bytes after the report ID byte form the Guid. If building the Guid
                // throws, Guid.Empty is returned.
                for (int i = 0; i < guidBytes.Length; ++i)
                {
                    guidBytes[i] = bytes[i + 1];
                }
                try
                {
                    retGUID = new Guid(guidBytes);
                }
                catch (Exception)
                {
                    retGUID = Guid.Empty;
                }
                return retGUID;
            }
        }

        public bool EnableCustomizedBackgroundImage
        {
            get
            {
                // Any nonzero result byte counts as enabled.
                OneByteReport fun_info = new OneByteReport();
                byte[] bytes = new byte[Marshal.SizeOf(fun_info)];
                bytes[0] = (byte)OUTPUT_REPORT_ID.LCD_CUSTOMIZED_BACKGROUND_ENABLE_INFORMATION_RPT_ID;
                m_provider.GetFeature(bytes);
                fun_info = (OneByteReport)Helper.RawDataToObject(ref bytes, typeof(OneByteReport));

                if (fun_info.data.bResult == 0)
                {
                    return false;
                }

                return true;
            }
            set
            {
                OneByteReport fun_info = new OneByteReport();
                fun_info.reportID = (byte)OUTPUT_REPORT_ID.LCD_CUSTOMIZED_BACKGROUND_ENABLE_INFORMATION_RPT_ID;
                fun_info.data.bResult = (byte)(value ? 1 : 0);
                byte[] bytes = Helper.ObjectToRawData(fun_info);
                m_provider.SetFeature(bytes);
            }
        } 

        public void SetCustomizedBackgroundImage(Guid imageID, LCDPixelRange range, byte[] imageData)
        {
            // An empty ID is refused with F_INVALIDVALUE; SetBackgroundImage is the call that
            // sends an empty ID.
            if (imageID.Equals(Guid.Empty))
            {
                throw new ePadException(HERROR.F_INVALIDVALUE);
            }
            Image img = Image.FromStream(new MemoryStream(imageData));
            m_provider.WriteImageData(img, range.X, range.Y, range.Width, range.Height, true, 0, imageID);
            img.Dispose();
        }

        #endregion
    }
}
