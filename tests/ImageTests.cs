/*
 * Checks SignaturePad image calls on the shared pad: drawing a PNG into a pixel range, writing
 * background images as files, and toggling the two background-image switches. RedImage builds
 * solid-red PNGs with System.Drawing and Range fills in an LCDPixelRange. The assertions read
 * little-endian fields out of the reports logged after Pad.Mark().
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision;
using Xunit;

namespace ePadTests
{
    [Collection("pad")]
    public class ImageTests
    {
        private readonly Pad pad;

        public ImageTests(Pad pad)
        {
            this.pad = pad;
        }

        /// <summary>
        /// A PNG of width x height pixels, all red.
        /// </summary>
        internal static byte[] RedImage(int width, int height)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // Clear fills every pixel of the bitmap with red before it is saved as PNG.
                    g.Clear(System.Drawing.Color.Red);
                }
                bmp.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static LCDPixelRange Range(short x, short y, short width, short height)
        {
            LCDPixelRange range = new LCDPixelRange();
            range.X = x; range.Y = y; range.Width = width; range.Height = height;
            return range;
        }

        [Fact]
        public void DrawImageSendsEachRowOfPixels()
        {
            int mark = Pad.Mark();
            // An 8x4 image is drawn into a 4x2 range, and the test expects one 0x12 report per
            // range row.
            pad.Vision.SignaturePad.DrawImage(Range(10, 20, 4, 2), RedImage(8, 4));

            var rows = Pad.Sent(mark, 0x12);
            Assert.Equal(2, rows.Count);
            // Bytes 1-2, 3-4 and 5-6 are x, y and row width; the second row has y 21, one below
            // the first.
            Assert.Equal(new[] { 10, 20, 4 }, new int[] { Pad.U16(rows[0], 1), Pad.U16(rows[0], 3), Pad.U16(rows[0], 5) });
            Assert.Equal(21, Pad.U16(rows[1], 3));
            // Red in RGB565, low byte first.
            Assert.Equal(new byte[] { 0x00, 0xF8, 0x00, 0xF8 }, rows[0].Skip(7).Take(4));
        }

        [Fact]
        public void BackgroundImagesAreWrittenAsFiles()
        {
            SignaturePad sp = pad.Vision.SignaturePad;
            int mark = Pad.Mark();
            sp.SetBackgroundImage(Range(5, 6, 30, 20), RedImage(30, 20));

            // A single 0x29 report with byte 1 set to 0 and the range's x, y, width and height at
            // bytes 3 to 10.
            byte[] open = Assert.Single(Pad.Sent(mark, 0x29));
            Assert.Equal(new int[] { 0x00, 5, 6, 30, 20 }, new int[] { open[1], Pad.U16(open, 3), Pad.U16(open, 5), Pad.U16(open, 7), Pad.U16(open, 9) });
            var writes = Pad.Sent(mark, 0x2a);
            // Payload lengths add up to 30*20*2 = 1200 bytes, two per pixel.
            Assert.Equal(30 * 20 * 2, writes.Sum(w => Pad.U16(w, 1)));
            // The last 0x2a report is empty, which closes the file.
            Assert.Equal(0, Pad.U16(writes.Last(), 1));

            Guid id = Guid.NewGuid();
            sp.SetCustomizedBackgroundImage(id, Range(0, 0, 8, 8), RedImage(8, 8));
            Assert.Equal(id, sp.CustomizedBackgroundImageID);
            // Guid.Empty is refused as a customised image id.
            Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => sp.SetCustomizedBackgroundImage(Guid.Empty, Range(0, 0, 8, 8), RedImage(8, 8))));
        }

        [Fact]
        public void BackgroundImageSwitchesRoundTrip()
        {
            SignaturePad sp = pad.Vision.SignaturePad;
            // Each switch is set and read back in both states, so one switch must not change the
            // other.
            sp.EnableBackgroundImage = true;
            sp.EnableCustomizedBackgroundImage = false;
            Assert.True(sp.EnableBackgroundImage);
            Assert.False(sp.EnableCustomizedBackgroundImage);
            sp.EnableBackgroundImage = false;
            sp.EnableCustomizedBackgroundImage = true;
            Assert.False(sp.EnableBackgroundImage);
            Assert.True(sp.EnableCustomizedBackgroundImage);
            // Restores both switches to their factory state for later tests.
            pad.Vision.ResetDefaults(DeviceDefaults.FACTORYDEFAULT);
        }
    }
}
