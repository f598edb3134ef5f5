/*
 * Tests SIFonts downloads and deletions against the shared pad, checking both the reports logged
 * in the trace file and the font lists and free-space figures the pad reports back. Sif writes a
 * font file into a per-instance temporary folder: a 4-byte id, six little-endian ushort header
 * fields, then patterned data, with one header field optionally replaced. Dispose deletes each
 * flash font by name, purges RAM fonts and removes the folder, so every test starts with empty
 * font lists.
 */
using System;
using System.IO;
using System.Linq;
using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision;
using Xunit;

namespace ePadTests
{
    [Collection("pad")]
    public class FontTests : IDisposable
    {
        /// <summary>
        /// Destination codes for DownloadSIF and DeleteSIF; the bad-arguments test shows that 0 and
        /// 3 are refused.
        /// </summary>
        private const byte Flash = 1, Ram = 2;
        // GUI_SI_Font after its ID: YSize, YDist, Baseline, LHeight, CHeight, NumAreas.
        private static readonly ushort[] GoodHeader = { 16, 18, 12, 11, 9, 2 };
        /// <summary>
        /// Indexes into GoodHeader, passed as Sif's field argument to replace one header value.
        /// </summary>
        private const int Baseline = 2, LHeight = 3, CHeight = 4, NumAreas = 5;

        private readonly Pad pad;
        private readonly SIFonts fonts;
        /// <summary>
        /// A new Guid for each test instance keeps the files of different tests apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "sif-" + Guid.NewGuid().ToString("N"));

        public FontTests(Pad pad)
        {
            this.pad = pad;
            fonts = pad.Vision.SIFonts;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            try
            {
                foreach (FontEntry font in fonts.GetFontListFromFlash)
                {
                    fonts.DeleteSIF(font.name, Flash);
                }
                // A null name with the RAM destination purges every RAM font, as the delete test
                // shows; flash fonts have to be deleted one by one by name.
                fonts.DeleteSIF(null, Ram);
            }
            finally
            {
                // In finally, so the folder is removed even if a pad call throws.
                Directory.Delete(dir, true);
            }
        }

        /// <summary>Writes name.sif: a 16-byte header, then numbered data up to size bytes.</summary>
        private string Sif(string name, int size, uint id = 0x50495547, int field = -1, ushort value = 0)
        {
            byte[] file = new byte[size];
            // Data bytes follow i*7 mod 251, so a lost or reordered chunk changes the compared
            // bytes; for example, byte 16 is 112.
            for (int i = 16; i < size; i++) file[i] = (byte)(i * 7 % 251);
            BitConverter.GetBytes(id).CopyTo(file, 0);
            for (int f = 0; f < 6; f++)
            {
                // Field f sits at byte 4+2f. With field -1 all six fields keep their GoodHeader
                // values; otherwise only that one field gets value.
                BitConverter.GetBytes(f == field ? value : GoodHeader[f]).CopyTo(file, 4 + 2 * f);
            }
            string path = Path.Combine(dir, name + ".sif");
            File.WriteAllBytes(path, file);
            return path;
        }

        private static byte[] Data(int mark, byte reportID)
        {
            // Joins the payloads of the matching reports: bytes 1-2 are the little-endian payload
            // length and the payload starts at byte 3, so padding past that length is dropped.
            return Pad.Sent(mark, reportID).SelectMany(r => r.Skip(3).Take(Pad.U16(r, 1))).ToArray();
        }

        private static byte[] ReportIDs(int mark)
        {
            // The first two hex digits of each trace line after mark, giving the report IDs in the
            // order they were sent.
            return File.ReadAllLines(Pad.TraceFile).Skip(mark).Select(l => Convert.ToByte(l.Substring(0, 2), 16)).ToArray();
        }

        [Fact]
        public void DownloadToFlashSendsTheFileInChunksThenRegistersItsId()
        {
            string name = new string('f', 32);            // the longest name allowed
            string path = Sif(name, 2500);
            int space = pad.Vision.AvailableStorageSpace;
            int mark = Pad.Mark();

            fonts.DownloadSIF(path, 200, Flash);

            // Two 0x29 reports bracket four 0x2a chunks: 2500 bytes at 960 per chunk give 960, 960
            // and 580, then an empty chunk.
            Assert.Equal(new byte[] { 0x29, 0x2a, 0x2a, 0x2a, 0x2a, 0x29 }, ReportIDs(mark));
            var opens = Pad.Sent(mark, 0x29);
            // Both 0x29 reports carry the font id at byte 6, the name length at byte 7 and the
            // ASCII name after it; they differ in the usage byte, 0x21 then 0x23.
            foreach (var (open, usage) in new[] { (opens[0], 0x21), (opens[1], 0x23) })
            {
                Assert.Equal(usage, open[1]);
                Assert.Equal(200, open[6]);
                Assert.Equal(name, System.Text.Encoding.ASCII.GetString(open, 8, open[7]));
            }
            // Only the first 0x29 report is checked for the file size, read from bytes 2 to 5.
            Assert.Equal(2500, BitConverter.ToInt32(opens[0], 2));
            Assert.Equal(new[] { 960, 960, 580, 0 }, Pad.Sent(mark, 0x2a).Select(r => (int)Pad.U16(r, 1)));
            // The reassembled payload must equal the whole file, header included.
            Assert.Equal(File.ReadAllBytes(path), Data(mark, 0x2a));

            FontEntry font = Assert.Single(fonts.GetFontListFromFlash);
            Assert.Equal(name, font.name);
            Assert.Equal(2500, font.size);
            // The 2500 bytes use 3 units of space, which matches sizes counted in 1024-byte blocks
            // rounded up.
            Assert.Equal(space - 3, pad.Vision.AvailableStorageSpace);
        }

        [Fact]
        public void DownloadToRamSendsTheFileWithoutRegistering()
        {
            string path = Sif("ramfont", 1920);           // an exact multiple of the 960-byte chunk
            int space = pad.Vision.AvailableRAMSpace;
            int mark = Pad.Mark();

            fonts.DownloadSIF(path, 224, Ram);

            // A RAM download sends a single 0x29 report, with usage 0x24, and carries its data in
            // 0x26 reports instead of 0x2a.
            byte[] open = Assert.Single(Pad.Sent(mark, 0x29));
            Assert.Equal(0x24, open[1]);
            Assert.Equal(1920, BitConverter.ToInt32(open, 2));
            Assert.Equal(File.ReadAllBytes(path), Data(mark, 0x26));
            // 1920 bytes split into two full 960-byte chunks, followed by the empty closing chunk.
            Assert.Equal(new[] { 960, 960, 0 }, Pad.Sent(mark, 0x26).Select(r => (int)Pad.U16(r, 1)));
            Assert.Empty(Pad.Sent(mark, 0x2a));

            FontEntry font = Assert.Single(fonts.GetFontListFromRAM);
            // The RAM list keys each entry by the id passed to DownloadSIF.
            Assert.Equal(224, font.id);
            Assert.Equal("ramfont", font.name);
            Assert.Equal(1920, font.size);
            // 1920 bytes take 2 units.
            Assert.Equal(space - 2, pad.Vision.AvailableRAMSpace);
            Assert.Empty(fonts.GetFontListFromFlash);
        }

        [Fact]
        public void DeleteRemovesOneFlashFontByNameAndPurgesAllRamFonts()
        {
            string keep = Sif("keep", 2500), drop = Sif("drop", 3100);
            fonts.DownloadSIF(keep, 201, Flash);
            fonts.DownloadSIF(drop, 202, Flash);
            fonts.DownloadSIF(Sif("ram1", 1500), 210, Ram);
            fonts.DownloadSIF(Sif("ram2", 1700), 211, Ram);
            // Flash entries are listed by slot index, RAM entries by font id.
            Assert.Equal(new[] { "0 keep 2500", "1 drop 3100" }, fonts.GetFontListFromFlash.Select(f => f.id + " " + f.name + " " + f.size));
            Assert.Equal(new[] { "210 ram1 1500", "211 ram2 1700" }, fonts.GetFontListFromRAM.Select(f => f.id + " " + f.name + " " + f.size));
            int mark = Pad.Mark();

            // The path is passed, yet the delete report carries only "drop", so the name is taken
            // without folder or extension.
            Assert.True(fonts.DeleteSIF(drop, Flash));
            Assert.True(fonts.DeleteSIF(null, Ram));

            Assert.Equal("keep", Assert.Single(fonts.GetFontListFromFlash).name);
            // Only the 3 units used by keep remain after drop is gone.
            Assert.Equal(pad.Vision.TotalFlashSpace - 3, pad.Vision.AvailableStorageSpace);
            byte[] delete = Assert.Single(Pad.Sent(mark, 0x29));
            Assert.Equal(0x22, delete[1]);
            Assert.Equal("drop", System.Text.Encoding.ASCII.GetString(delete, 8, delete[7]));
            // The RAM purge sends one 0x25 report.
            Assert.Single(Pad.Sent(mark, 0x25));
            Assert.Empty(fonts.GetFontListFromRAM);
            Assert.Equal(pad.Vision.TotalRAMSpace, pad.Vision.AvailableRAMSpace);
        }

        [Fact]
        public void BadFontFilesAreRefusedBeforeAnythingIsSent()
        {
            int mark = Pad.Mark();

            Assert.Equal(HERROR.F_SIF_NOTFOUND, Pad.Error(() => fonts.DownloadSIF(Path.Combine(dir, "missing.sif"), 200, Flash)));
            Assert.Equal(HERROR.F_SIF_ERROR, Pad.Error(() => fonts.DownloadSIF(Sif(new string('n', 33), 2500), 200, Flash)));
            Assert.Equal(HERROR.F_SIF_ERROR, Pad.Error(() => fonts.DownloadSIF(Sif("badid", 2500, id: 0x50495546), 200, Flash)));
            // Each bad value is placed alone in an otherwise good header: Baseline at 0 or 4095,
            // NumAreas at 4095, and LHeight and CHeight at 0 or 65535.
            foreach (var (field, value) in new[] { (Baseline, 0), (Baseline, 4095), (NumAreas, 4095),
                (LHeight, 0), (LHeight, 65535), (CHeight, 0), (CHeight, 65535) })
            {
                string path = Sif("bad" + field + "_" + value, 2500, field: field, value: (ushort)value);
                Assert.Equal(HERROR.F_SIF_ERROR, Pad.Error(() => fonts.DownloadSIF(path, 224, Ram)));
            }

            // Equal line counts mean that nothing at all reached the pad, not only that no font
            // reports did.
            Assert.Equal(mark, Pad.Mark());
            Assert.Empty(fonts.GetFontListFromFlash);
            Assert.Empty(fonts.GetFontListFromRAM);
        }

        [Fact]
        public void BadArgumentsAndFilesLargerThanTheFreeSpaceAreRefused()
        {
            // Leaves RAM partly used, so the RAM limit is tested against the remaining space
            // rather than the total.
            fonts.DownloadSIF(Sif("resident", 2500), 200, Ram);  // RAM is then partly used
            string good = Sif("good", 2500);
            // One byte more than the free space in 1024-byte units; for example, 50 free units
            // give 51201 bytes.
            string tooBigForRam = Sif("bigram", pad.Vision.AvailableRAMSpace * 1024 + 1);
            string tooBigForFlash = Sif("bigflash", pad.Vision.AvailableStorageSpace * 1024 + 1);
            int mark = Pad.Mark();

            // 199 and 225 lie just outside 200 to 224, the range the successful downloads use.
            foreach (byte id in new byte[] { 199, 225 })
            {
                Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => fonts.DownloadSIF(good, id, Ram)));
            }
            foreach (byte destination in new byte[] { 0, 3 })
            {
                Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => fonts.DownloadSIF(good, 200, destination)));
                Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => fonts.DeleteSIF(good, destination)));
            }
            // A null name is accepted only for RAM; for flash it is reported as a font-file error.
            Assert.Equal(HERROR.F_SIF_ERROR, Pad.Error(() => fonts.DeleteSIF(null, Flash)));
            Assert.Equal(HERROR.F_STORAGEFULL, Pad.Error(() => fonts.DownloadSIF(tooBigForRam, 201, Ram)));
            Assert.Equal(HERROR.F_STORAGEFULL, Pad.Error(() => fonts.DownloadSIF(tooBigForFlash, 201, Flash)));

            Assert.Equal(mark, Pad.Mark());
            Assert.Equal("resident", Assert.Single(fonts.GetFontListFromRAM).name);
            // The refused calls must leave the resident RAM font in place and add no flash font.
            Assert.Empty(fonts.GetFontListFromFlash);
        }
    }
}
