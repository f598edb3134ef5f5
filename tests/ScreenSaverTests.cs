/*
 * Exercises the shared pad's ScreenSaver: its parameters and image list, the reports StoreSettings
 * sends, retrieval, start, stop and preview, range checks, and the idle slideshow, which reacts to
 * pen reports fed in through Pad.Input. Set and Values write and read the four parameters
 * together. Add counts the images it adds so that Dispose removes exactly those before Reset. The
 * local Sent filters the trace by several IDs while keeping their order, which the store test
 * needs to check the sequence of start, slot and finish reports. Two tests close the shared
 * ePadVision to run a second one alone, then reopen the shared one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision;
using Xunit;

namespace ePadTests
{
    /// <summary>
    /// The image list is shared by every ScreenSaver in the process, and each ePadVision's
    /// slideshow draws it while the pen is idle: every test takes out the images it added, from
    /// the end, in Dispose (run after each test, pass or fail), and uses 4x2 images.
    /// </summary>
    [Collection("pad")]
    public class ScreenSaverTests : IDisposable
    {
        private readonly Pad pad;
        private readonly ScreenSaver ss;
        /// <summary>
        /// Number of images this test added; Dispose counts it down to zero.
        /// </summary>
        private int added;

        public ScreenSaverTests(Pad pad)
        {
            this.pad = pad;
            ss = pad.Vision.ScreenSaver;
        }

        public void Dispose()
        {
            try
            {
                // Removes the last image one at a time, so no remaining index shifts under the
                // loop.
                for (; added > 0; added--) ss.DeleteImage(ss.ImageCount - 1);
            }
            finally
            {
                ss.Reset();     // TimeOut 30, Interval 5, enabled, stand-alone
            }
        }

        /// <summary>
        /// TimeOut and Interval accept only 1 to 60, so a refused value throws before the later
        /// setters run.
        /// </summary>
        private void Set(int timeOut, short interval, bool enabled, bool standAlone)
        {
            ss.TimeOut = timeOut;
            ss.Interval = interval;
            ss.Enabled = enabled;
            ss.EnableStandAlone = standAlone;
        }

        private object[] Values() => new object[] { ss.TimeOut, ss.Interval, ss.Enabled, ss.EnableStandAlone };

        private void Add(int index, Color color)
        {
            ss.AddImage(index, Png(color));
            added++;
        }

        private static byte[] Png(Color color)
        {
            using (Bitmap bmp = new Bitmap(4, 2))
            using (MemoryStream stream = new MemoryStream())
            {
                // A 4x2 solid PNG, the size the class summary asks for.
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(color);
                bmp.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Fed to the pad as an input report; the idle tests use it as pen traffic.
        /// </summary>
        private const string Pen = "01 81 00 02 00 02 40 01";

        /// <summary>
        /// Joins two little-endian halves, low half first: bytes 10 00 00 00 give 16.
        /// </summary>
        private static uint U32(byte[] report, int offset) => Pad.U16(report, offset) | (uint)Pad.U16(report, offset + 2) << 16;

        // The reports with one of the IDs that the pad received since mark, in order.
        private static List<byte[]> Sent(int mark, params byte[] ids) => File.ReadAllLines(Pad.TraceFile).Skip(mark)
            .Where(line => ids.Contains(Convert.ToByte(line.Substring(0, 2), 16)))
            .Select(line => line.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray()).ToList();

        [Fact]
        public void StoreSettingsSendsTheParametersEachImageInItsSlotAndFinish()
        {
            Add(0, Color.Red);
            Add(0, Color.Blue);     // goes before red
            Add(9, Color.Lime);     // past the end: appended
            Set(60, 60, false, true);
            int mark = Pad.Mark();
            ss.StoreSettings(Repository.DEVICE);

            List<byte[]> sent = Sent(mark, 0x1B, 0x29);
            // One 0x1B start report, one 0x29 report per image, and a closing 0x1B report.
            Assert.Equal(new byte[] { 0x1B, 0x29, 0x29, 0x29, 0x1B }, sent.Select(r => r[0]));
            byte[] start = sent[0], finish = sent[4];
            // Start report: byte 1 is 1, then the image count 3, the timeout and interval of 60
            // each sent as 6000, byte 12 is 0 for disabled and byte 13 is 1 for stand-alone.
            Assert.Equal(new uint[] { 1, 3, 6000, 6000, 0, 1 },
                new uint[] { start[1], U32(start, 2), U32(start, 6), Pad.U16(start, 10), start[12], start[13] });
            // The finish report has 3 in byte 1 and repeats the start report's parameter bytes.
            Assert.Equal(3, finish[1]);
            Assert.Equal(start.Skip(2), finish.Skip(2));
            // Each slot report carries 01 followed by the slot index, 0 to 2, in list order.
            Assert.Equal(new[] { "01 00", "01 01", "01 02" }, sent.Skip(1).Take(3).Select(r => string.Format("{0:x2} {1:x2}", r[1], r[2])));

            // Each slot: the image scaled to 480x272, one row of RGB565 a report, then an empty report.
            List<byte[]> data = Sent(mark, 0x2a);
            // 3 images times (272 rows plus an empty closing report) gives 819 reports.
            Assert.Equal(3 * 273, data.Count);
            Assert.Equal(new[] { 960, 0 }, new[] { (int)Pad.U16(data[0], 1), Pad.U16(data[272], 1) });
            // Row 136 of each slot; byte 3+480 holds pixel 240, so the centre pixels read blue
            // 0x001F, red 0xF800 and lime 0x07E0, since blue was inserted before red.
            Assert.Equal(new[] { 0x001F, 0xF800, 0x07E0 }, Enumerable.Range(0, 3).Select(i => (int)Pad.U16(data[273 * i + 136], 3 + 480)));
        }

        [Fact]
        public void StoreSettingsWithoutImagesClearsTheSlots()
        {
            int mark = Pad.Mark();
            ss.StoreSettings(Repository.DEVICE);

            // With an empty list only one report is sent, with 2 in byte 1 and 0xFFFF in bytes 2
            // to 5.
            byte[] clear = Assert.Single(Sent(mark, 0x1B, 0x29));
            Assert.Equal(2, clear[1]);
            Assert.Equal(0xFFFFu, U32(clear, 2));
        }

        [Fact]
        public void RetrieveSettingsReadsBackTheStoredParameters()
        {
            Set(12, 3, false, false);
            ss.StoreSettings(Repository.DEVICE);
            // These values must be replaced by the retrieved ones.
            Set(50, 9, true, true);

            ss.RetrieveSettings(Repository.DEVICE);
            Assert.Equal(new object[] { 12, (short)3, false, false }, Values());
        }

        [Fact]
        public void StoredShowResumesStopsAndPreviewsStoredSlotsOnly()
        {
            Add(0, Color.Red);
            ss.StoreSettings(Repository.DEVICE);
            int mark = Pad.Mark();

            // The reports are checked together at the end: resume 05, stop 04, then 06 for slot 0
            // and again for slot 1.
            ss.Resume();
            Assert.True(ss.IsRunning);
            ss.Stop();
            Assert.False(ss.IsRunning);
            ss.ImagePreview(0);
            // Slot 1 was never stored; the preview request is still sent, and the refusal comes
            // back as F_USBAPI_ERROR.
            Assert.Equal(HERROR.F_USBAPI_ERROR, Pad.Error(() => ss.ImagePreview(1)));
            Assert.Equal(new[] { "05 0", "04 0", "06 0", "06 1" }, Sent(mark, 0x1B).Select(r => string.Format("{0:x2} {1}", r[1], U32(r, 2))));
        }

        [Fact]
        public void ResetRestoresTheDefaults()
        {
            Set(12, 3, false, false);
            ss.Reset();
            // Reset gives a timeout of 30, an interval of 5, enabled and stand-alone.
            Assert.Equal(new object[] { 30, (short)5, true, true }, Values());
        }

        [Fact]
        public void SaveSettingsPutsTheValuesIntoTheApplicationSettings()
        {
            Set(12, 3, true, true);
            int mark = Pad.Mark();
            pad.Vision.SaveSettings();

            Assert.Single(Pad.Sent(mark, 0x0E));
            ePadService.Properties.Settings settings = ePadService.Properties.Settings.Default;
            // SaveSettings copies the timeout, interval and mode into the application settings,
            // with the mode cast to a byte from DisplayMode.
            Assert.Equal(new object[] { 12, (short)3, (byte)ss.DisplayMode }, new object[] { settings.SSTimeout, settings.SSInterval, settings.SSMode });
            Assert.True(settings.SSEnable);
        }

        [Fact]
        public void HostRepositoryAndTimesOutsideOneToSixtyAreRefused()
        {
            int mark = Pad.Mark();
            // The HOST repository throws F_INTERNAL_ERROR before any 0x1B report is sent.
            Assert.Equal(HERROR.F_INTERNAL_ERROR, Pad.Error(() => ss.StoreSettings(Repository.HOST)));
            Assert.Equal(HERROR.F_INTERNAL_ERROR, Pad.Error(() => ss.RetrieveSettings(Repository.HOST)));
            Assert.Empty(Pad.Sent(mark, 0x1B));

            foreach (int value in new[] { 0, 61 })
            {
                Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => ss.TimeOut = value));
                Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => ss.Interval = (short)value));
            }
            // The refused assignments leave the timeout and interval at 30 and 5.
            Assert.Equal(new object[] { 30, (short)5 }, new object[] { ss.TimeOut, ss.Interval });
        }

        [Fact]
        public void ImageListRefusesNonImagesAnEleventhImageAndMissingIndexes()
        {
            // Bytes that are not an image are refused, and so is deleting at ImageCount, one past
            // the end.
            Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => ss.AddImage(0, new byte[] { 1, 2, 3, 4 })));
            Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => ss.DeleteImage(ss.ImageCount)));
            for (int i = 0; i < 10; i++) Add(i, Color.Red);
            // Ten images is the limit: the eleventh fails with F_TOOLONG and the count stays at
            // 10.
            Assert.Equal(HERROR.F_TOOLONG, Pad.Error(() => ss.AddImage(10, Png(Color.Red))));
            Assert.Equal(10, ss.ImageCount);
        }

        [Fact]
        public void IdlePadShowsTheImagesUntilPenTraffic()
        {
            Add(0, Color.Red);
            ss.TimeOut = 1;
            ss.Interval = 1;
            Pad.Input(Pen);                     // the idle time starts again, with the new timeout
            DateTime idle = DateTime.Now;
            // Gives the pen report time to be read before the trace mark is taken.
            Thread.Sleep(300);
            int mark = Pad.Mark();

            // Four 0x12 reports are two rows of the 4x2 image per showing, so the image has been
            // shown twice.
            Assert.True(Pad.WaitUntil(() => Sent(mark, 0x12).Count >= 4));
            // Shown after one idle second, and drawn again one second later.
            Assert.True(DateTime.Now - idle >= TimeSpan.FromSeconds(1.8));
            Assert.Equal(new byte[] { 1 }, Sent(mark, 0x1A).Select(r => r[1]));    // started, not ended
            // Row 0 of the 4x2 image at (0,0): four red pixels.
            Assert.Equal(new[] { 0, 0, 4, 0xF800 }, Enumerable.Range(0, 4).Select(i => (int)Pad.U16(Sent(mark, 0x12)[0], 1 + 2 * i)));

            mark = Pad.Mark();
            Pad.Input(Pen);
            // New pen traffic must produce a 0x1A report with byte 1 set to 2.
            Assert.True(Pad.WaitUntil(() => Sent(mark, 0x1A).Any(r => r[1] == 2)));
        }

        /// <summary>
        /// A second ePadVision, alone on the pad so that its reader takes the input reports, whose
        /// slideshow of the images added runs.
        /// </summary>
        private ePadVision OtherWithRunningShow()
        {
            // The shared instance is closed so that the second one's reader receives the input
            // reports.
            pad.Vision.Close();
            ePadVision other = new ePadVision();
            other.Open(0);
            other.ScreenSaver.TimeOut = 1;
            int mark = Pad.Mark();
            Pad.Input(Pen);                     // ends its first idle wait, of the default 30 s
            // A 0x1A report shows that the second instance's show has started.
            Assert.True(Pad.WaitUntil(() => Sent(mark, 0x1A).Count > 0));
            return other;
        }

        [Fact]
        public async Task ReleaseMeEndsARunningSlideshow()
        {
            Add(0, Color.Red);
            ePadVision other = OtherWithRunningShow();
            try
            {
                // Runs on a worker task so that a hang fails the 5-second race instead of blocking
                // the test.
                Task release = Task.Run(() => other.ReleaseMe());
                // Assert.Same passes only if the release task finished before the delay.
                Assert.Same(release, await Task.WhenAny(release, Task.Delay(5000)));
                await release;
            }
            finally
            {
                // Reopens the shared instance, which OtherWithRunningShow closed.
                pad.Reopen();
            }
        }

        [Fact]
        public async Task DisposeEndsARunningSlideshowOnAnOpenPad()
        {
            Add(0, Color.Red);
            ePadVision other = OtherWithRunningShow();
            try
            {
                int mark = Pad.Mark();
                Task dispose = Task.Run(() => other.ScreenSaver.Dispose());
                Assert.Same(dispose, await Task.WhenAny(dispose, Task.Delay(5000)));
                // Disposing the ScreenSaver must end the round with one 0x1A report whose byte 1
                // is 2.
                Assert.Equal(new byte[] { 2 }, Sent(mark, 0x1A).Select(r => r[1]));    // the round ended
            }
            finally
            {
                // The second instance is released before the shared one is reopened, so only one
                // of them is open on the pad.
                other.ReleaseMe();
                pad.Reopen();
            }
        }
    }
}
