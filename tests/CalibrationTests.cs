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
    [Collection("pad")]
    public class CalibrationTests : IDisposable
    {
        // The calibration targets in LCD pixels, in the order they are taken: center, top, bottom,
        // left, right.
        private static readonly int[][] Targets =
            { new[] { 240, 136 }, new[] { 240, 40 }, new[] { 240, 232 }, new[] { 40, 136 }, new[] { 440, 136 } };

        private readonly Pad pad;
        private readonly List<string> notes = new List<string>();
        private int inputs;
        private int signatures;

        public CalibrationTests(Pad pad)
        {
            this.pad = pad;
            pad.Vision.USBInDataReportEvent += OnInput;
            pad.Vision.SignatureDataEvent += OnSignature;
            pad.Vision.NotificationDataEvent += OnNote;
        }

        public void Dispose()
        {
            pad.Vision.SignaturePad.CancelCalibration();    // leaves calibration mode if a test did not
            pad.Vision.USBInDataReportEvent -= OnInput;
            pad.Vision.SignatureDataEvent -= OnSignature;
            pad.Vision.NotificationDataEvent -= OnNote;
        }

        private void OnInput(byte[] report) { Interlocked.Increment(ref inputs); }
        private void OnSignature(int x, int y, int p, int t) { Interlocked.Increment(ref signatures); }
        private void OnNote(byte id, EventType type, EventCode code, byte[] data)
        {
            lock (notes) notes.Add(type + " " + code);
        }

        /// <summary>
        /// Raw pen units that the calibration measures as the target moved by -10 px on both axes.
        /// </summary>
        private static int[] Raw(int[] target)
        {
            return new[] { ((target[0] - 10) * 1024 + 479) / 480, ((target[1] - 10) * 1024 + 271) / 272 };
        }

        private static string Pen(int x, int y, int pressure = 0x80)
        {
            return string.Format("01 81 {0:x2} {1:x2} {2:x2} {3:x2} {4:x2} 00", x & 0xFF, x >> 8, y & 0xFF, y >> 8, pressure);
        }

        private static IEnumerable<string> Steady(int[] raw, int count)
        {
            return Enumerable.Repeat(Pen(raw[0], raw[1]), count);
        }

        /// <summary>
        /// Twenty samples swinging by ±dx, ±dy raw units around raw.
        /// </summary>
        private static IEnumerable<string> Shaking(int[] raw, int dx, int dy)
        {
            return Enumerable.Range(0, 20).Select(i => i % 2 == 0 ? Pen(raw[0] + dx, raw[1] + dy) : Pen(raw[0] - dx, raw[1] - dy));
        }

        /// <summary>
        /// Delivers the reports, then a report the library ignores (ID 0x7f), and returns once that
        /// one is raised: every report before it has then been fully handled.
        /// </summary>
        private void Feed(IEnumerable<string> reports)
        {
            string[] lines = reports.Concat(new[] { "7f" }).ToArray();
            int expected = Volatile.Read(ref inputs) + lines.Length;
            Pad.Input(lines);
            Assert.True(Pad.WaitUntil(() => Volatile.Read(ref inputs) >= expected, 10000));
        }

        // The reports with one of the IDs that the pad received since mark, in order.
        private static List<byte[]> Sent(int mark, params byte[] ids) => File.ReadAllLines(Pad.TraceFile).Skip(mark)
            .Where(line => ids.Contains(Convert.ToByte(line.Substring(0, 2), 16)))
            .Select(line => line.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray()).ToList();

        /// <summary>
        /// The targets drawn since mark (graphic reports of type CAL_POINT), as LCD pixels.
        /// </summary>
        private static List<int[]> DrawnTargets(int mark)
        {
            return Sent(mark, 0x13).Where(r => r[1] == 2).Select(r => new int[] { Pad.U16(r, 7), Pad.U16(r, 9) }).ToList();
        }

        [Fact]
        public void DoCalibrationDrawsTheFirstTargetAndCancelEndsIt()
        {
            int mark = Pad.Mark();
            pad.Vision.SignaturePad.DoCalibration();

            List<byte[]> sent = Sent(mark, 0x0F, 0x06, 0x13);
            Assert.Equal(new byte[] { 0x0F, 0x06, 0x13, 0x13 }, sent.Select(r => r[0]));
            Assert.Equal(1, sent[1][1]);
            byte[] prompt = sent[2], target = sent[3];
            Assert.Equal(1, prompt[1]);
            Assert.Equal(new[] { 240, 20 }, new int[] { Pad.U16(prompt, 8), Pad.U16(prompt, 10) });
            Assert.StartsWith("Press the center of the target firmly\nwith stylus.", System.Text.Encoding.ASCII.GetString(prompt, 12, 52));
            Assert.Equal(new byte[] { 2, 0, 0, 0xFF, 0 }, target.Skip(1).Take(5));
            Assert.Equal(Targets[0], DrawnTargets(mark).Single());

            mark = Pad.Mark();
            pad.Vision.SignaturePad.CancelCalibration();
            Assert.Equal(0, Assert.Single(Pad.Sent(mark, 0x06))[1]);
            pad.Vision.SignaturePad.CancelCalibration();
            Assert.Single(Pad.Sent(mark, 0x06));
            Assert.Equal(new[] { "CALIBRATION CAL_CANCEL", "CALIBRATION CAL_CANCEL_INVALID" }, notes);
        }

        [Fact]
        public void SteadySamplesOnTheFiveTargetsCalibrateThePad()
        {
            int mark = Pad.Mark();
            pad.Vision.SignaturePad.DoCalibration();
            List<string> samples = new List<string>();
            for (int i = 0; i < Targets.Length; i++)
            {
                // Samples still on the previous target lie outside this target's third: ignored.
                samples.AddRange(Steady(Raw(Targets[(i + 4) % 5]), 19));
                samples.AddRange(Steady(Raw(Targets[i]), 19));
            }
            Feed(samples);

            Assert.Equal(new[] { "CALIBRATION CAL_SUCCEED" }, notes);
            Assert.Equal(0, signatures);
            Assert.Equal(Targets, DrawnTargets(mark));
            Assert.Equal(new[] { 20, 136, 136, 136, 136 }, Sent(mark, 0x13).Where(r => r[1] == 1).Select(r => (int)Pad.U16(r, 10)));
            List<byte[]> sent = Sent(mark, 0x06, 0x07);
            Assert.Equal(new[] { "06 01", "07", "06 00" }, sent.Select(r => r[0] == 7 ? "07" : string.Format("06 {0:x2}", r[1])));
            // Every target measured 10 px up and left: gain 1, offset +10 px = 21 and 37 raw units.
            Assert.Equal(new[] { 21, 37, 16384, 16384, 16384, 16384 }, Enumerable.Range(0, 6).Select(i => (int)Pad.U16(sent[1], 1 + 2 * i)));

            Feed(new[] { Pen(500, 500) });    // the pen draws again
            Assert.Equal(1, signatures);
        }

        [Fact]
        public void OnlyNineteenSteadyPressedSamplesTakeATarget()
        {
            pad.Vision.SignaturePad.DoCalibration();
            int mark = Pad.Mark();
            int[] center = Raw(Targets[0]), top = Raw(Targets[1]);

            // Lifted-pen samples (pressure 0) do not count, and 18 pressed ones are not enough.
            Feed(Enumerable.Repeat(Pen(center[0], center[1], 0), 19).Concat(Steady(center, 18)));
            Assert.Empty(DrawnTargets(mark));
            Feed(Steady(center, 1));
            Assert.Equal(Targets[1], DrawnTargets(mark).Single());

            // A pen shaking by more than 5 raw units on either axis does not take the target.
            Feed(Shaking(top, 20, 0).Concat(Shaking(top, 0, 20)));
            Assert.Single(DrawnTargets(mark));
            Assert.Empty(notes);
        }
    }
}
