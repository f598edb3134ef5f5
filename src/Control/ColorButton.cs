/*
 * Button that shows a colour swatch. Clicking it opens a ColorDialog preset to Color; OK stores the
 * picked colour and raises Changed. Setting Color from code does not raise Changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garvoria.Control.CustomControls
{
    [System.Runtime.InteropServices.ComVisible(false)]

    class ColorButton : Button
    {
        private Color m_Color = Color.Black;

        public event EventHandler Changed;

        /// <summary>
        /// The colour shown on the button.
        /// </summary>
        public Color Color
        {
            get { return m_Color; }
            set
            {
                m_Color = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Caption text only; stored, not shown.
        /// </summary>
        public string Automatic { get; set; }

        /// <summary>
        /// Caption text only; stored, not shown.
        /// </summary>
        public string MoreColors { get; set; }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = m_Color;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Color = dlg.Color;
                    if (Changed != null)
                        Changed(this, EventArgs.Empty);
                }
            }
        }

        // The swatch is painted over the button face rather than set as BackColor, because with
        // UseVisualStyleBackColor = true (as frmProperties sets it) BackColor is not drawn.
        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            Rectangle swatch = ClientRectangle;
            swatch.Inflate(-4, -4);
            if (swatch.Width <= 0 || swatch.Height <= 0)
                return;

            using (SolidBrush brush = new SolidBrush(m_Color))
            {
                pevent.Graphics.FillRectangle(brush, swatch);
            }
            pevent.Graphics.DrawRectangle(SystemPens.ControlDark, swatch);
        }
    }
}
