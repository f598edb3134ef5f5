/*
 * Turns the explicit-layout report structs into the raw bytes sent to the pad, and raw bytes read
 * from the pad back into a struct.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvoria.ePad.ePadVision
{
    [ComVisible(false)]
    internal static class Helper
    {
        public static byte[] ObjectToRawData(object obj)
        {
            int size = Marshal.SizeOf(obj);
            byte[] rawData = new byte[size];
            GCHandle handle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(obj, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return rawData;
        }

        /// <summary>
        /// The buffer must hold at least Marshal.SizeOf(type) bytes.
        /// </summary>
        public static object RawDataToObject(ref byte[] rawData, Type type)
        {
            GCHandle handle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
