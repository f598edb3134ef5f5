/*
 * Exception carrying an HERROR code as its HResult; ePadCore throws it when the pad is not open,
 * an open fails or a USB call fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Garvoria.ePad.ePadCore
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ePadException : System.Exception
    {
        // A default constructor isn't logical.
        private ePadException() { }

        // This is the constructor called from within this module.
        public ePadException(HERROR hResult)
        {
            this.HResult = (int)hResult;
        }
        public override string ToString()
        {
            String s;
            s = base.ToString();
            // HResult prints as hex after the base text, so a code of 255 appears as "HResult:
            // FF".
            s = String.Format("Type: {0}; HResult: {1:X}",
                s, this.HResult);
            return s;
        }
    }

}
