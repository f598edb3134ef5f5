/*
 * Tests the widget calls on a shared Pad fixture by recording the reports they send and feeding in
 * notification reports. Each test takes Pad.Mark() first and then reads only later reports of one
 * leading report byte through Pad.Sent(mark, id), so earlier tests' traffic is ignored. The PIN
 * pad tests run DisplayPinPad on a worker task and wait until it has switched inking off before
 * they feed key clicks. They then check the answer string and the reports sent on the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Garvoria.ePad;
using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision;
using Xunit;

namespace ePadTests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another and hands each constructor the same
    /// Pad, so the marks taken here see only this test's reports.
    /// </summary>
    [Collection("pad")]
    public class WidgetTests
    {
        /// <summary>
        /// Layout() puts every generated layout in this namespace; a layout outside it fails schema
        /// checking.
        /// </summary>
        private const string NS = "http://tempuri.org/WidgetLayout.xsd";
        private readonly Pad pad;
        private readonly Widgets widgets;

        public WidgetTests(Pad pad)
        {
            this.pad = pad;
            widgets = pad.Vision.Widgets;
        }

        /// <summary>
        /// Defaults give a button inside every size and id limit, so each bad case below breaks
        /// exactly one limit.
        /// </summary>
        private static WidgetInfo Info(byte id, short width = 100, short height = 40, string text = "Hi")
        {
            return new WidgetInfo { WidgetID = id, WidgetType = WidgetType.BUTTON, Width = width, Height = height, Text = text };
        }

        /// <summary>Zero-terminated UTF-8 text of a report from offset.</summary>
        private static string Text(byte[] report, int offset)
        {
            // IndexOf returns -1 when no zero byte follows, and the text then runs to the end of
            // the report.
            int end = Array.IndexOf(report, (byte)0, offset);
            return Encoding.UTF8.GetString(report, offset, (end < 0 ? report.Length : end) - offset);
        }

        private static string Layout(params string[] attributes)
        {
            return "<Layout xmlns=\"" + NS + "\">" + string.Concat(attributes.Select(a => "<Widget " + a + "/>")) + "</Layout>";
        }

        private static string Key(PinPadControls id, string type = "Button", string text = null)
        {
            int n = (int)id;
            // Lays the keys out six to a row, 70 apart across and 35 down; for example an id of 8
            // gives X 140 and Y 35.
            return string.Format("ID=\"{0}\" Type=\"{1}\" Width=\"60\" Height=\"30\" X=\"{2}\" Y=\"{3}\"{4}",
                n, type, n % 6 * 70, n / 6 * 35, text == null ? "" : " Text=\"" + text + "\"");
        }

        /// <summary>A PIN pad whose function keys carry no Text.</summary>
        private static readonly string PinLayout = Layout(Key(PinPadControls.CONTENT, "Text", ""),
            Key(PinPadControls.NUM_1, text: "1"), Key(PinPadControls.NUM_3, text: "3"), Key(PinPadControls.NUM_9, text: "9"),
            Key(PinPadControls.NUM_0, text: "0"), Key(PinPadControls.FUN_BACKSPACE), Key(PinPadControls.FUN_SEC, "Checkbox"),
            Key(PinPadControls.FUN_OK), Key(PinPadControls.FUN_CANCEL));

        /// <summary>Notification input reports: a key CLICKED, the hide-input checkbox (un)CHECKED.</summary>
        private static string Click(PinPadControls key) { return string.Format("02 {0:x2} 04 05 00", (int)key); }
        private static string Hide(bool on) { return string.Format("02 1e 05 {0:x2} 00", on ? 3 : 4); }

        /// <summary>Turns inking on and returns the trace mark after it.</summary>
        private int EnableInk()
        {
            // The region is read, changed, and assigned back whole through the SignaturePad
            // property.
            InkRegion ink = pad.Vision.SignaturePad.InkRegion;
            ink.Enabled = true;
            ink.PenWidth = 2;
            pad.Vision.SignaturePad.InkRegion = ink;
            return Pad.Mark();
        }

        /// <summary>Starts the PIN pad in the background and waits until it turned inking off.</summary>
        private static Task<string> Start(int mark, Func<string> display)
        {
            Task<string> run = Task.Run(display);
            // Report 0x08 is the inking report, and the first one after the mark shows that
            // DisplayPinPad has begun; clicks fed in before that could be missed.
            Assert.True(Pad.WaitUntil(() => Pad.Sent(mark, 0x08).Count > 0), "the PIN pad did not start");
            return run;
        }

        private static string Answer(Task<string> run)
        {
            // Bounds the wait at 5000 ms, so a pad that never answers fails the test instead of
            // hanging it.
            Assert.True(run.Wait(5000), "the PIN pad did not return");
            return run.Result;
        }

        #region Widgets
        [Fact]
        public void CreateWidgetSendsItsFieldsAndUtf8Text()
        {
            int mark = Pad.Mark();
            widgets.CreateWidget(new WidgetInfo { WidgetID = 7, WidgetType = WidgetType.BUTTON, FontID = 3, Width = 120, Height = 50,
                BgColor = new LCDColor { Red = 1, Green = 2, Blue = 3, Alpha = 4 }, FgColor = new LCDColor { Red = 5, Green = 6, Blue = 7, Alpha = 8 },
                Left = 0x0102, Top = 0x0304, Effect = WidgetEffect.SIMPLE, GroupID = 9, Text = "Sign" });
            widgets.UniCreateWidget(Info(8, text: "Grüße"));

            // Both create calls send report 30, so a UTF-8 caption travels in the same report as a
            // plain one.
            List<byte[]> sent = Pad.Sent(mark, 30);
            Assert.Equal(2, sent.Count);
            byte[] r = sent[0];
            // Byte 1 is the id, byte 2 the type, byte 3 the font, bytes 4 to 7 the background
            // RGBA, and bytes 8 to 11 the foreground RGBA.
            Assert.Equal(new byte[] { 7, (byte)WidgetType.BUTTON, 3, 1, 2, 3, 4, 5, 6, 7, 8 }, r.Skip(1).Take(11));
            // Left, top, width, and height follow as 16-bit values at offsets 12, 14, 16, and 18,
            // so 0x0102 and 0x0304 show their byte order.
            Assert.Equal(new ushort[] { 0x0102, 0x0304, 120, 50 }, new[] { 12, 14, 16, 18 }.Select(o => Pad.U16(r, o)));
            // Offsets 20 to 22 hold the effect, the group id, and a third byte, and the caption
            // starts at offset 25.
            Assert.Equal(new byte[] { 1, 9, 1 }, r.Skip(20).Take(3));
            Assert.Equal("Sign", Text(r, 25));
            Assert.Equal(8, sent[1][1]);
            Assert.Equal("Grüße", Text(sent[1], 25));
        }

        [Fact]
        public void SetWidgetTextSendsTextReport()
        {
            int mark = Pad.Mark();
            widgets.SetWidgetText(12, "abc");
            widgets.UniSetWidgetText(200, "€1");

            List<byte[]> sent = Pad.Sent(mark, 31);
            Assert.Equal(2, sent.Count);
            // The text report carries the widget id at byte 1 and the zero-terminated text from
            // byte 3 on.
            Assert.Equal(new byte[] { 31, 12, 1 }, sent[0].Take(3));
            Assert.Equal("abc", Text(sent[0], 3));
            Assert.Equal(200, sent[1][1]);
            Assert.Equal("€1", Text(sent[1], 3));
        }

        [Fact]
        public void WidgetCommandsSendCommandReports()
        {
            int mark = Pad.Mark();
            widgets.EnableWidget(3, true);
            widgets.EnableWidget(3, false);
            widgets.ShowWidget(4, false);
            widgets.MoveWidget(5, 300, 260);
            widgets.SetWidgetChecked(6, true);
            widgets.DeleteWidget(7);
            widgets.RemoveAllWidgets();

            List<byte[]> sent = Pad.Sent(mark, 0x1C);
            // Each command report holds the widget id, a command code, and a flag in bytes 1 to 3;
            // RemoveAllWidgets uses id 0, and MoveWidget leaves its flag at 0.
            Assert.Equal(new[] { "3 2 1", "3 2 0", "4 3 0", "5 4 0", "6 5 1", "7 1 0", "0 6 0" },
                sent.Select(r => r[1] + " " + r[2] + " " + r[3]));
            // The move coordinates follow as 16-bit values at offsets 4 and 6.
            Assert.Equal(300, Pad.U16(sent[3], 4));
            Assert.Equal(260, Pad.U16(sent[3], 6));
        }

        [Fact]
        public void OutOfRangeIdsSizesAndNullTextThrowInvalidValueAndSendNothing()
        {
            int mark = Pad.Mark();
            // Ids must lie in 1 to 200, widths in 40 to 480, and heights in 20 to 272, and text
            // must not be null; each entry breaks one of these.
            var bad = new List<Action>
            {
                () => widgets.CreateWidget(Info(0)), () => widgets.UniCreateWidget(Info(201)),
                () => widgets.CreateWidget(Info(1, width: 39)), () => widgets.CreateWidget(Info(1, width: 481)),
                () => widgets.UniCreateWidget(Info(1, height: 19)), () => widgets.UniCreateWidget(Info(1, height: 273)),
                () => widgets.SetWidgetText(0, "x"), () => widgets.UniSetWidgetText(201, "x"), () => widgets.SetWidgetText(1, null),
                () => widgets.EnableWidget(0, true), () => widgets.ShowWidget(201, true), () => widgets.MoveWidget(0, 1, 1),
                () => widgets.SetWidgetChecked(201, true), () => widgets.DeleteWidget(0),
            };
            foreach (Action action in bad)
            {
                Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(action));
            }
            // An unchanged mark means that no rejected call sent a report before it threw.
            Assert.Equal(mark, Pad.Mark());

            // The limits themselves are valid.
            widgets.CreateWidget(Info(1, 40, 20));
            widgets.CreateWidget(Info(200, 480, 272));
            Assert.Equal(2, Pad.Sent(mark, 30).Count);
        }

        [Fact]
        public void WidgetNotificationRaisesBothEvents()
        {
            widgets.RemoveAllWidgets();    // leaves PIN pad mode, which a failed DisplayPinPad keeps on
            var seen = new List<string>();
            // Both handlers lock the list because the events may be raised off the test thread.
            EventDataDelegate onNote = (id, type, code, data) => { lock (seen) seen.Add(string.Join(" ", "data", id, type, code, BitConverter.ToString(data))); };
            WEventDataDelegate onEvent = (id, type, code) => { lock (seen) seen.Add(string.Join(" ", "wgt", id, type, code)); };
            pad.Vision.NotificationDataEvent += onNote;
            pad.Vision.WgtEvent += onEvent;
            try
            {
                // This input must raise both events for widget 5, BUTTON, CLICKED, and only
                // NotificationDataEvent gets the two trailing bytes AA BB.
                Pad.Input("02 05 04 05 02 aa bb");
                Assert.True(Pad.WaitUntil(() => seen.Count == 2));
            }
            finally
            {
                pad.Vision.NotificationDataEvent -= onNote;
                pad.Vision.WgtEvent -= onEvent;
            }
            Assert.Equal(new[] { "data 5 BUTTON CLICKED AA-BB", "wgt 5 BUTTON CLICKED" }, seen);
        }
        #endregion

        #region LoadWidgetLayout
        [Fact]
        public void LoadWidgetLayoutCreatesEachWidget()
        {
            int mark = Pad.Mark();
            widgets.LoadWidgetLayout(Layout(
                "ID=\"21\" Type=\"Text\" Width=\"200\" Height=\"30\" X=\"10\" Y=\"20\" Text=\"Name\" FontName=\"SAN_B_16\" BGColor=\"#102030\" Effect=\"NONE\"",
                "ID=\"22\" Type=\"RadioButton\" Width=\"80\" Height=\"40\" X=\"300\" Y=\"200\" GrpID=\"4\" FGColor=\"Red\""));

            List<byte[]> sent = Pad.Sent(mark, 30);
            Assert.Equal(2, sent.Count);
            byte[] text = sent[0], radio = sent[1];
            // The text widget takes its background #102030 with alpha 255 and a default opaque
            // black foreground, and its font comes from the FontName attribute.
            Assert.Equal(new byte[] { 21, (byte)WidgetType.TEXT, (byte)FontID.SAN_B_16, 0x10, 0x20, 0x30, 255, 0, 0, 0, 255 }, text.Skip(1).Take(11));
            Assert.Equal(new ushort[] { 10, 20, 200, 30 }, new[] { 12, 14, 16, 18 }.Select(o => Pad.U16(text, o)));
            Assert.Equal((byte)WidgetEffect.NONE, text[20]);
            Assert.Equal("Name", Text(text, 25));
            Assert.Equal(new byte[] { 22, (byte)WidgetType.RADIOBUTTON }, radio.Skip(1).Take(2));
            // Without BGColor the background is opaque white, and the colour name Red becomes
            // 255,0,0,255.
            Assert.Equal(new byte[] { 255, 255, 255, 255, 255, 0, 0, 255 }, radio.Skip(4).Take(8));
            Assert.Equal(new ushort[] { 300, 200, 80, 40 }, new[] { 12, 14, 16, 18 }.Select(o => Pad.U16(radio, o)));
            // GrpID lands at offset 21, and a widget with no Text attribute sends an empty
            // caption.
            Assert.Equal(4, radio[21]);
            Assert.Equal("", Text(radio, 25));
        }

        [Fact]
        public void BadLayoutThrowsXmlExceptionAndSendsNothing()
        {
            string good = "ID=\"1\" Type=\"Button\" Width=\"60\" Height=\"30\"";
            var bad = new[]
            {
                Layout(good).Replace("</Layout>", ""),                                            // not well-formed
                Layout(good, "ID=\"2\" Type=\"Button\" Width=\"wide\" Height=\"30\""),              // not an unsignedShort
                Layout(good, good.Replace("ID=\"1\"", "ID=\"2\"") + " Colour=\"Red\""),              // undeclared attribute
                "<Layout><Widget " + good + "/></Layout>",                                        // outside the namespace
            };
            int mark = Pad.Mark();
            foreach (string layout in bad)
            {
                // Each bad layout is rejected as an XmlException before any widget report goes
                // out, so none of the layout is half-created.
                Assert.Throws<XmlException>(() => widgets.LoadWidgetLayout(layout));
            }
            Assert.Equal(mark, Pad.Mark());

            string output;
            // DisplayPinPad reports the malformed layout as F_INVALIDVALUE instead of letting the
            // XmlException through.
            Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => widgets.DisplayPinPad(bad[0], 1, out output)));
            Assert.Empty(Pad.Sent(mark, 30));
        }

        [Fact]
        public void LayoutWidthAllowedBySchemaButTooWideThrowsInvalidValue()
        {
            int mark = Pad.Mark();
            // 40000 passes the schema's unsignedShort type but exceeds the 480 width limit, so the
            // range check rejects it as F_INVALIDVALUE.
            Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() =>
                widgets.LoadWidgetLayout(Layout("ID=\"1\" Type=\"Button\" Width=\"40000\" Height=\"30\""))));
            Assert.Empty(Pad.Sent(mark, 30));
        }
        #endregion

        #region PIN pad
        [Fact]
        public void PinPadShowsDigitsOrStarsAndOkAnswersThemWhileInkingIsOff()
        {
            int mark = EnableInk();
            Task<string> run = Start(mark, () => { string o; widgets.DisplayPinPad(PinLayout, 0, out o); return o; });
            // Report 0x1C with command 6 is RemoveAllWidgets; the pad sends one at its start and
            // creates the nine layout widgets with report 30.
            Assert.Equal(1, Pad.Sent(mark, 0x1C).Count(r => r[2] == 6));
            Assert.Equal(9, Pad.Sent(mark, 30).Count);

            // Traced content: 1 gives "1", 0 gives "10", 3 gives "103", backspace gives "10", hide
            // on gives "**", 9 gives "***", and hide off gives "109".
            Pad.Input(Click(PinPadControls.NUM_1), Click(PinPadControls.NUM_0), Click(PinPadControls.NUM_3),
                Click(PinPadControls.FUN_BACKSPACE), Hide(true), Click(PinPadControls.NUM_9), Hide(false),
                Click(PinPadControls.FUN_OK));

            // OK answers the digits entered, here 109, followed by "_K", whether or not they were
            // hidden on screen.
            Assert.Equal("109_K", Answer(run));
            Assert.Equal(new[] { "1", "10", "103", "10", "**", "***", "109" },
                Pad.Sent(mark, 0x1F).Where(r => r[1] == (byte)PinPadControls.CONTENT).Select(r => Text(r, 3)));
            // Bit 0 of the inking reports goes off at start and back on at the end, and a second
            // RemoveAllWidgets clears the pad.
            Assert.Equal(new[] { 0, 1 }, Pad.Sent(mark, 0x08).Select(r => r[1] & 0x01));
            Assert.Equal(2, Pad.Sent(mark, 0x1C).Count(r => r[2] == 6));
        }

        [Fact]
        public void PinPadKeysWithoutTextGetDefaultCaptionsAndCancelAnswersCancel()
        {
            int mark = EnableInk();
            Task<string> run = Start(mark, () => { string o; widgets.DisplayPinPad(PinLayout, 0, out o); return o; });
            Pad.Input(Click(PinPadControls.NUM_3), Click(PinPadControls.FUN_CANCEL));

            Assert.Equal("CANCEL", Answer(run));
            // Keys without Text get the PinPadConstants default captions, while digit keys keep
            // their own text.
            Dictionary<int, string> captions = Pad.Sent(mark, 30).ToDictionary(r => (int)r[1], r => Text(r, 25));
            Assert.Equal(PinPadConstants.OK_BUTTON_DEFAULTTEXT, captions[(int)PinPadControls.FUN_OK]);
            Assert.Equal(PinPadConstants.CANCEL_BUTTON_DEFAULTTEXT, captions[(int)PinPadControls.FUN_CANCEL]);
            Assert.Equal(PinPadConstants.BACKSPACE_BUTTON_DEFAULTTEXT, captions[(int)PinPadControls.FUN_BACKSPACE]);
            Assert.Equal("3", captions[(int)PinPadControls.NUM_3]);
        }

        [Fact]
        public void PinPadTimeoutThrowsTimeout()
        {
            int mark = EnableInk();
            string output;
            // A timeout of 1 ends the pad without input, whereas 0 waits for OK or CANCEL in the
            // tests above.
            Assert.Equal(HERROR.F_TIMEOUT, Pad.Error(() => widgets.DisplayPinPad(PinLayout, 1, out output)));
            // Even on timeout, the widgets are removed and inking comes back on.
            Assert.Equal(2, Pad.Sent(mark, 0x1C).Count(r => r[2] == 6));
            Assert.Equal(new[] { 0, 1 }, Pad.Sent(mark, 0x08).Select(r => r[1] & 0x01));    // inking back on
        }

        [Fact]
        public void DisplayPinPadExReturnsResultAndAnswerOrTimeout()
        {
            int mark = EnableInk();
            // The worker returns the result code and the answer joined by a space, so "1 9_K"
            // means result 1 with answer 9_K.
            Task<string> run = Start(mark, () => { string o; int r; widgets.DisplayPinPadEx(PinLayout, 0, out o, out r); return r + " " + o; });
            Pad.Input(Click(PinPadControls.NUM_9), Click(PinPadControls.FUN_OK));
            Assert.Equal("1 9_K", Answer(run));

            string output;
            int code;
            widgets.DisplayPinPadEx(PinLayout, 1, out output, out code);
            // DisplayPinPadEx does not throw on timeout; it puts the HERROR value into the int
            // code and the text "PinPad timeout" into output.
            Assert.Equal(unchecked((int)HERROR.F_TIMEOUT), code);
            Assert.Equal("PinPad timeout", output);
        }
        #endregion
    }
}
