/*
 * A form that, once given a bitmap, paints it unscaled from the top-left corner instead of doing
 * its default painting, and exposes it through IControlBackground so child controls can copy it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CodeMASTER2_Upgrade
{
    public class GForm : Form, IControlBackground
    {
        private Bitmap background = null;

        protected override void OnPaint(PaintEventArgs e)
        { 
            if (background != null)
            {
                e.Graphics.DrawImage(background, 0, 0);
            }
            else
                base.OnPaint(e);
        }

        /// <summary>
        /// This stores the bitmap in its own field, separate from the base form's background image,
        /// and setting it does not repaint the form.
        /// </summary>
        public Bitmap BackgroundImage
        {
            get
            {
                return background;
            }
            set
            {
                background = value;
            }
        }

    }
}
