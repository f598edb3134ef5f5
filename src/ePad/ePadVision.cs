/*
 * Public COM-facing types for a pad with an LCD. IWidgets places text, buttons, checkboxes and
 * radio buttons on the screen, ISignaturePad controls inking, colors, backlight, report rate,
 * images and calibration, IScreenSaver manages screen-saver images, and ISIFont with IFontList and
 * IFontEntry handles font files. IePadVision ties these together alongside the device members
 * IePadCore also declares. Widget and calibration results reach clients as EventType and EventCode
 * values through the delegates or IPadVisionEvent; most of those byte values match the internal
 * codes in ePadVisionUSB_IO.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;


using Garvoria.ePad.ePadCore;

namespace Garvoria.ePad
{
    namespace ePadVision
    {

        // 
        // Type definitions
        //
        public enum ExternalDevice : int { FLASH = 0x01, PSRAM = 0x02 };

		


        /// <summary>
        /// Bits combine for ResetDefaults, e.g. SYSCAL | BACKLIGHT = 0x48. The internal
        /// DEFAULT_BITS uses the same values from 0x80 to 0x04, but SCRSAVER 0x01 has no
        /// counterpart there and DEFAULT_BITS' 0x02 has none here.
        /// </summary>
        [Flags]
        public enum DeviceDefaults : byte
        {
            [Description("Factory default")]
            FACTORYDEFAULT = 0x80,

            [Description("Calibration")]
            SYSCAL = 0x40,

            [Description("Report rate")]
            RPTREATE = 0x20,

            [Description("Inking region")]
            INKREGION = 0x10,

            [Description("LCD backlight")]
            BACKLIGHT = 0x08,

            [Description("LCD background color and watermark color")]
            DESKTOPCOLORS = 0x04,

            [Description("Screen saver")]
            SCRSAVER = 0x01
        };

        /// <summary>
        /// int coordinates; the wire struct LCD_Point holds UInt16 values, so only 0 to 65535 fit
        /// there.
        /// </summary>
        public struct LCDPoint
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Alpha is declared first here, while the wire struct LCD_Color puts it last (red, green,
        /// blue, alpha at offsets 0 to 3), so colors have to be moved field by field, not as raw
        /// memory.
        /// </summary>
        public struct LCDColor
        {
            public byte Alpha;
            public byte Red;
            public byte Green;
            public byte Blue;
        }

        public struct LCDExtents
        {
            public double Width;
            public double Height;
        }

        public struct LCDPixels
        {
            public Int16 XPixels;
            public Int16 YPixels;
        }

        //
        // Widgets interface definition
        //
        [Guid("F551E8B4-071C-481a-827D-4740E8D21D77")]
        public interface IWidgets
        {

            /// <summary>
            /// WidgetInfo.WidgetID is a byte; the report layer's Const defines widget IDs 1 to 200
            /// and sizes from 40 by 20 up to 480 by 272 pixels.
            /// </summary>
            void CreateWidget(WidgetInfo wInfo);
            void DeleteWidget(byte widgetID);
            void SetWidgetText(byte widgetID, string text);
            void EnableWidget(byte widgetID, bool bEnable);
            void ShowWidget(byte widgetID, bool bShow);
            void MoveWidget(byte widgetID, Int16 xPos, Int16 yPos);
            void SetWidgetChecked(byte widgetID, bool check);
            void RemoveAllWidgets();
            void LoadWidgetLayout(string XMLDocument);
            /// <summary>
            /// output is an out string; DisplayPinPadEx takes the same inputs and adds an Int32
            /// result out parameter.
            /// </summary>
            void DisplayPinPad(string XMLData, int timeOut, out string output);
            void DisplayPinPadEx(string XMLData, int timeOut, out string output, out Int32 result);
			void UniCreateWidget(WidgetInfo info);
			void UniSetWidgetText(byte widgetID, string text); 
        }
       
        /// <summary>
        /// Enabled, ShowInkTrails and Transform map onto the InkRegionData flag bits 0x01, 0x02 and
        /// 0x04, so Enabled with Transform gives 0x05. PenWidth and InkTrailsTimeout are Int16 here
        /// but single bytes on the wire, and Const defines pen widths 1 to 10.
        /// </summary>
        public struct InkRegion
        {
            public bool Enabled;
            public bool ShowInkTrails;
            public bool Transform;
            public Int16 Height;
            public Int16 Width;
            public Int16 Top;
            public Int16 Left;
            public LCDColor PenColor;
            public Int16 PenWidth;
            public Int16 InkTrailsTimeout;
        }

        

        //
        // SignaturePad interface definition
        //
		public enum ReportRateIndicator
        {

            /// <summary>
            /// The values are single bits 0x01, 0x02 and 0x04, yet the enum has no [Flags]; each
            /// member names one rate.
            /// </summary>
            [Description("400 PPS")]
            RPT400PS = 0X01,

            [Description("200 PPS")]
            RPT200PS = 0X02,

            [Description("100 PPS")]
            RPT100PS = 0X04,
        }; 

		/// <summary>
		/// LCDPixels is both a property name and its type name, which C# permits. The image methods
		/// take a pixel rectangle and raw bytes; the wire struct ImageDataReport carries RGB565
		/// runs of up to 480 pixels, 960 bytes.
		/// </summary>
		[Guid("BBD3527E-F161-45cc-B499-C7C6AB791AC5")]
        public interface ISignaturePad
        {
            DevicePadInfo PadInfo { get; }
            LCDPixels LCDPixels { get; }
            InkRegion InkRegion { get; set; }
            LCDColor BackgroundColor { get; set; }
            LCDColor WatermarkColor { get; set; }

            byte BacklightLevel { get; set; }
            ReportRateIndicator RptRate { get; set; }
            bool EnableBackgroundImage { get; set; }
            void Refresh();
            /// <summary>
            /// Passed by ref, so the implementation can write back into the caller's struct, unlike
            /// the InkRegion setter.
            /// </summary>
            void SetInkRegion(ref InkRegion ink);
            /// <summary>
            /// EventType.CALIBRATION and the CAL_* EventCode values, 0x64 to 0x6C, name calibration
            /// outcomes and sample points.
            /// </summary>
            void DoCalibration();
            void CancelCalibration();
            void DrawImage(LCDPixelRange range, byte[] imageData);
            void SetBackgroundImage(LCDPixelRange range, byte[] imageData);

			Guid CustomizedBackgroundImageID { get; }
            bool EnableCustomizedBackgroundImage { get; set; }
            void SetCustomizedBackgroundImage(Guid imageID, LCDPixelRange range, byte[] imageData);

        }

		/// <summary>
		/// TEXT to RADIOBUTTON equal the WidgetType values, so a widget's type byte also serves as
		/// its event type. CALIBRATION 0x64 has no widget type and equals CAL_SUCCEED, the first
		/// calibration EventCode.
		/// </summary>
		public enum EventType : byte
		{
			[Description("Text")]
			TEXT = 0x03,

			[Description("Button")]
			BUTTON = 0x04,

			[Description("Checkbox")]
			CHECKBOX = 0x05,

			[Description("Radio button")]
			RADIOBUTTON = 0x06,

			CALIBRATION = 0x64
		};

        /// <summary>
        /// Text is a managed string; the wire struct WidgetData has no text field, and WidgetReport
        /// carries the text from byte 25 on.
        /// </summary>
        public struct WidgetInfo
        {
            public byte WidgetID;
            public WidgetType WidgetType;
            public byte FontID;
            public LCDColor BgColor;
            public LCDColor FgColor;
            public Int16 Height;
            public Int16 Width;
            public Int16 Top;
            public Int16 Left;
            public WidgetEffect Effect;
            public byte GroupID;

            public string Text;
        }
		/// <summary>
		/// Each member is cast from the EventType member, so changing an EventType value changes
		/// the widget type with it.
		/// </summary>
		public enum WidgetType : byte
		{
			[Description("Text")]
			TEXT = (byte)EventType.TEXT,

			[Description("Button")]
			BUTTON = (byte)EventType.BUTTON,

			[Description("Checkbox")]
			CHECKBOX = (byte)EventType.CHECKBOX,

			[Description("Radio button")]
			RADIOBUTTON = (byte)EventType.RADIOBUTTON,
		};

        /// <summary>
        /// THREED is 0, so a default-initialized WidgetInfo has the 3D effect.
        /// </summary>
        public enum WidgetEffect : byte
        {
			[Description("3D")]
			THREED = 0x00,

			[Description("Simple")]
            SIMPLE = 0x01,

			[Description("None")]
            NONE = 0x02
        }

        /// <summary>
        /// Values 0x01 to 0x10 and 0x96 to 0x9A match Event_Code byte for byte, although some names
        /// differ (MOVE_DONE against RELOCATE_DONE). 0x64 to 0x6C exist only here, while
        /// Event_Code's USERINPUT 200, USERINPUT_CANCELED 201 and INTERNAL_ERROR 255 have no name
        /// here, so casting such a byte to EventCode yields an unnamed value.
        /// </summary>
        public enum EventCode : byte
        {
			[Description("Create succeed")]
            CREATE_SUCCEED          = 0x01,

			[Description("Delete done")]
            DELETE_DONE             = 0x02,

			[Description("Checked")]
            CHECKED                 = 0x03,

			[Description("Unchecked")]
            UNCHECKED               = 0x04,

			[Description("Clicked")]
            CLICKED                 = 0x05,

			[Description("Move done")]
            MOVE_DONE               = 0x06,

			[Description("Resize done")]
            RESIZE_DONE             = 0x07,

			[Description("Enabled")]
            ENABLED                 = 0x08,

			[Description("Disabled")]
            DISABLED                = 0x09,

			[Description("Show")]
            SHOW                    = 0x0A,

			[Description("Hide")]
			HIDE                    = 0x0B,

			[Description("Change text done")]
            TEXT_DONE               = 0x0C,

			[Description("Background color changed")]
			BKCOLOR_CHANGED         = 0x0D,

            [Description("Forceground color changed")]
			FGCOLOR_CHANGED         = 0x0E,

			[Description("Appearance effect changed")]
			EFFECT_CHANGED          = 0x0F,

			[Description("Font changed")]
            FONT_CHANGED            = 0x10,

			[Description("Calibration succeed")]
			CAL_SUCCEED             = 0x64,

			[Description("Calibration canceled")]
			CAL_CANCEL              = 0x65,

			[Description("Invalid calibration cancel request")]
			CAL_CANCEL_INVALID      = 0x66,

			[Description("Calibration failed")]
			CAL_FAILED              = 0x67,

			[Description("Center point")]
			CAL_SAMPLE_POINT_CENTER = 0x68,

			[Description("Top point")]
			CAL_SAMPLE_POINT_TOP    = 0x69,

			[Description("Bottom point")]
			CAL_SAMPLE_POINT_BOTTOM = 0x6A,

			[Description("Left point")]
			CAL_SAMPLE_POINT_LEFT   = 0x6B,

			[Description("Right point")]
			CAL_SAMPLE_POINT_RIGHT  = 0x6C,

			[Description("Invalid ID")]
            INVALID_ID              = 0x96,

			[Description("Invalid type")]
            INVALID_TYPE            = 0x97,

			[Description("Invalid request")]
            INVALID_REQUEST         = 0x98,

			[Description("Invalid font ID")]
            INVALID_FONT            = 0x99,

			[Description("Create failed")]
            CREATE_FAILED           = 0x9A
        };




        /// <summary>
        /// Same parameters as IPadVisionEvent.NotificationDataEvent; the wire NotificationReport
        /// holds at most MAX_EVENTDATA_LENGTH, 10, data bytes.
        /// </summary>
        [ComVisible(false)]
        public delegate void EventDataDelegate(byte widgetID, EventType widgetType, EventCode eventCode, byte[] data);

        /// <summary>
        /// Matches IPadVisionEvent.WgtEvent: the notification without its data bytes.
        /// </summary>
        [ComVisible(false)]
        public delegate void WEventDataDelegate(byte widgetID, EventType widgetType, EventCode eventCode);

        /// <summary>
        /// Digits 1 to 9 use their own value and 0 uses 0x0A, so no member is 0 and
        /// default(PinPadControls) names nothing. Function keys, caption, content and image take
        /// 0x0B and 0x13 upward; OK is 40 and CANCEL 50.
        /// </summary>
        public enum PinPadControls : int
        {
            NUM_0 = 0x0a,
            NUM_1 = 0x01,
            NUM_2 = 0x02,
            NUM_3 = 0x03,
            NUM_4 = 0x04,
            NUM_5 = 0x05,
            NUM_6 = 0x06,
            NUM_7 = 0x07,
            NUM_8 = 0x08,
            NUM_9 = 0x09,
            FUN_BACKSPACE = 0x0B,
            FUN_SEC = 0x1E,
            FUN_OK = 0x28,
            FUN_CANCEL = 0x32,
            CAPTION = 0x13,
            CONTENT = 0x14,
            IMAGE = 0x3C
        }


        // 
        // ScreenSaver interface definition
        //
		[Guid("6991CE51-B9AF-4bba-B224-A4DB063336B5")]
        public interface IScreenSaver
        {
            /// <summary>
            /// TimeOut is Int32 and Interval Int16, while the wire SSTransferData carries them as
            /// UInt32 and UInt16, so negative values don't fit there; Const defines MAX_SS_IMAGES
            /// as 10.
            /// </summary>
            ImageDisplayMode DisplayMode { get; set; }
            Int32 TimeOut { get; set; }
            Int16 Interval { get; set; }
            bool Enabled { get; set; }

            Int32 ImageCount { get; }
            bool EnableStandAlone { get; set; }
            bool IsRunning { get; }

            Repository DefaultRepository { get; set; }

            /// <summary>
            /// index is Int32, but ImageCount is read-only, so images change only through AddImage
            /// and DeleteImage.
            /// </summary>
            void AddImage(Int32 index, byte[] imageData);
            void DeleteImage(Int32 index);
            void StoreSettings(Repository location);
            void Stop();
            void Resume();
            void Reset();
            void ImagePreview(Int32 index);
            void RetrieveSettings(Repository location);
        }
      
        /// <summary>
        /// Starts at 1, so default(ImageDisplayMode), 0, is not a named mode.
        /// </summary>
        public enum ImageDisplayMode : byte
        {
			[Description("Mosaic")]
			MOSAIC = 0x01,

			[Description("Top-Down")]
			FROMTOP = 0x02
        }
  

		/// <summary>
		/// Starts at 1, so 0 is neither DEVICE nor HOST; StoreSettings and RetrieveSettings take
		/// one of these, and DefaultRepository holds one.
		/// </summary>
		public enum Repository : byte
		{
			[Description("Device")]
			DEVICE = 0x01,

			[Description("Host")]
			HOST = 0x02
		};
      
        //
        //ePadVision interface definition
        //
		[Guid("C7C6B482-9F8A-4cfb-A8FD-668A60F3AAD9")]
		public interface IePadVision
		{
			/// <summary>
			/// These members repeat IePadCore's instead of deriving from it, so an IePadVision
			/// reference is not an IePadCore unless the implementing class declares both.
			/// </summary>
			Widgets Widgets { get; }
			ScreenSaver ScreenSaver { get; }
			SignaturePad SignaturePad { get; }

			void SaveSettings();
			/// <summary>
			/// flags may combine several DeviceDefaults bits.
			/// </summary>
			void ResetDefaults(DeviceDefaults flags);
			Int32 DeviceCount { get; }
			Int32 OpenedDeviceIndex { get; }
			string ProviderDescription { get; }
			string SerialNumber { get; }
			Guid SerialNumberGUID { get; }
			DevicePadInfo PadInfo { get; }
			DeviceFWInfo FWInfo { get; }
			DeviceSignatureDataRange SignatureDataRange { get; }

			void Open(byte deviceIndex);
			void Close();
			void Reset();
			void ShowConfigurationDialog();   
			/// <summary>
			/// FWUpgradeReport has room for 16 password bytes (ENCRYPTION_SIZE) after its on/off
			/// byte.
			/// </summary>
			void SetFWUpgrade(bool fOn, string password);
			void RebootDevice();
			void ReleaseMe();

			/// <summary>
			/// Int32 here, while FSOpData carries the available and total sizes as UInt32, so
			/// values above Int32.MaxValue don't fit.
			/// </summary>
			Int32 AvailableStorageSpace { get; }
			Int32 TotalFlashSpace { get; }
			Int32 AvailableRAMSpace { get; }
			Int32 TotalRAMSpace { get; }
			SIFonts SIFonts { get; }
		} 

        /// <summary>
        /// Signed 16-bit fields, whereas LCD_Point and ImageDataReport hold unsigned 16-bit values.
        /// </summary>
        public struct LCDPixelRange
        {
            public Int16 X;
            public Int16 Y;
            public Int16 Width;
            public Int16 Height;
        }

        //
        //SIFonts interface definition
        //
		[Guid("062C2ED8-59BD-4c66-8C47-6E508CCDCB2E")]
		public interface ISIFont
		{
			/// <summary>
			/// fontId is a raw byte; FontID names the built-in IDs 0 to 21 and the downloadable IDs
			/// 200 to 224. destination and source are plain bytes the interface doesn't restrict.
			/// </summary>
			void DownloadSIF(string SIFfile, byte fontId, byte destination);
			bool DeleteSIF(string SIFfile, byte source);
			bool CreateSIF(string SIFfile, byte fontId, byte source);
			/// <summary>
			/// These are properties despite their verb-like names, so each read may go to the
			/// device.
			/// </summary>
			FontList GetFontListFromFlash { get; }
			FontList GetFontListFromRAM { get; }
		}

        //
        // FontList (SIF Library) interface definition
        //

        [ComVisible(true), Guid("04DF38F3-3C23-485d-8C9A-C33759BD8D86")]
        public interface IFontList
        {
            /// <summary>
            /// Count and Get(indx) give indexed access; Add and Remove take the entry object
            /// itself.
            /// </summary>
            Int32 Count { get; }
            void Add(FontEntry obj);
            void Remove(FontEntry obj);
            FontEntry Get(Int32 indx);

        }

        //
        //FontEntry interface definition
        //

        [ComVisible(true), Guid("384E0D04-94EA-4d3b-B974-D4BCF312BBF0")]
        public interface IFontEntry
        {
            byte id { get; }
            string name { get; }
            Int32 size { get; }
        }

        /// <summary>
        /// SYS_FIRSTFONT_ID and SAN_R_13 are both 0, and SYS_LASTFONT_ID 0xE0 equals DOWNLOAD_224,
        /// so Enum.ToString on those values may return either name. Built-in IDs run 0 to 21,
        /// nothing is named from 22 to 199, and the 25 downloadable IDs run 200 to 224.
        /// </summary>
        public enum FontID : byte
        {
            [Description("Min font ID")]
            SYS_FIRSTFONT_ID = 0x0,

            [Description("San Serif 13")]
            SAN_R_13 = 0,

            [Description("Bold San Serif 13")]            
            SAN_B_13 = 1,

            [Description("San Serif 16")]
            SAN_R_16 = 2,

            [Description("Bold San Serif 16")]
            SAN_B_16 = 3,

            [Description("San Serif 20")]
            SAN_R_20 = 4,

            [Description("Bold San Serif 20")]
            SAN_B_20 = 5,

            [Description("San Serif 24")]
            SAN_R_24 = 6,

            [Description("Bold San Serif 24")]
            SAN_B_24 = 7,

            [Description("San Serif 32")]
            SAN_R_32 = 8,

            [Description("Bold San Serif 32")]
            SAN_B_32 = 9,

            [Description("Bold Monospaced 8")]
            MON_B_08 = 10,

            [Description("Bold Monospaced 9")]
            MON_B_09 = 11,

            [Description("Bold Monospaced 10")]
            MON_B_10 = 12,

            [Description("Bold Monospaced 12")]
            MON_B_12 = 13,

            [Description("Monospaced 13")]
            MON_R_13 = 14,

            [Description("Bold Monospaced 15")]
            MON_B_15 = 15,

            [Description("Bold Monospaced 16")]
            MON_B_16 = 16,

            [Description("Bold Monospaced 17")]
            MON_B_17 = 17,

            [Description("Blod Monospaced 18")]
            MON_B_18 = 18,

            [Description("Bold Monospaced 48")]
            MON_B_48 = 19,
            
            [Description("Bold comic 18")]
            COM_B_18 = 20,
            
            [Description("Bold comic 24")]
            COM_B_24 = 21,
            
            [Description("Downloadable Font 200")]
			DOWNLOAD_200 = 200,

			[Description("Downloadable Font 201")]
			DOWNLOAD_201 = 201,

			[Description("Downloadable Font 202")]
			DOWNLOAD_202 = 202,

			[Description("Downloadable Font 203")]
			DOWNLOAD_203 = 203,

			[Description("Downloadable Font 204")]
			DOWNLOAD_204 = 204,

			[Description("Downloadable Font 205")]
			DOWNLOAD_205 = 205,

			[Description("Downloadable Font 206")]
			DOWNLOAD_206 = 206,

			[Description("Downloadable Font 207")]
			DOWNLOAD_207 = 207,

			[Description("Downloadable Font 208")]
			DOWNLOAD_208 = 208,

			[Description("Downloadable Font 209")]
			DOWNLOAD_209 = 209,

			[Description("Downloadable Font 210")]
			DOWNLOAD_210 = 210,

			[Description("Downloadable Font 211")]
			DOWNLOAD_211 = 211,

			[Description("Downloadable Font 212")]
			DOWNLOAD_212 = 212,

			[Description("Downloadable Font 213")]
			DOWNLOAD_213 = 213,

			[Description("Downloadable Font 214")]
			DOWNLOAD_214 = 214,

			[Description("Downloadable Font 215")]
			DOWNLOAD_215 = 215,

			[Description("Downloadable Font 216")]
			DOWNLOAD_216 = 216,

			[Description("Downloadable Font 217")]
			DOWNLOAD_217 = 217,

			[Description("Downloadable Font 218")]
			DOWNLOAD_218 = 218,

			[Description("Downloadable Font 219")]
			DOWNLOAD_219 = 219,

			[Description("Downloadable Font 220")]
			DOWNLOAD_220 = 220,

			[Description("Downloadable Font 221")]
			DOWNLOAD_221 = 221,

			[Description("Downloadable Font 222")]
			DOWNLOAD_222 = 222,

			[Description("Downloadable Font 223")]
			DOWNLOAD_223 = 223,

			[Description("Downloadable Font 224")]
			DOWNLOAD_224 = 224,

            [Description("Max font ID")]
            SYS_LASTFONT_ID = 0xE0
        };
      

		/// <summary>
		/// Dispatch-only event interface: sinks bind by DispIds 1 to 3, so renumbering breaks
		/// existing clients. Its methods have the same parameters as SignatureDataDelegate,
		/// EventDataDelegate and WEventDataDelegate.
		/// </summary>
		[Guid("732CEF17-05C9-468b-A9D8-8C585E747330"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface IPadVisionEvent 
        {
            [DispId(1)]
            void SignatureDataEvent(Int32 xAxis, Int32 yAxis, Int32 pressure, Int32 timeStamp);

            [DispId(2)]
            void NotificationDataEvent(byte widgetID, EventType widgetType, EventCode eventCode, byte[] data);

            [DispId(3)]
            void WgtEvent(byte widgetID, EventType widgetType, EventCode eventCode);
            
        }


    } // end of namespace ePadVision
} // end of namespace Garvoria.ePad
