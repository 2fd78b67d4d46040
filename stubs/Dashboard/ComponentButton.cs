// Stand-in for the Dashboard host program: a button drawn from three images (normal, hover, pressed).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace STOPNetwork.Dashboard.Components.Controls
{
    public class ComponentButton : Control
    {
        private Bitmap[] images;
        private int frame;

        public Bitmap[] Images
        {
            get { return this.images; }
            set { this.images = value; this.Invalidate(); }
        }

        private void ShowFrame(int frame)
        {
            this.frame = frame;
            this.Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.ShowFrame(1);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.ShowFrame(0);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.ShowFrame(2);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.ShowFrame(this.ClientRectangle.Contains(e.Location) ? 1 : 0);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (this.images != null)
            {
                e.Graphics.DrawImage(this.images[this.frame], this.ClientRectangle);
            }
        }
    }
}
