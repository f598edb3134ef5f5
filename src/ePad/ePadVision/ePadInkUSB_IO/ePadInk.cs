/*
 * Declares the layout of one pen input report, so raw report bytes can be marshaled into fields.
 */
using System.Runtime.InteropServices;

namespace Garvoria.ePad.ePadVision.ePadInkUSB_IO
{
    class ePadInk
    {
        public ePadInk()
        {
        }


        // The input data structure, sized to match the input report size.
        [StructLayout(LayoutKind.Sequential)]
        public struct DATA_REPORT
        {
            public byte reportID;
            public byte flags;
            /// <summary>
            /// With sequential layout the fields total eight bytes, and absX sits at offset 2.
            /// </summary>
            public ushort absX;
            public ushort absY;
            public byte pressure;
            public byte sampleID;
        }
    }
}
