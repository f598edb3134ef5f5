/*
 * Drives the shared pad's SignaturePad and ePadVision settings and checks them in two ways: by
 * reading properties back, and by inspecting the reports logged to the trace file after a
 * Pad.Mark() line count. Because every class in the "pad" collection shares one device, the
 * round-trip test restores factory defaults in a finally block so its backlight, colours and
 * report rate do not reach later tests.
 */
using System;
using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision;
using Xunit;

namespace ePadTests
{
    [Collection("pad")]
    public class DisplayTests
    {
        private readonly Pad pad;

        public DisplayTests(Pad pad)
        {
            this.pad = pad;
        }

        /// <summary>
        /// Sets the four channels one by one, so the expected and read-back colours in the
        /// assertions are built from the same values.
        /// </summary>
        private static LCDColor Color(byte a, byte r, byte g, byte b)
        {
            LCDColor c = new LCDColor();
            c.Alpha = a; c.Red = r; c.Green = g; c.Blue = b;
            return c;
        }

        [Fact]
        public void SettingsAreSetOnThePadAndReadBack()
        {
            SignaturePad sp = pad.Vision.SignaturePad;
            InkRegion ink = new InkRegion();
            ink.Enabled = true;
            ink.ShowInkTrails = true;
            ink.Left = 10; ink.Top = 20; ink.Width = 300; ink.Height = 200;
            ink.PenColor = Color(255, 1, 2, 3);
            ink.PenWidth = 4;
            ink.InkTrailsTimeout = 7;
            try
            {
                sp.InkRegion = ink;
                sp.BackgroundColor = Color(255, 10, 20, 30);
                sp.WatermarkColor = Color(255, 40, 50, 60);
                sp.BacklightLevel = 8;
                sp.RptRate = ReportRateIndicator.RPT100PS;

                // Passes only if the getter returns a region equal, by Equals, to the one that was
                // set, so every field assigned above must survive the round trip.
                Assert.Equal(ink, sp.InkRegion);
                Assert.Equal(Color(255, 10, 20, 30), sp.BackgroundColor);
                Assert.Equal(Color(255, 40, 50, 60), sp.WatermarkColor);
                Assert.Equal(8, sp.BacklightLevel);
                Assert.Equal(ReportRateIndicator.RPT100PS, sp.RptRate);
            }
            finally
            {
                // Runs even when an assertion fails, so the changed settings never stay on the
                // shared pad.
                pad.Vision.ResetDefaults(DeviceDefaults.FACTORYDEFAULT);
            }
        }

        [Fact]
        public void PenWidthOutsideOneToTenIsRefusedUnsent()
        {
            SignaturePad sp = pad.Vision.SignaturePad;
            InkRegion ink = sp.InkRegion;
            // Trace line count before the attempts; any 0x08 report logged after it would mean a
            // refused width still reached the pad.
            int mark = Pad.Mark();
            // 0 and 11 are the nearest widths just outside the 1 to 10 range named by the test.
            foreach (short width in new short[] { 0, 11 })
            {
                ink.PenWidth = width;
                // The property setter and SetInkRegion must both throw F_INVALIDVALUE for the same
                // region.
                Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => sp.InkRegion = ink));
                Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => sp.SetInkRegion(ref ink)));
            }
            Assert.Empty(Pad.Sent(mark, 0x08));
        }

        [Fact]
        public void RefreshClearsTheScreenToTheBackground()
        {
            int mark = Pad.Mark();
            pad.Vision.SignaturePad.Refresh();
            // Exactly one 0x0C report must be sent; its bytes 5-6 and 7-8 read little-endian as
            // 480 and 272.
            byte[] clear = Assert.Single(Pad.Sent(mark, 0x0C));
            Assert.Equal(480, Pad.U16(clear, 5));
            Assert.Equal(272, Pad.U16(clear, 7));
            // Bytes 9 to 12 of the clear report must all be 255.
            Assert.Equal(new byte[] { 255, 255, 255, 255 }, new[] { clear[9], clear[10], clear[11], clear[12] });
        }

        [Fact]
        public void ResetDefaultsSendsTheFlagsAndThePadReadsBackItsDefaults()
        {
            SignaturePad sp = pad.Vision.SignaturePad;
            sp.BacklightLevel = 9;
            sp.RptRate = ReportRateIndicator.RPT200PS;
            int mark = Pad.Mark();

            // Only the backlight and screen-saver flags: the backlight must return to 5 while the
            // report rate of 200 per second survives.
            pad.Vision.ResetDefaults(DeviceDefaults.BACKLIGHT | DeviceDefaults.SCRSAVER);

            // Byte 1 of the single 0x0D report carries the flags, expected as 0x09 for BACKLIGHT |
            // SCRSAVER.
            Assert.Equal(0x09, Assert.Single(Pad.Sent(mark, 0x0D))[1]);
            Assert.Equal(5, sp.BacklightLevel);
            Assert.Equal(ReportRateIndicator.RPT200PS, sp.RptRate);
            // The factory reset then restores the report rate as well, read back as RPT400PS.
            pad.Vision.ResetDefaults(DeviceDefaults.FACTORYDEFAULT);
            Assert.Equal(ReportRateIndicator.RPT400PS, sp.RptRate);
        }

        [Fact]
        public void SaveSettingsTellsThePad()
        {
            int mark = Pad.Mark();
            pad.Vision.SaveSettings();
            Assert.Single(Pad.Sent(mark, 0x0E));
        }
    }
}
