/*
 * Byte layouts and codes for the USB reports exchanged with the pad. Most report structs put a
 * report ID at byte 0 and a payload struct at byte 1, and end with a private byte whose
 * FieldOffset marks the report's last byte. Variable data such as text, pixels, passwords or font
 * names goes into the bytes after the declared fields. Const gives the sizes and limits; the enums
 * give report IDs, commands, file usages and event codes, several of which match public ePadVision
 * enums by value.
 */
using System;
using System.Runtime.InteropServices;

using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision;

namespace Garvoria.ePad
{
    namespace ePadVision
    {
        namespace ePadVisionUSB_IO
        {
            [ComVisible(false)]
            internal struct Const
            {
                public const ushort PID = 0x0038;
                public const ushort ENCRYPTION_SIZE = 16;
                public const int USB_RPT_DELAY = 50; //50ms
                /// <summary>
                /// Notification data occupies bytes 5 to 14 of NotificationReport, so 10 is its
                /// maximum.
                /// </summary>
                public const int MAX_EVENTDATA_LENGTH = 10;
                /// <summary>
                /// One ID byte plus 16 payload bytes; every struct whose end byte sits at
                /// DATA_RPT_SIZE - 1 covers offsets 0 to 16.
                /// </summary>
                public const int DATA_RPT_SIZE = 17;
                public const int SYSCAL_RPT_SIZE = 17;
                /// <summary>
                /// 480 RGB565 pixels at 2 bytes each fill exactly MAX_REPORT_DATA_SIZE, 960 bytes,
                /// in one ImageDataReport.
                /// </summary>
                public const int MAX_PIXEL_NUM_IN_IMAGE_DATA = 480;
                public const int MAX_REPORT_DATA_SIZE = 960;
                /// <summary>
                /// Widget IDs run 1 to 200 inclusive, so 0 is outside the range.
                /// </summary>
                public const int MAX_WIDGET_ID = 200;
                public const int MIN_WIDGET_ID = 1;
                /// <summary>
                /// Widths range 40 to 480 and heights 20 to 272 pixels.
                /// </summary>
                public const int MAX_WIDGET_WIDTH = 480;
                public const int MIN_WIDGET_WIDTH = 40;
                public const int MAX_WIDGET_HEIGHT = 272;
                public const int MIN_WIDGET_HEIGHT = 20;
                /// <summary>
                /// Pen widths 1 to 10 fit the single byte InkRegionData.penWidth.
                /// </summary>
                public const int MIN_PEN_WIDTH = 1;
                public const int MAX_PEN_WIDTH = 10;
                public const int PING_INTERVAL_MS = 1500; //ms

                //screen saver
                public const int MAX_SS_IMAGES = 10;

                //serial number
                public const int SERIAL_NUM_LENGTH = 16;
                /// <summary>
                /// Sixteen characters long, the same as SERIAL_NUM_LENGTH.
                /// </summary>
                public const string SERIALNUMBER_GUID_PREFIX = "592883199f1f41b9";
              
            };

            /// <summary>
            /// The build number takes 4 bytes; in BuildInfoReport it lies at offsets 1 to 4,
            /// unaligned, which explicit layout permits.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct BuildInfo
            {
                [FieldOffset(0)]public uint  buildNo;
            };

            /// <summary>
            /// The standard 17-byte pattern: ID at 0, payload from 1, and _endType at 16 stretching
            /// the struct to DATA_RPT_SIZE. Bytes 5 to 15 carry no field and are zero in a
            /// default-initialized struct.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct BuildInfoReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public BuildInfo data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]byte _endType;
            };

            /// <summary>
            /// xPixels at offset 0 and rawData at offset 1.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct CharData
            {
                [FieldOffset(0)]public byte xPixels;
                [FieldOffset(1)]public byte rawData;
            };

            /// <summary>
            /// Shares bits 0x80 to 0x04 with the public DeviceDefaults, so FACTORYDEFAULT |
            /// BACKLIGHT = 0x88 reads here as bRestoreFactorySettings | bBackLight.
            /// bAllTunedSettings 0x02 has no public name, and DeviceDefaults.SCRSAVER 0x01 has none
            /// here.
            /// </summary>
            [Flags, ComVisible(false)]
            internal enum DEFAULT_BITS : byte{
                bRestoreFactorySettings = 0x80,
                bSysCal = 0x40,
                bReportRate = 0x20,
                bInkRegion = 0x10,
                bBackLight = 0x08,
                bDesktopColors = 0x04,
                bAllTunedSettings = 0x02
            };

            /// <summary>
            /// Bits for DesktopColorData.bits; 0x80 | 0x40 = 0xC0 sets both.
            /// </summary>
            [ComVisible(false)]
            internal enum DesktopColorBits : byte
            {
                bBgColor = 0x80,
                bMarkColor = 0x40
            };

            /// <summary>
            /// 12 bytes: a 4-byte point, 2-byte width and height, then a 4-byte color at offset 8;
            /// inside ClrScrnReport they fill offsets 1 to 12.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct ClrScrnInfo
            {
                [FieldOffset(0)]public LCD_Point startingPoint;
                [FieldOffset(4)]public UInt16 widthInPixels;
                [FieldOffset(6)]public UInt16 heightInPixels;
                [FieldOffset(8)]public LCD_Color color;
            }
           

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct ClrScrnReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public ClrScrnInfo data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]private byte _endType;
            };

            /// <summary>
            /// Values count up from CREATE_DONE = 1, so FONT_CHANGED is 16 and CREATE_FAILED is 150
            /// + 4 = 154, equal to EventCode 0x10 and 0x9A. Inserting a member in either run shifts
            /// every later value and breaks that match.
            /// </summary>
            [ComVisible(false)]
            internal enum Event_Code : byte
            {
                CREATE_DONE = 1,
                DELETE_DONE,
                CHECKED,
                UNCHECKED,
                CLICKED,
                RELOCATE_DONE,
                RESIZE_DONE,
                ENABLED,
                DISABLED,
                SHOW,
                HIDE,
                TEXT_DONE,
                BKCOLOR_CHANGED,
                FGCOLOR_CHANGED,
                EFFECT_CHANGED,
                FONT_CHANGED,

                INVALID_ID = 150,
                INVALID_TYPE,
                INVALID_REQUEST,
                INVALID_FONT,
                CREATE_FAILED,

                USERINPUT = 200,
                USERINPUT_CANCELED,

                INTERNAL_ERROR = 255
            };

            /// <summary>
            /// Each image read code is its write code plus 0x10: CB_IMAGE_WRITE 0x02 pairs with
            /// CB_IMAGE_READ 0x12. Font operations take 0x20 to 0x24.
            /// </summary>
            [ComVisible(false)]
            internal enum FILE_USAGE : byte
            {
                //file write operation - start from 0
                BK_IMAGE_WRITE = 0x00,
                SS_IMAGE = 0x01,
                CB_IMAGE_WRITE = 0x02,

                //file read operation - start from 16
                BK_IMAGE_READ = 0x10,
                SS_IMAGE_READ = 0x11,
                CB_IMAGE_READ = 0x12,
                FONT_SIF_READ = 0x20,
                FONT_SIF_WRITE = 0x21,
                FONT_SIF_DELETE = 0x22,
                FONT_SIF_CREATE = 0x23,
                FONT_SIF_RAM = 0x24
            };

            /// <summary>
            /// Value for FSOpData.opCode.
            /// </summary>
            [ComVisible(false)]
            internal enum FS_OP_CODE : byte
            {
                fsGetInfo = 0x00,
                fsRest = 0x01
            };

            /// <summary>
            /// 9 bytes: opCode at 0 and two UInt32 sizes at 1 and 5, odd offsets that explicit
            /// layout permits.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct FSOpData
            {
                [FieldOffset(0)]public byte opCode;
                [FieldOffset(1)]public UInt32 availableSpace;
                [FieldOffset(5)]public UInt32 TotalSpace;
            };

            /// <summary>
            /// imageGUID is declared as one byte but marks the first of 16 GUID bytes at offsets 10
            /// to 25; inside FileInfoReport they fill offsets 11 to 26, within its last byte at 39.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct FileInfo
            {
                [FieldOffset(0)]public byte fileUsage;
                [FieldOffset(1)]public byte fileIndex;
                [FieldOffset(2)]public LCD_Point orgPoint;
                [FieldOffset(6)]public UInt16 width;
                [FieldOffset(8)]public UInt16 height;
                [FieldOffset(10)]public byte imageGUID;
            }

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct FSOpReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public FSOpData data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]public byte _endByte;
            };

            /// <summary>
            /// One byte of DEFAULT_BITS flags, at report offset 1.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct DefaultsData
            {
                [FieldOffset(0)]public DEFAULT_BITS bits;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct DefaultsReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public DefaultsData data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]public byte _endByte;
            };

            /// <summary>
            /// bits picks the colors through DesktopColorBits; the two 4-byte colors sit at 1 and
            /// 5, report offsets 2 to 9.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct DesktopColorData
            {
                [FieldOffset(0)]public DesktopColorBits bits;
                [FieldOffset(1)]public LCD_Color bgColor;
                [FieldOffset(5)]public LCD_Color markColor;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct DesktopColorReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public DesktopColorData data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]private byte _endType;
            };

            /// <summary>
            /// The marked bytes at 0 and 31 make the struct span 32 bytes.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct CustomizedBKImageGUID
            {
                //Image GUID Spec (Length = 32)
                //reserved(15) +
                //file usage(1) + file index(1) +
                //Pixel X(4) + Pixel Y(4) +
                //width(2) + height(2) +
                //MAC(16) +
                //FF(1)
                [FieldOffset(0)]public byte imageGUID;
                [FieldOffset(31)]public byte lastByte;
            };

            //report CustomizedBKImageGUIDReport
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct CustomizedBKImageGUIDReport
            {
                /// <summary>
                /// The 32 GUID bytes fill report offsets 1 to 32, and _endByte at 48 extends the
                /// report to 49 bytes.
                /// </summary>
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public CustomizedBKImageGUID data;

                [FieldOffset(48)]public byte _endByte;
            };

            /// <summary>
            /// Feature report IDs that have no number written out in the callers. The numbers
            /// written out there (7, 19, 30, 31, 0x24, 0x25, 0x26, 0x29, 0x2a, 0x2b) are not
            /// reused here.
            /// </summary>
            [ComVisible(false)]
            internal enum OUTPUT_REPORT_ID : byte
            {
                /// <summary>
                /// Each value is the byte written into a report's reportID at offset 0.
                /// </summary>
                BUILD_INFO_RPT_ID = 0x03,
                SERIAL_NUMBER_RPT_ID = 0x04,
                PAD_INFO_RPT_ID = 0x05,
                MODE_RPT_ID = 0x06,
                INK_REGION_RPT_ID = 0x08,
                DESKTOP_COLOR_RPT_ID = 0x09,
                BACKLIGHT_RPT_ID = 0x0A,
                REPORT_RATE_RPT_ID = 0x0B,
                CLEAR_SCREEN_RPT_ID = 0x0C,
                DEFAULTS_RPT_ID = 0x0D,
                SAVE_SETTINGS_RPT_ID = 0x0E,
                RESET_RPT_ID = 0x0F,
                REBOOT_RPT_ID = 0x10,
                FW_UPGRADE_RPT_ID = 0x11,
                IMAGE_DATA_RPT_ID = 0x12,
                FLASH_INFO_RPT_ID = 0x14,
                RAM_INFO_RPT_ID = 0x15,
                LCD_PICTURE_ENABLE_INFORMATION_RPT_ID = 0x16,
                LCD_CUSTOMIZED_BACKGROUND_INFORMATION_RPT_ID = 0x17,
                LCD_CUSTOMIZED_BACKGROUND_ENABLE_INFORMATION_RPT_ID = 0x18,
                SS_RESULT_INFORMATION_RPT_ID = 0x1A,
                SCREEN_SAVER_RPT_ID = 0x1B,
                WIDGET_COMMAND_RPT_ID = 0x1C
            };

            [ComVisible(false)]
            internal enum SCREEN_REPORT_ID : byte
            {
                /// <summary>
                /// Same value as SCREEN_SAVER_RPT_ID, 0x1B, so changing that member changes this
                /// one.
                /// </summary>
                SCREEN_REPORTRT_ID = OUTPUT_REPORT_ID.SCREEN_SAVER_RPT_ID
            };

            /// <summary>
            /// Input report IDs: pen samples and widget or calibration notifications.
            /// </summary>
            [ComVisible(false)]
            internal enum INPUT_REPORT_ID : byte
            {
                /// <summary>
                /// 0x01 and 0x02 differ from every OUTPUT_REPORT_ID value.
                /// </summary>
                PEN_DATA_RPT_ID = 0x01,
                NOTIFICATION_RPT_ID = 0x02
            };

            [ComVisible(false)]
            internal enum Mode_Code : byte
            {
                MODE_NORMAL = 0x00,
                MODE_CALIBRATION = 0x01
            };

            [ComVisible(false)]
            internal enum GraphicType : byte
            {
                CAL_PROMPT_TEXT = 0x01,
                CAL_POINT = 0x02
            };

            [ComVisible(false)]
            internal enum SS_TRANSTYPE : byte
            {
                SS_TRANSFER_PARAMETER = 0x01,
                SS_CLEARIMAGE = 0x02,
                SS_FINISH = 0x03,
                SS_PAUSE = 0x04,
                SS_RESUME = 0x05,
                SS_IMG_PREVIEW = 0x06,
                SS_BEGINSS_OPERATION = 0x07
            };

            [ComVisible(false)]
            internal enum SS_TRANSRESULT : byte
            {
                TRANSTART = 0x01,
                TRANSEND = 0x02
            };

            /// <summary>
            /// Commands of WIDGET_COMMAND_RPT_ID; widgets are created and given text by reports 30
            /// and 31.
            /// </summary>
            [ComVisible(false)]
            internal enum WIDGET_COMMAND : byte
            {
                /// <summary>
                /// The command sits in WidgetCommandData.command; bValue and position are that
                /// struct's only argument fields.
                /// </summary>
                DELETE = 0x01,
                ENABLE = 0x02,
                SHOW = 0x03,
                MOVE = 0x04,
                CHECK = 0x05,
                REMOVE_ALL = 0x06
            };

            /// <summary>
            /// Unsigned, unlike the public LCDPoint's int fields and LCDPixelRange's Int16 fields.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct LCD_Point
            {
                [FieldOffset(0)]public UInt16 x;
                [FieldOffset(2)]public UInt16 y;
            };

            /// <summary>
            /// Alpha comes last here, unlike the public LCDColor's field order.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct LCD_Color
            {
                [FieldOffset(0)]public byte red;
                [FieldOffset(1)]public byte green;
                [FieldOffset(2)]public byte blue;
                [FieldOffset(3)]public byte alpha;
            };

            /// <summary>
            /// One byte at report offset 1; OneByteReport's offsets 2 to 15 carry no field.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct OneByteData
            {
                [FieldOffset(0)]public byte bResult;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct OneByteReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public OneByteData data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]private byte _endType;
            };

            /// <summary>
            /// Pen ranges, signing area in hundredths of an inch, LCD size in pixels and the time
            /// stamp unit in milliseconds.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct PadInfoData
            {
                /// <summary>
                /// 15 bytes, filling PadInfoReport offsets 1 to 15 right before _endType at 16.
                /// Example: widthInch100 = 450 means 4.50 inches.
                /// </summary>
                [FieldOffset(0)]public UInt16 xMax;
                [FieldOffset(2)]public UInt16 yMax;
                [FieldOffset(4)]public UInt16 pMax;
                [FieldOffset(6)]public UInt16 widthInch100;
                [FieldOffset(8)]public UInt16 heightInch100;
                [FieldOffset(10)]public UInt16 xPixels;
                [FieldOffset(12)]public UInt16 yPixels;
                [FieldOffset(14)]public byte timeStampUnit;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct PadInfoReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public PadInfoData data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]private byte _endType;
            };

            /// <summary>
            /// flags: 0x01 enabled, 0x02 show ink trails, 0x04 transform.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct InkRegionData
            {
                /// <summary>
                /// Example: enabled with ink trails shown gives flags 0x03. The 15 bytes fill
                /// report offsets 1 to 15; penWidth and inkTrailsTimeout are single bytes, so
                /// values above 255 from InkRegion's Int16 fields don't fit.
                /// </summary>
                [FieldOffset(0)]public byte flags;
                [FieldOffset(1)]public LCD_Point topLeft;
                [FieldOffset(5)]public UInt16 width;
                [FieldOffset(7)]public UInt16 height;
                [FieldOffset(9)]public LCD_Color penColor;
                [FieldOffset(13)]public byte penWidth;
                [FieldOffset(14)]public byte inkTrailsTimeout;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct InkRegionReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public InkRegionData data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]private byte _endType;
            };

            /// <summary>
            /// The password bytes follow from byte 2, up to ENCRYPTION_SIZE of them.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct FWUpgradeReport
            {
                /// <summary>
                /// The report spans 18 bytes: ID, bOn, then password bytes at offsets 2 to 17, the
                /// last in _endType's slot.
                /// </summary>
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public byte bOn;

                [FieldOffset(2 + Const.ENCRYPTION_SIZE - 1)]private byte _endType;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct SysCalGain
            {
                [FieldOffset(0)]public UInt16 sGainNumerator;
                [FieldOffset(2)]public UInt16 sGainDivisor;
            };

            /// <summary>
            /// 12 bytes: two UInt16 offsets and two 4-byte gains, report offsets 1 to 12.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct SysCalData
            {
                [FieldOffset(0)]public UInt16 sITOxOffset_inITOunits;
                [FieldOffset(2)]public UInt16 sITOyOffset_inITOunits;
                [FieldOffset(4)]public SysCalGain xGain;
                [FieldOffset(8)]public SysCalGain yGain;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct SysCalReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public SysCalData data;

                /// <summary>
                /// SYSCAL_RPT_SIZE is 17, like DATA_RPT_SIZE, so this end byte also sits at 16.
                /// </summary>
                [FieldOffset(Const.SYSCAL_RPT_SIZE - 1)]private byte _endType;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct GraphicData
            {
                /// <summary>
                /// type and DrawMode land at report offsets 1 and 2, just before the drawing
                /// payload.
                /// </summary>
                [FieldOffset(0)]public GraphicType type;
                [FieldOffset(1)]public byte DrawMode;
            };

            /// <summary>
            /// The drawing payload follows from byte 3; 64 bytes leave room for the calibration
            /// prompt text from byte 12.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct GraphicReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public GraphicData data;

                [FieldOffset(63)]private byte _endType;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct SSTransferData
            {
                /// <summary>
                /// 13 bytes at report offsets 1 to 13; nImage and timeOut are UInt32 and interval
                /// UInt16.
                /// </summary>
                [FieldOffset(0)]public byte transferType;
                [FieldOffset(1)]public UInt32 nImage;
                [FieldOffset(5)]public UInt32 timeOut;
                [FieldOffset(9)]public UInt16 interval;
                [FieldOffset(11)]public byte enabled;
                [FieldOffset(12)]public byte bStandAlone;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct SSTransferRpt
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public SSTransferData data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]private byte _endType;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct WidgetData
            {
                /// <summary>
                /// 22 bytes, report offsets 1 to 22; WidgetReport text starts at 25, so offsets 23
                /// and 24 carry no field. Unlike WidgetInfo, Top and Left become one orgPoint,
                /// width precedes height, and encodeIndex is added.
                /// </summary>
                [FieldOffset(0)]public byte widgetID;
                [FieldOffset(1)]public WidgetType widgetType;
                [FieldOffset(2)]public byte fontID;
                [FieldOffset(3)]public LCD_Color bgColor;
                [FieldOffset(7)]public LCD_Color fgColor;
                [FieldOffset(11)]public LCD_Point orgPoint;
                [FieldOffset(15)]public UInt16 width;
                [FieldOffset(17)]public UInt16 height;
                [FieldOffset(19)]public byte effect;
                [FieldOffset(20)]public byte groupID;
                /// <summary>
                /// 0 for ASCII text, 1 for UTF-8.
                /// </summary>
                [FieldOffset(21)]public byte encodeIndex;
            };

            /// <summary>
            /// The widget text follows from byte 25, up to MAX_REPORT_DATA_SIZE bytes.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct WidgetReport
            {
                /// <summary>
                /// End byte at 984 gives 985 bytes: 25 header bytes plus 960 text bytes.
                /// </summary>
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public WidgetData data;

                [FieldOffset(25 + Const.MAX_REPORT_DATA_SIZE - 1)]private byte _endType;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct WidgetTextData
            {
                /// <summary>
                /// wID and dataType fill report offsets 1 and 2.
                /// </summary>
                [FieldOffset(0)]public byte wID;
                /// <summary>
                /// 0 for ASCII text, 1 for UTF-8, as WidgetData.encodeIndex.
                /// </summary>
                [FieldOffset(1)]public byte dataType;
            };

            /// <summary>
            /// The text follows from byte 3, up to MAX_REPORT_DATA_SIZE bytes.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct WidgetTextReport
            {
                /// <summary>
                /// End byte at 962 gives 963 bytes: 3 header bytes plus 960 text bytes.
                /// </summary>
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public WidgetTextData data;

                [FieldOffset(3 + Const.MAX_REPORT_DATA_SIZE - 1)]private byte _endType;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct WidgetCommandData
            {
                /// <summary>
                /// 7 bytes at report offsets 1 to 7; position starts at 3.
                /// </summary>
                [FieldOffset(0)]public byte widgetID;
                [FieldOffset(1)]public WIDGET_COMMAND command;
                [FieldOffset(2)]public byte bValue;
                [FieldOffset(3)]public LCD_Point position;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct WidgetCommandReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public WidgetCommandData data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]private byte _endType;
            };

            /// <summary>
            /// Input report for widget and calibration notifications.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct NotificationReport
            {
                /// <summary>
                /// 15 bytes in all: 5 header bytes and 10 data bytes. A dataLength above
                /// MAX_EVENTDATA_LENGTH would reach past offset 14, outside the struct. widgetType
                /// uses the EventType byte values.
                /// </summary>
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public byte widgetID;
                [FieldOffset(2)]public byte widgetType;
                [FieldOffset(3)]public Event_Code eventCode;
                /// <summary>
                /// The event data bytes follow from byte 5, up to MAX_EVENTDATA_LENGTH of them.
                /// </summary>
                [FieldOffset(4)]public byte dataLength;

                [FieldOffset(5 + Const.MAX_EVENTDATA_LENGTH - 1)]private byte _endType;
            };

            /// <summary>
            /// One run of RGB565 pixels, at most MAX_PIXEL_NUM_IN_IMAGE_DATA, drawn from orgPoint
            /// to the right; the pixel bytes follow from byte 7.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct ImageDataReport
            {
                /// <summary>
                /// 967 bytes: 7 header bytes plus 960 pixel bytes. Example: a full run sets nPixels
                /// = 480 and fills offsets 7 to 966.
                /// </summary>
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public LCD_Point orgPoint;
                [FieldOffset(5)]public UInt16 nPixels;

                [FieldOffset(7 + Const.MAX_REPORT_DATA_SIZE - 1)]private byte _endType;
            };

            /// <summary>
            /// Opens an image file on the pad (report 0x29, as FontFileInfo opens a font file);
            /// the 16 image GUID bytes start at FileInfo.imageGUID.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct FileInfoReport
            {
                /// <summary>
                /// Spans 40 bytes, offsets 0 to 39.
                /// </summary>
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public FileInfo data;

                [FieldOffset(39)]private byte _endType;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct FontFileInfo
            {
                /// <summary>
                /// fileLength is a UInt32 at offset 1, fontId at 5 and fileNameLen at 6; _endType
                /// at 38 makes the struct 39 bytes.
                /// </summary>
                [FieldOffset(0)]public byte fileUsage;
                [FieldOffset(1)]public UInt32 fileLength;
                [FieldOffset(5)]public byte fontId;
                [FieldOffset(6)]public byte fileNameLen;
                /// <summary>
                /// The name bytes start here, up to 32 of them.
                /// </summary>
                [FieldOffset(38)]private byte _endType;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct OpenFontFileReport
            {
                /// <summary>
                /// No end byte of its own: the 39-byte FontFileInfo at offset 1 makes the report 40
                /// bytes.
                /// </summary>
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public FontFileInfo data;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct PurgeFontsReport
            {
                /// <summary>
                /// Only the ID byte is named; the report spans the standard 17 bytes.
                /// </summary>
                [FieldOffset(0)]public byte reportID;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]private byte _endType;
            };

            /// <summary>
            /// wDataBytes counts the data bytes that follow it, up to MAX_REPORT_DATA_SIZE.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct MaintenancePayload
            {
                /// <summary>
                /// No report ID: 962 bytes, a 2-byte count plus 960 data bytes. Example: wDataBytes
                /// = 100 uses offsets 2 to 101.
                /// </summary>
                [FieldOffset(0)]public UInt16 wDataBytes;

                [FieldOffset(2 + Const.MAX_REPORT_DATA_SIZE - 1)]private byte _endType;
            };

            /// <summary>
            /// fontSize is in the pad's byte order (SIFonts.SwapUInt).
            /// </summary>
            [StructLayout(LayoutKind.Explicit, Pack = 1), ComVisible(false)]
            internal unsafe struct FontsTable
            {
                /// <summary>
                /// Pack = 1 keeps the struct at 38 bytes rather than rounding up for the 4-byte
                /// int, matching the 38-byte stride in FontsInfoReport. The fixed buffer needs the
                /// unsafe modifier.
                /// </summary>
                [FieldOffset(0)]public byte fontId;
                [FieldOffset(1)]public byte fontNameLen;
                [FieldOffset(2)]public fixed byte fontName[32];
                [FieldOffset(34)]public int fontSize;
            };

            /// <summary>
            /// info[1] holds the number of entries in use; 25 FontsTable entries follow from info
            /// offset 4.
            /// </summary>
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal unsafe struct FontsInfoReport
            {
                [FieldOffset(0)]public byte reportID;
                /// <summary>
                /// info is 4 + 25 × 38 = 954 bytes; entry k starts at info[4 + 38k], so entry 24
                /// spans 916 to 953. A count above 25 would point past info.
                /// </summary>
                [FieldOffset(1)]public fixed byte info[4 + 25 * 38];
            };
        }
    }
}
