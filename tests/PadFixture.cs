/*
 * One ePadVision opened on the pad stand-in, shared by every test class of the "pad" collection,
 * with the stand-in's files: EPAD_INPUT (input reports to deliver), EPAD_TRACE (feature reports the
 * pad received) and EPAD_WMI_EVENTS (plug events).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision;
using Xunit;

namespace ePadTests
{
    public class Pad : IDisposable
    {
        public static readonly string InputFile;
        public static readonly string TraceFile;
        public static readonly string WmiFile;

        static Pad()
        {
            string dir = Path.Combine(Path.GetTempPath(), "epad-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            InputFile = Path.Combine(dir, "input.txt");
            TraceFile = Path.Combine(dir, "trace.txt");
            WmiFile = Path.Combine(dir, "wmi.txt");
            File.WriteAllText(InputFile, "");
            File.WriteAllText(TraceFile, "");
            File.WriteAllText(WmiFile, "");
            Environment.SetEnvironmentVariable("EPAD_INPUT", InputFile);
            Environment.SetEnvironmentVariable("EPAD_TRACE", TraceFile);
            Environment.SetEnvironmentVariable("EPAD_WMI_EVENTS", WmiFile);
        }

        public ePadVision Vision;

        public Pad()
        {
            Vision = new ePadVision();
            Vision.Open(0);
        }

        public void Dispose()
        {
            Vision.ReleaseMe();
            Directory.Delete(Path.GetDirectoryName(InputFile), true);
        }

        /// <summary>
        /// Opens the shared instance again after a test closed the pad.
        /// </summary>
        public void Reopen()
        {
            Vision.Open(0);
        }

        public static int Mark()
        {
            return File.ReadAllLines(TraceFile).Length;
        }

        /// <summary>
        /// The feature reports the pad received since mark, with the given report ID.
        /// </summary>
        public static List<byte[]> Sent(int mark, byte reportID)
        {
            return File.ReadAllLines(TraceFile).Skip(mark)
                .Select(line => line.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray())
                .Where(report => report[0] == reportID).ToList();
        }

        public static void Input(params string[] reports)
        {
            File.AppendAllText(InputFile, string.Join("\n", reports) + "\n");
        }

        public static bool WaitUntil(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        public static HERROR Error(Action action)
        {
            ePadException e = Assert.Throws<ePadException>(action);
            return (HERROR)(uint)e.HResult;
        }

        public static ushort U16(byte[] report, int offset)
        {
            return (ushort)(report[offset] | report[offset + 1] << 8);
        }
    }

    [CollectionDefinition("pad")]
    public class PadCollection : ICollectionFixture<Pad>
    {
    }
}
