/*
 * A timer moves the ruler to the mouse and copies the screen under it into the strip bitmap about
 * every 50 ms. OnPaint stretches that bitmap over the whole form. The copied area is the ruler's
 * size divided by the zoom factor, so stretching it enlarges it by that factor. Closing the form
 * stops the timer and frees the last bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DorvaTra
{
    /// <summary>
    /// A borderless, topmost strip that follows the mouse and shows the screen under it magnified
    /// by Core.Setting.ZoomRulerFactor.
    /// </summary>
    public class FZoomRuler : Form
    {
        private const int RulerWidth = 600;
        private const int RulerHeight = 80;
        /// <summary>
        /// 50 ms gives about twenty updates a second.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };
        private Bitmap strip;

        public FZoomRuler()
        {
            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(RulerWidth, RulerHeight);
            BackColor = ColorTranslator.FromHtml(Core.Setting.DefBackColor);
            DoubleBuffered = true;
            timer.Tick += (sender, e) => FollowMouse();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            FollowMouse();
            // Updates once at once, so the first paint shows the screen without waiting for the
            // first tick.
            timer.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timer.Dispose();
            strip?.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Takes the strip of screen around the mouse, of the ruler's size divided by the factor,
        /// and puts the ruler just below it.
        /// </summary>
        private void FollowMouse()
        {
            double factor = Core.Setting.ZoomRulerFactor;
            Point mouse = Cursor.Position;
            // With a factor of 2 the copied area is 300 by 40, and OnPaint stretches it to 600 by
            // 80.
            var source = new Size((int)(RulerWidth / factor), (int)(RulerHeight / factor));
            var origin = new Point(mouse.X - source.Width / 2, mouse.Y - source.Height / 2);
            // The ruler is centred on the mouse horizontally and sits 4 pixels below the copied
            // area, so it never appears in its own copy.
            Location = new Point(mouse.X - RulerWidth / 2, origin.Y + source.Height + 4);

            var bitmap = new Bitmap(source.Width, source.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(BackColor);
                g.CopyFromScreen(origin, Point.Empty, source);
            }
            // The old bitmap is freed only after the new one is ready, so OnPaint never draws a
            // freed bitmap.
            strip?.Dispose();
            strip = bitmap;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (strip == null)
                return;
            // Nearest-neighbour scaling shows each screen pixel as a sharp block instead of
            // blurring it.
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            e.Graphics.DrawImage(strip, ClientRectangle);
        }
    }
}
