/*
 * Simulates device removal and arrival by appending created and deleted lines to the WMI events
 * file, then checks whether feature calls on the shared pad succeed. Present uses a BacklightLevel
 * read as the probe and treats F_NOTOPEN as the pad being gone. Events for the other id must
 * change nothing, and a USB arrival for the pad counts only after a HID event for it. Every test
 * ends with Arrive, so the next test finds the pad open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Garvoria.ePad.ePadCore;
using Xunit;

namespace ePadTests
{
    [Collection("pad")]
    public class PlugTests
    {
        /// <summary>
        /// Events for Other serve as a control: they must neither close nor reopen the pad.
        /// </summary>
        private const string ThePad = "VID_04DF&PID_0038", Other = "VID_1234&PID_5678";
        /// <summary>Long enough for the 100 ms WMI stand-in to have replayed a line many times over.</summary>
        private const int Settle = 1000;

        private readonly Pad pad;

        public PlugTests(Pad pad)
        {
            this.pad = pad;
        }

        private static string Hid(string ids)
        {
            // Hid and Usb build the same object path, under the HID and USB branches with
            // different instance suffixes; the tests send them as a HID then USB pair.
            return @"\\PC\root\cimv2:Win32_PnPEntity.DeviceID=""HID\\" + ids + @"\\6&1""";
        }

        private static string Usb(string ids)
        {
            return @"\\PC\root\cimv2:Win32_PnPEntity.DeviceID=""USB\\" + ids + @"\\5&1""";
        }

        /// <summary>Appends WMI events of one kind ("created" or "deleted") for the given paths.</summary>
        private static void Send(string kind, params string[] paths)
        {
            // Writes one line per path, made of the kind, a space and the path.
            File.AppendAllText(Pad.WmiFile, string.Concat(paths.Select(p => kind + " " + p + "\n")));
        }

        private bool Present()
        {
            try
            {
                // The value is unused; only whether the getter throws matters.
                var level = pad.Vision.SignaturePad.BacklightLevel;
                return true;
            }
            catch (ePadException e) when ((HERROR)(uint)e.HResult == HERROR.F_NOTOPEN)
            {
                return false;
            }
        }

        /// <summary>Marks the pad present again and waits for it, whatever the test left behind.</summary>
        private void Arrive()
        {
            Send("created", Hid(ThePad), Usb(ThePad));
            // WaitUntil polls every 20 ms for up to 5 seconds.
            Assert.True(Pad.WaitUntil(Present));
        }

        [Fact]
        public void UnplugStopsFeatureCallsAndReplugRestoresThem()
        {
            try
            {
                Assert.True(Present());
                // A removal of another device; after Settle the pad must still answer.
                Send("deleted", Hid(Other), Usb(Other));
                Thread.Sleep(Settle);
                Assert.True(Present());

                Send("deleted", Hid(ThePad), Usb(ThePad));
                Assert.True(Pad.WaitUntil(() => !Present()));
                // Setters fail with F_NOTOPEN too, not only getters.
                Assert.Equal(HERROR.F_NOTOPEN, Pad.Error(() => pad.Vision.SignaturePad.BacklightLevel = 3));

                Send("created", Hid(Other), Usb(Other));
                Thread.Sleep(Settle);
                Assert.False(Present());

                Send("created", Hid(ThePad), Usb(ThePad));
                Assert.True(Pad.WaitUntil(Present));
                pad.Vision.SignaturePad.BacklightLevel = 7;
                Assert.Equal(7, pad.Vision.SignaturePad.BacklightLevel);
            }
            finally
            {
                Arrive();
                // Puts the backlight back to 5, the level the display tests read after a reset.
                pad.Vision.SignaturePad.BacklightLevel = 5;
            }
        }

        [Fact]
        public void PadUsbEventWithoutAHidEventBeforeItChangesNothing()
        {
            try
            {
                Send("deleted", Hid(ThePad), Usb(ThePad));
                Assert.True(Pad.WaitUntil(() => !Present()));
                // The pair above used up its HID event, so a lone USB arrival must not count.
                Send("created", Usb(ThePad));
                Thread.Sleep(Settle);
                // After Settle the pad must still be absent.
                Assert.False(Present());
            }
            finally
            {
                Arrive();                           // also shows the watcher is still replaying
            }
        }

        [Fact]
        public void OpenWhileUnpluggedClosesTheOldHandleFirst()
        {
            List<string> raw = new List<string>();
            // Records the first 8 bytes of each report as dash-separated hex, under a lock because
            // the test polls raw.Count while reports arrive.
            USBInReportDelegate onReport = r => { lock (raw) raw.Add(BitConverter.ToString(r, 0, 8)); };
            // Six reports that differ only in the last byte, so a lost, duplicated or reordered
            // report shows up in the final comparison.
            string[] pens = Enumerable.Range(1, 6).Select(i => "01-80-34-01-78-02-7F-0" + i).ToArray();
            try
            {
                Send("deleted", Hid(ThePad), Usb(ThePad));
                Assert.True(Pad.WaitUntil(() => !Present()));
                // Open is called while the pad is marked unplugged, before it arrives again.
                pad.Vision.Open(0);             // its reader must be the only one
                Arrive();
                pad.Vision.USBInDataReportEvent += onReport;

                // Input expects space-separated hex, so the dashes are replaced with spaces.
                Pad.Input(pens.Select(p => p.Replace("-", " ")).ToArray());
                Assert.True(Pad.WaitUntil(() => raw.Count >= pens.Length));
                // Extra wait, so that any duplicate delivery arrives before the exact comparison.
                Thread.Sleep(200);
                Assert.Equal(pens, raw);
            }
            finally
            {
                pad.Vision.USBInDataReportEvent -= onReport;
                Arrive();
            }
        }
    }
}
