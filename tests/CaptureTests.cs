/*
 * Feeds two pen reports to the shared pad and checks that each becomes one signature point, in
 * arrival order, while the raw report is also passed to the input-report event.
 */
using System.Collections.Generic;
using System.Linq;
using Garvoria.ePad.ePadCore;
using Xunit;

namespace ePadTests
{
    [Collection("pad")]
    public class CaptureTests
    {
        private readonly Pad pad;

        public CaptureTests(Pad pad)
        {
            this.pad = pad;
        }

        [Fact]
        public void PenReportsBecomeSignaturePointsInOrder()
        {
            List<int[]> points = new List<int[]>();
            List<byte[]> raw = new List<byte[]>();
            SignatureDataDelegate onPoint = (x, y, p, t) => { lock (points) points.Add(new[] { x, y, p, t }); };
            USBInReportDelegate onReport = r => { lock (raw) raw.Add(r); };
            pad.Vision.SignatureDataEvent += onPoint;
            pad.Vision.USBInDataReportEvent += onReport;
            // The handlers are removed in finally so that no later test on the shared pad still
            // adds to these lists.
            try
            {
                // Each report is read low byte first: 34 01 gives x 0x134, 78 02 gives y 0x278,
                // then 7f is the pressure and 01 the last value.
                Pad.Input("01 80 34 01 78 02 7f 01", "01 80 35 01 79 02 40 02");
                // Points arrive on another thread, so the test waits for both before reading the
                // list.
                Assert.True(Pad.WaitUntil(() => points.Count == 2));
            }
            finally
            {
                pad.Vision.SignatureDataEvent -= onPoint;
                pad.Vision.USBInDataReportEvent -= onReport;
            }
            Assert.Equal(new[] { 0x134, 0x278, 0x7f, 1 }, points[0]);
            Assert.Equal(new[] { 0x135, 0x279, 0x40, 2 }, points[1]);
            // Only the first eight bytes are compared, so a longer raw buffer still passes.
            Assert.Equal(new byte[] { 0x01, 0x80, 0x34, 0x01, 0x78, 0x02, 0x7f, 0x01 }, raw[0].Take(8));
        }
    }
}
