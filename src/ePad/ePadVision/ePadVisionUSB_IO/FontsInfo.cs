/*
 * Lays out a fixed binary record with a 32-bit available-space value at byte 0, followed by a
 * FontsTable at byte 4.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvoria.ePad.ePadVision.ePadVisionUSB_IO
{
    [StructLayout(LayoutKind.Explicit)]
    [ComVisible(false)]
    internal struct FontsInfo
    {
        [FieldOffset(0)]
        public UInt32 availableSpace;
        [FieldOffset(4)]
        public FontsTable fonts;
    }
}
