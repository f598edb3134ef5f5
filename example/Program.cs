/*
 * Shows how a caller uses the library: it creates ePadVision, opens pad 0, prints the pad's
 * figures and every signature point and notification as it arrives. With an argument it opens the
 * configuration dialog and ends when the dialog closes; otherwise it ends on Enter.
 */
using System;
using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision;

class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        ePadVision pad = new ePadVision();
        pad.Open(0);

        DeviceFWInfo fw = pad.FWInfo;
        LCDPixels lcd = pad.SignaturePad.LCDPixels;
        Console.WriteLine("Firmware: {0:x}.{1:x2} build {2}", fw.BcdRevision / 256, fw.BcdRevision % 256, fw.BuildNum);
        Console.WriteLine("Serial number: {0}", pad.SerialNumber);
        Console.WriteLine("LCD: {0} x {1}", lcd.XPixels, lcd.YPixels);
        Console.WriteLine("Flash: {0} of {1} KB free; RAM: {2} of {3} KB free",
            pad.AvailableStorageSpace, pad.TotalFlashSpace, pad.AvailableRAMSpace, pad.TotalRAMSpace);

        pad.SignatureDataEvent += (x, y, pressure, timeStamp) =>
            Console.WriteLine("Signature: x={0} y={1} pressure={2} time={3}", x, y, pressure, timeStamp);
        pad.NotificationDataEvent += (widgetID, widgetType, eventCode, data) =>
            Console.WriteLine("Notification: widget {0} {1} {2}", widgetID, widgetType, eventCode);

        if (args.Length > 0)
        {
            pad.ShowConfigurationDialog();
        }
        else
        {
            Console.WriteLine("Press Enter to end.");
            Console.ReadLine();
        }
        pad.ReleaseMe();
    }
}
