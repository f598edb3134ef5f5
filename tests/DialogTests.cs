/*
 * Opens the properties dialog on the shared pad, checks the About list and the flash space label,
 * then raises the pen width and applies it. It checks the settings report that Apply sends and
 * that Cancel sends none, and finally restores the screen saver mode and the factory defaults for
 * later tests.
 */
using System.Linq;
using System.Windows.Forms;
using Garvoria.Control;
using Garvoria.ePad.ePadVision;
using Xunit;

namespace ePadTests
{
    [Collection("pad")]
    public class DialogTests
    {
        private readonly Pad pad;

        public DialogTests(Pad pad)
        {
            this.pad = pad;
        }

        /// <summary>
        /// Searches nested controls too, and Single throws unless exactly one control has the name.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : System.Windows.Forms.Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void DialogShowsThePadAndAppliesAChangedSetting()
        {
            ScreenSaver ss = pad.Vision.ScreenSaver;
            ImageDisplayMode mode = ss.DisplayMode;
            // A non-default mode is set first so the test can check that Apply keeps it.
            ss.DisplayMode = ImageDisplayMode.FROMTOP;
            try
            {
                using (frmProperties dialog = new frmProperties(pad.Vision))
                {
                    dialog.Show();
                    ListView about = Find<ListView>(dialog, "lvAbout");
                    // Column 2 holds the value: the firmware revision 0x0102 and build 1234 appear
                    // as "1.02 R1234".
                    Assert.Contains(about.Items.Cast<ListViewItem>(), item => item.SubItems[2].Text == "1.02 R1234");
                    Assert.Contains(about.Items.Cast<ListViewItem>(), item => item.SubItems[2].Text == "0123456789ABCDEF");
                    Assert.Equal(8192 + " KB", Find<Label>(dialog, "SpaceInFlash").Text.Split(':').Last().Trim());

                    NumericUpDown penWidth = Find<NumericUpDown>(dialog, "numInkWidth");
                    // Width 2 is expected at this point, and the reset in finally restores it for
                    // the next run.
                    Assert.Equal(2, penWidth.Value);
                    penWidth.Value = 6;
                    Button apply = Find<Button>(dialog, "btnApply");
                    // Changing a value enables Apply.
                    Assert.True(apply.Enabled);

                    int mark = Pad.Mark();
                    apply.PerformClick();

                    // Byte 14 of the 0x08 report carries the pen width.
                    Assert.Equal(6, Assert.Single(Pad.Sent(mark, 0x08))[14]);
                    Assert.Equal(6, pad.Vision.SignaturePad.InkRegion.PenWidth);
                    // The screen saver keeps its mode and is stored on the device.
                    Assert.Equal(ImageDisplayMode.FROMTOP, ss.DisplayMode);
                    Assert.NotEmpty(Pad.Sent(mark, 0x1B));
                    // Once applied, nothing is pending, so Apply is disabled again.
                    Assert.False(apply.Enabled);

                    penWidth.Value = 3;
                    mark = Pad.Mark();
                    Find<Button>(dialog, "btnCancel").PerformClick();
                    // Cancel drops the pending width 3 without sending a settings report.
                    Assert.Empty(Pad.Sent(mark, 0x08));
                }
            }
            finally
            {
                ss.DisplayMode = mode;
                pad.Vision.ResetDefaults(DeviceDefaults.FACTORYDEFAULT);
            }
        }
    }
}
