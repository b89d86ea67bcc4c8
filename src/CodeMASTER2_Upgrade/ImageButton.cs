/*
 * A button control that shows one of several images depending on a state field, then draws its
 * caption aligned on top. Mouse handlers, Enabled changes and SetButtonState write the state, and
 * OnPaint reads it through doPaint. When the parent implements IControlBackground, background
 * painting copies the part of the parent's bitmap that lies under the button so the button seems
 * to sit on it. Each image setter repaints only while the button is in the state that image is
 * tied to. Other settings take effect at the next repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;

namespace CodeMASTER2_Upgrade
{
	public class ImageButton : System.Windows.Forms.Control
	{
        #region Enums
        /// <summary>
        /// Over, Pressed, Disabled and Normal are the values this class assigns itself on mouse and
        /// Enabled changes, while Pushed is set here only through SetButtonState.
        /// </summary>
        public enum ButtonState:int
		{
			All = 18176,
			Checked = 1024,
			Flat = 16384,
			Inactive = 256,
			Normal = 0,
			Pushed = 512,
			Over = 513,
			Pressed = 514,
			Disabled = 515
		}

        /// <summary>
        /// OnPaint turns this into a caption position, and MiddleCenter is also the fallback for
        /// any value outside the list.
        /// </summary>
        public enum Contents2DAlignment : int
		{
			TopLeft = 0,
			TopCenter = 1,
			TopRight = 2,
			MiddleLeft = 3,
			MiddleCenter = 4,
			MiddleRight = 5,
			BottomLeft = 6,
			BottomCenter = 7,
			BottomRight = 8
		}
        #endregion Enums
        #region Fields
        /// <summary>
        /// Starts as Normal, the default enum value, and is read by OnPaint to choose both the
        /// image and the caption offset.
        /// </summary>
        protected ButtonState state;
		protected Image image = null;
        protected Image disabledImage = null;
        protected Image overImage = null;
        protected Image pressedImage = null;
        protected Image pushedImage = null;
		/// <summary>
		/// Added to the caption position only while the state is Pressed, so (2, 2) moves the text
		/// 2 pixels right and 2 down during a press.
		/// </summary>
		protected Point textOffset = new Point(2, 2);
		protected DialogResult dialogResult;
		protected bool isDefault;

        protected Contents2DAlignment textAlign = Contents2DAlignment.BottomCenter;
        public Control BackControl;
        #endregion


        /// <summary>
        /// Used by doPaint as a colour key only when isTransparentImage is true, and pixels of
        /// exactly this colour let the background show through.
        /// </summary>
        protected System.Drawing.Color colorTransparent;
		protected bool isTransparentImage;


		#region "------ CONSTRUCTION "
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent gives a new button a 32 by 32 size.
		/// </summary>
		public ImageButton()
		{
            InitializeComponent();
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is only disposed on explicit disposal, not when called from a finalizer.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
        #endregion


        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // ImageButton
            //
            this.Size = new System.Drawing.Size(32, 32);
            this.ResumeLayout(false);

        }
        #endregion Initialize
        #region Properties
        /// <summary>
        /// No repaint is requested here, so a new alignment shows at the next paint.
        /// </summary>
        public Contents2DAlignment CaptionAlign
        {
            set
            {
                textAlign = value;
            }
            get
            {
                return textAlign;
            }
        }

        public bool IsTransparentImage
        {
            set
            {
                isTransparentImage = value;
            }
            get
            {
                return isTransparentImage;
            }
        }

        public System.Drawing.Color TransparentColor
        {
            set
            {
                colorTransparent = value;
            }
            get
            {
                return colorTransparent;
            }
        }


        /// <summary>
        /// Assigning the same image again returns early without a repaint.
        /// </summary>
        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                if (image == value)
                    return;
                else
                    image = value;
                if (state == ButtonState.Normal)
                    this.Invalidate();
            }
        }

        public Image DisabledImage
        {
            get
            {
                return disabledImage;
            }
            set
            {
                if (disabledImage == value)
                    return;
                else
                    disabledImage = value;
                if (state == ButtonState.Disabled)
                    this.Invalidate();
            }
        }

        public Image OverImage
        {
            get
            {
                return overImage;
            }
            set
            {
                if (overImage == value)
                    return;
                else
                    overImage = value;
                if (state == ButtonState.Over)
                    this.Invalidate();
            }
        }

        public Image PressedImage
        {
            get
            {
                return pressedImage;
            }
            set
            {
                if (pressedImage == value)
                    return;
                else
                    pressedImage = value;
                if (state == ButtonState.Pressed)
                    this.Invalidate();
            }
        }

        public Image PushedImage
        {
            get
            {
                return pushedImage;
            }
            set
            {
                if (pushedImage == value)
                    return;
                else
                    pushedImage = value;
                if (state == ButtonState.Pushed)
                    this.Invalidate();
            }
        }
        // USE THIS METHOD TO CHANGE THE BUTTON STATE TO PUSHED. SET VALUE TO ButtonState.Pushed.
        public void SetButtonState(ButtonState value)
        {
            state = value;
            this.Invalidate();
        }

        /// <summary>
        /// The override only forwards to the base property, and the attribute affects how designers
        /// treat the default value.
        /// </summary>
        [DefaultValue(null)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        public Point TextOffset
        {
            set
            {
                textOffset = value;
            }
            get
            {
                return textOffset;
            }
        }
        /// <summary>
        /// Read-only, and only changed through SetButtonState, the mouse handlers and
        /// OnEnabledChanged.
        /// </summary>
        public ButtonState CurrentButtonState
        {
            get
            {
                return state;
            }
        }
        #endregion Properties
        #region Overrides
        /// <summary>
        /// Capturing the mouse lets the matching mouse-up reach this control even if the pointer is
        /// released outside it, and the state becomes Pressed here with no Disabled check.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.Capture = true;
            state = ButtonState.Pressed;
            this.Invalidate();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Releasing the press returns to Normal even if the pointer is still over the button, and
        /// Over comes back only on the next move.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.Capture = false;
            if (state == ButtonState.Disabled)
            {
            }
            else
            {
                state = ButtonState.Normal;

                this.Invalidate();
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Every move, including one while the button is held, switches the state to Over,
        /// repaints, and releases the capture taken in OnMouseDown.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            this.Capture = false;
            if (state == ButtonState.Disabled)
            {
            }
            else
            {
                state = ButtonState.Over;
                this.Invalidate();
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// True when the point lies inside the client area, so for a width of 32 only x from 0 to
        /// 31 counts.
        /// </summary>
        private bool InClient(int x, int y)
        {
            return (x >= 0 && x < this.ClientRectangle.Width &&
                y >= 0 && y < this.ClientRectangle.Height);
        }

        /// <summary>
        /// Re-enabling always gives Normal, so a Pushed state set earlier is not restored.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            if (this.Enabled == false)
                state = ButtonState.Disabled;
            else
                state = ButtonState.Normal;
            Invalidate();
            base.OnEnabledChanged(e);
        }


        /// <summary>
        /// Repainting here makes the new caption appear at once.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
		{
			this.Invalidate();
			base.OnTextChanged(e);
		}

        /// <summary>
        /// Set to true the first time the parent implements IControlBackground and never reset.
        /// </summary>
        protected bool HasBackground = false;

        /// <summary>
        /// Using this.Bounds as the source rectangle copies the parent pixels under the button, so
        /// a 32 by 32 button at (100, 50) draws parent pixels 100 to 131 and 50 to 81 at its own
        /// origin. If the parent implements the interface but has no bitmap, nothing is painted
        /// here.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            IControlBackground pa = Parent as IControlBackground;
            if (pa == null)
            {
                base.OnPaintBackground(e);
            }
            else
            {
                HasBackground = true;
                if (pa.BackgroundImage != null)
                {
                    e.Graphics.DrawImage(pa.BackgroundImage, 0, 0, this.Bounds, GraphicsUnit.Pixel);
                }
            }
        }

        /// <summary>
        /// The image is drawn before the caption, so the text always lies on top of it.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            doPaint(e.Graphics, state);

            if (!this.Visible)
                return;

            // Disabled buttons get gray text, and the brush is created before the text check so
            // the Dispose at the end runs on every path past the visibility check.
            Brush br = this.Enabled ? new SolidBrush(this.ForeColor) : new SolidBrush(Color.Gray);
            if (this.Text != null && this.Text.Length > 0)
            {
                SizeF sf = e.Graphics.MeasureString(this.Text, this.Font);
                Point pt;

                // Centred cases halve the free space, so a width of 100 and a text width of 30
                // give x = 35, left, top and bottom edges keep a 4 pixel margin, and TopRight sits
                // flush with the right edge.
                switch (textAlign)
                {
                    case Contents2DAlignment.TopLeft:
                        pt = new Point(4, 4);
                        break;
                    case Contents2DAlignment.TopCenter:
                        pt = new Point((int)((this.ClientRectangle.Width - sf.Width) / 2), 4);
                        break;
                    case Contents2DAlignment.TopRight:
                        pt = new Point((int)(this.ClientRectangle.Width - sf.Width), 4);
                        break;
                    case Contents2DAlignment.MiddleLeft:
                        pt = new Point(4, (int)((this.ClientRectangle.Height - sf.Height) / 2));
                        break;
                    case Contents2DAlignment.MiddleRight:
                        pt = new Point((int)(this.ClientRectangle.Width - sf.Width - 4), (int)((this.ClientRectangle.Height - sf.Height) / 2));
                        break;
                    case Contents2DAlignment.BottomLeft:
                        pt = new Point(4, (int)(this.ClientRectangle.Height - sf.Height - 4));
                        break;
                    case Contents2DAlignment.BottomCenter:
                        pt = new Point((int)((this.ClientRectangle.Width - sf.Width) / 2), (int)(this.ClientRectangle.Height - sf.Height - 4));
                        break;
                    case Contents2DAlignment.BottomRight:
                        pt = new Point((int)(this.ClientRectangle.Width - sf.Width - 4), (int)(this.ClientRectangle.Height - sf.Height - 4));
                        break;
                    default:
                    case Contents2DAlignment.MiddleCenter:
                        pt = new Point((int)((this.ClientRectangle.Width - sf.Width) / 2), (int)((this.ClientRectangle.Height - sf.Height) / 2));
                        break;
                }
                if (state == ButtonState.Pressed)
                {
                    pt.X += textOffset.X;
                    pt.Y += textOffset.Y;
                }
                e.Graphics.DrawString(this.Text, this.Font, br, (float)pt.X, (float)pt.Y);
            }
            br.Dispose();
        }
        #endregion Overrides

        /// <summary>
        /// Takes the top-left pixel of the bitmap as its colour key.
        /// </summary>
        internal Color GetTransparentColor(Bitmap bm)
        {
            return bm.GetPixel(0, 0);
        }

        /// <summary>
        /// Draws into any Graphics for the given state, not only the stored one. The image is
        /// copied into a new Bitmap each call and disposed after drawing.
        /// </summary>
        public void doPaint(Graphics gx, ButtonState bs)
        {
            ImageAttributes imageAtt = new ImageAttributes();
            Image img = Image;
            // Pressed, Disabled, Over and Pushed have their own picture; Normal draws Image. A null
            // OverImage or PushedImage falls back to Image, a null PressedImage or DisabledImage
            // does not.
            if (bs == ButtonState.Pressed)
                img = PressedImage;
            else if (bs == ButtonState.Disabled)
                img = DisabledImage;
            else if (bs == ButtonState.Over && OverImage != null)
                img = OverImage;
            else if (bs == ButtonState.Pushed && PushedImage != null)
                img = PushedImage;
            // With no image for this state, the client area is filled with BackColor, which also
            // covers whatever OnPaintBackground copied from the parent.
            if (img != null)
            {
                Bitmap bm = new Bitmap(img);
                if (isTransparentImage == true)
                {
                    Color clr = colorTransparent;
                    // Passing the same colour as low and high keys makes exactly that one colour
                    // transparent.
                    imageAtt.SetColorKey(clr, clr);
                }

                // The source rectangle has the same size as the client area, so the image is drawn
                // at 1:1 from its top-left corner and cut off at the button's edges.
                gx.DrawImage(bm, ClientRectangle, 0, 0, ClientRectangle.Width, ClientRectangle.Height, GraphicsUnit.Pixel, imageAtt);
                bm.Dispose();

            }
            else
            {
                gx.Clear(this.BackColor);
            }
            imageAtt.Dispose();
        }


        // used for Dialog result
        public DialogResult DialogResult
        {
            get
            {
                return dialogResult;
            }
            set
            {
                // Values outside the DialogResult enum, such as (DialogResult)99, are ignored and
                // leave the previous result in place.
                if (Enum.IsDefined(typeof(DialogResult), value))
                    dialogResult = value;
            }
        }

        public void NotifyDefault(bool value)
        {
            // Only the flag is stored, and no repaint follows.
            if (isDefault != value)
                isDefault = value;
        }

        public void PerformClick()
        {
            // Raises Click only when enabled, without changing the state or repainting.
            if (this.Enabled)
                OnClick(EventArgs.Empty);
        }
    }
}
