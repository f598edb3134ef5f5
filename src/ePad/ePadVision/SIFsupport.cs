/*
 * Declares the header, character-range and per-character records of a SIF font, plus a helper that
 * reads any such fixed-size record from a binary stream.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Security;

namespace Garvoria.ePad.ePadVision
{
    class SIFsupport
    {
        public struct GUI_SI_Font
        {
            public UInt32 ID;
            public UInt16 YSize;
            public UInt16 YDist;
            public UInt16 Baseline;
            public UInt16 LHeight;
            public UInt16 CHeight;
            public UInt16 NumAreas;


        }


        public struct GUI_SIF_section
        {
            public UInt16 First;      // WORD, first char of area
            public UInt16 Last;       // WORD, last char of area
        }


        public struct GUI_SIF_chardata
        {   /* Structure for one font entry */
            public UInt16 XSize;      // WORD, X-Size for char
            public UInt16 XDist;      // WORD, character width
            public UInt16 BytesPerLine;   // WORD, specifies width of pattern in 8bit data items
            public UInt16 Dummy1;       // WORD, for alignment
            public UInt32 OffData;       // DWORD, offset to pattern data
        }

        /// <summary>
        /// Reads exactly Marshal.SizeOf(T) bytes, pins them and copies them into a T. With the
        /// default sequential layout, GUI_SI_Font takes 16 bytes, GUI_SIF_section 4 and
        /// GUI_SIF_chardata 12, and each call advances the reader by that much.
        /// </summary>
        public static T ByteToType<T>(BinaryReader rd)
        {
            byte[] rawData = rd.ReadBytes(System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)));
            GCHandle handle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
            T returnObject = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();

            return returnObject;
        }
    }
}
