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
                /// <summary>
                /// The USB product ID the pad is matched on.
                /// </summary>
                public const ushort PID = 0x0038;
                public const ushort ENCRYPTION_SIZE = 16;
                /// <summary>
                /// A pause in milliseconds between USB reports. PING_INTERVAL_MS is also in
                /// milliseconds.
                /// </summary>
                public const int USB_RPT_DELAY = 50; //50ms
                public const int MAX_EVENTDATA_LENGTH = 10;
                /// <summary>
                /// Every fixed report struct below ends with a byte at offset DATA_RPT_SIZE - 1,
                /// which forces its explicit layout to exactly 17 bytes.
                /// </summary>
                public const int DATA_RPT_SIZE = 17;
                public const int SYSCAL_RPT_SIZE = 17;
                public const int MAX_PIXEL_NUM_IN_IMAGE_DATA = 480;
                /// <summary>
                /// Twice MAX_PIXEL_NUM_IN_IMAGE_DATA: 480 × 2 = 960.
                /// </summary>
                public const int MAX_REPORT_DATA_SIZE = 960;
                public const int MAX_WIDGET_ID = 200;
                public const int MIN_WIDGET_ID = 1;
                /// <summary>
                /// Widget width ranges from 40 to 480 and height from 20 to 272.
                /// </summary>
                public const int MAX_WIDGET_WIDTH = 480;
                public const int MIN_WIDGET_WIDTH = 40;
                public const int MAX_WIDGET_HEIGHT = 272;
                public const int MIN_WIDGET_HEIGHT = 20;
                public const int MIN_PEN_WIDTH = 1;
                public const int MAX_PEN_WIDTH = 10;
                public const int PING_INTERVAL_MS = 1500; //ms

                //screen saver
                public const int MAX_SS_IMAGES = 10;

                //serial number
                public const int SERIAL_NUM_LENGTH = 16;
                /// <summary>
                /// A fixed 16-character hex prefix, the same length as SERIAL_NUM_LENGTH.
                /// </summary>
                public const string SERIALNUMBER_GUID_PREFIX = "592883199f1f41b9";
              
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct BuildInfo
            {
                /// <summary>
                /// A 4-byte build number. Placed at offset 1 in BuildInfoReport, it is unaligned,
                /// which LayoutKind.Explicit allows.
                /// </summary>
                [FieldOffset(0)]public uint  buildNo;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct BuildInfoReport
            {
                [FieldOffset(0)]public byte reportID;
                /// <summary>
                /// Report payloads start after the 1-byte report ID at offset 0.
                /// </summary>
                [FieldOffset(1)]public BuildInfo data;

                /// <summary>
                /// Unused padding that fixes the marshalled size at 17 bytes. Removing it shrinks
                /// the struct to 5 bytes.
                /// </summary>
                [FieldOffset(Const.DATA_RPT_SIZE - 1)]byte _endType;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct CharData
            {
                /// <summary>
                /// One byte of pixel width followed by the raw glyph data byte.
                /// </summary>
                [FieldOffset(0)]public byte xPixels;
                [FieldOffset(1)]public byte rawData;
            };

            /// <summary>
            /// Bit values must match DeviceDefaults; 0x02 has no public counterpart.
            /// </summary>
            [Flags, ComVisible(false)]
            internal enum DEFAULT_BITS : byte{
                bRestoreFactorySettings = 0x80,
                bSysCal = 0x40,
                bReportRate = 0x20,
                bInkRegion = 0x10,
                bBackLigh = 0x08,
                bDesktopColors = 0x04,
                bAllTunedSettings = 0x02
            };

            [ComVisible(false)]
            internal enum DesktopColorBits : byte
            {
                /// <summary>
                /// Selects which of DesktopColorData's two colors the device should apply; both can
                /// be set.
                /// </summary>
                bBgColor = 0x80,
                bMarkColor = 0x40
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct ClrScrnInfo
            {
                /// <summary>
                /// LCD_Point takes 4 bytes, because the next field starts at offset 4. The color at
                /// offset 8 follows the two 2-byte sizes.
                /// </summary>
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

            [ComVisible(false)]
            internal enum Event_Code : byte
            {
                /// <summary>
                /// Sequential from 1, so CREATE_DONE through FONT_CHANGED is 1 to 16, matching
                /// EventCode 0x01 to 0x10. Inserting a member shifts every later value.
                /// </summary>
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

                /// <summary>
                /// 150 to 154 match EventCode 0x96 to 0x9A. The codes from 200 and 255 have no
                /// EventCode counterpart.
                /// </summary>
                INVALID_ID = 150,
                INVALID_TYPE,
                INVALID_REQUEST,
                INVALID_FONT,
                CREATE_FAILED,

                USERINPUT = 200,
                USERINPUT_CANCELED,

                INTERNAL_ERROR = 255
            };

            [ComVisible(false)]
            internal enum FILE_USAGE : byte
            {
                //file write operation - start from 0
                BK_IMAGE_WRITE = 0x00,
                /// <summary>
                /// Write usages are 0x00 to 0x02, image reads add 0x10 (0x10 to 0x12), and font
                /// operations occupy 0x20 to 0x24.
                /// </summary>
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

            [ComVisible(false)]
            internal enum FS_OP_CODE : byte
            {
                /// <summary>
                /// Op code values written into FSOpData.opCode.
                /// </summary>
                fsGetInfo = 0x00,
                fsRest = 0x01
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct FSOpData
            {
                [FieldOffset(0)]public byte opCode;
                /// <summary>
                /// Two UInt32 fields at offsets 1 and 5, so the data is 9 bytes and fits in the 16
                /// payload bytes of a 17-byte report.
                /// </summary>
                [FieldOffset(1)]public UInt32 availableSpace;
                [FieldOffset(5)]public UInt32 TotalSpace;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct FileInfo
            {
                /// <summary>
                /// A byte is used instead of FILE_USAGE, so any value can be sent. The enum gives
                /// the defined ones.
                /// </summary>
                [FieldOffset(0)]public byte fileUsage;
                [FieldOffset(1)]public byte fileIndex;
                [FieldOffset(2)]public LCD_Point orgPoint;
                [FieldOffset(6)]public UInt16 width;
                [FieldOffset(8)]public UInt16 height;
                /// <summary>
                /// A single byte at offset 10 marks where the image GUID bytes begin. Only that
                /// first byte is a field.
                /// </summary>
                [FieldOffset(10)]public byte imageGUID;
            }

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct FSOpReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public FSOpData data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]public byte _endByte;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct DefaultsData
            {
                /// <summary>
                /// One flag byte. With the report ID it uses 2 of the 17 report bytes.
                /// </summary>
                [FieldOffset(0)]public DEFAULT_BITS bits;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct DefaultsReport
            {
                [FieldOffset(0)]public byte reportID;
                [FieldOffset(1)]public DefaultsData data;

                [FieldOffset(Const.DATA_RPT_SIZE - 1)]public byte _endByte;
            };

            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct DesktopColorData
            {
                /// <summary>
                /// The flag byte is followed by two 4-byte LCD_Color values at offsets 1 and 5, so
                /// 9 bytes in all.
                /// </summary>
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
                /// <summary>
                /// The byte at offset 31 makes the marshalled size exactly 32 bytes. Index the
                /// bytes between offsets 0 and 31 through the buffer, not through fields.
                /// </summary>
                [FieldOffset(31)]public byte lastByte;
            };

            //report CustomizedBKImageGUIDReport
            [StructLayout(LayoutKind.Explicit), ComVisible(false)]
            internal struct CustomizedBKImageGUIDReport
            {
                /// <summary>
                /// This report is larger than DATA_RPT_SIZE and has its own fixed length.
                /// </summary>
                [FieldOffset(0)]public byte reportID;
                /// <summary>
                /// The 32-byte GUID block occupies offsets 1 to 32.
                /// </summary>
                [FieldOffset(1)]public CustomizedBKImageGUID data;

                /// <summary>
                /// The end byte at offset 48 sets the report size to 49 bytes, leaving offsets 33
                /// to 47 as padding.
                /// </summary>
                [FieldOffset(48)]public byte _endByte;
            };
        }
    }
}
