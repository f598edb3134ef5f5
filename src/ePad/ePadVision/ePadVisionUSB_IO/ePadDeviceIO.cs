/*
 * Declares status bit flags for incoming device data and a fixed byte layout for outgoing write
 * reports.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Garvoria.ePad;
using System.Security;

namespace Garvoria.ePad.ePadVision.ePadVisionUSB_IO
{
    /// <summary>
    /// Each member is a single distinct bit, so flags combine and test with bitwise AND.
    /// </summary>
    [Flags]
    enum ePadVisionINDataFlag
    {
        bSignature = 0x80,
        bTouch = 0x40,
        bDefaultMode = 0x20,
        bConfigSaved = 0x10,
        bInInkingRegion = 0x08,
        bScreenSaveMode = 0x04,
        bCalibration = 0x02
    }
    [StructLayout(LayoutKind.Explicit)]
    [System.Runtime.InteropServices.ComVisible(false)]
    struct WriteFileReport
    {
        [FieldOffset(0)]
        public byte reportID;
        [FieldOffset(1)]
        public MaintenancePayload data;
        /// <summary>
        /// A byte at offset 992 makes the struct at least 993 bytes long.
        /// </summary>
        [FieldOffset(992)]
        public byte _endByte;
    }

}
