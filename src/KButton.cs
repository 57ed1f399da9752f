/*
 * A custom WinForms button that paints itself: a one-pixel border, a solid fill and a translucent
 * glass gradient whose look depends on a three-value state. The mouse enter, leave, down and up
 * overrides set that state and call Invalidate, and OnPaint then draws the background before the
 * centered text. Two path builders turn a rectangle and a set of corner flags into a closed
 * outline with small cut corners. Most appearance properties store their value and invalidate, so
 * a change shows on the next paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace KButton
{
	[Description("Telvenex Button Control")]
	[ToolboxBitmap(typeof(Button))]
	public sealed partial class KButton : Control
	{
	    /// <summary>
	    /// Defaults applied by the constructor; _DefaultSize also backs the DefaultSize override.
	    /// </summary>
	    private readonly Font _DefaultFont = new Font("Arial", 11, FontStyle.Bold);
	    private readonly Color _DefaultForeColor = Color.White;
	    private readonly Color _DefaultBackColor = Color.Transparent;
		private readonly Size _DefaultSize = new Size(175, 28);
		/// <summary>
		/// These are alpha components passed to Color.FromArgb, which accepts only 0 to 255; the
		/// properties do not check the range, so an out-of-range value throws when the control
		/// paints.
		/// </summary>
		private int _Alpha1 = 200;
		private int _Alpha2 = 50;
		private int _AlphaMouseOver = 50;
		private Color _BorderColor = Color.Black;
		/// <summary>
		/// Written by the mouse handlers and read by both paint methods to pick the variant to
		/// draw.
		/// </summary>
		private ButtonState _ButtonState = ButtonState.Normal;
		/// <summary>
		/// CornerRound only ever sets this to All or None.
		/// </summary>
		private Corners _Corners = Corners.All;
		private Color _GlassColor = Color.White;
	    private Color _GradientBackColor = Color.FromArgb(38, 55, 185);
		/// <summary>
		/// Backing store for Text; a null value reads back as an empty string.
		/// </summary>
		private string _Text;

		public KButton()
		{
			InitializeComponent();
            // SupportsTransparentBackColor must be set before BackColor is set to Transparent
            // below, because the base setter rejects a transparent color otherwise. ResizeRedraw
            // makes the centered text and the paths follow the new size.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.StandardClick | ControlStyles.SupportsTransparentBackColor | ControlStyles.DoubleBuffer, true);
			Font = _DefaultFont;
			ForeColor = _DefaultForeColor;
			BackColor = _DefaultBackColor;
			// Runs after InitializeComponent, so 175 by 28 replaces the 158 by 56 size set there.
			Size = _DefaultSize;
		}

        #region Events
        protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			// Each handler changes state and invalidates; painting happens later in OnPaint, not
			// here.
			_ButtonState = ButtonState.MouseOver;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			_ButtonState = ButtonState.Normal;
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Stays Pressed until the button is released.
			_ButtonState = ButtonState.Pressed;
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		    // Returns to MouseOver rather than Normal because the pointer is taken to still be
		    // over the control; OnMouseLeave sets Normal when it leaves.
		    _ButtonState = ButtonState.MouseOver;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Background first, so the text is drawn on top of the glass layers.
			PaintBackground(e);
			PaintText(e);
		}

	    private void PaintText(PaintEventArgs e)
	    {
	        Graphics g = e.Graphics;
	        SolidBrush foreBrush = new SolidBrush(ForeColor);
	        SizeF tSize = g.MeasureString(Text, Font);

	        // Integer halves center the measured text. Example: width 175 and text 60.4 wide give
	        // 87 - 30 = 57; height 28 and text 18.2 high give 14 - 9 = 5.
	        int tPosX = Size.Width/2 - (int) (tSize.Width/2);
	        int tPosY = Size.Height/2 - (int) (tSize.Height/2);
	        switch (_ButtonState)
	        {
	            case ButtonState.Normal:
	            case ButtonState.MouseOver:
	                g.DrawString(Text, Font, foreBrush, tPosX, tPosY);
	                break;
	            case ButtonState.Pressed:
	                // The pressed look shifts the text one pixel right and down.
	                g.DrawString(Text, Font, foreBrush, tPosX + 1, tPosY + 1);
	                break;
	        }

            foreBrush.Dispose();
	    }

	    private void PaintBackground(PaintEventArgs e)
	    {
	        Graphics g = e.Graphics;
	        // ClientRectangle starts at 0,0, so its width and height serve directly as
	        // coordinates.
	        Rectangle tRectangle = ClientRectangle;
	        g.SmoothingMode = SmoothingMode.Default;

	    	Pen BorderPen = new Pen(BorderColor);
			Pen LinePen = null;
	        SolidBrush GradientBackBrush = new SolidBrush(GradientBackColor);
	        SolidBrush MouseOverBrush = null;
	        LinearGradientBrush GlassLinearGradientBrush = null;
	        GraphicsPath MouseOverPath = null;
	        GraphicsPath GlassPath = null;
	        GraphicsPath PressedPath = null;
	        LinearGradientBrush PressedBrush = null;

	        // Zeichne den Rand
	        GraphicsPath FramePath = CreateBorderPath(0, 0, tRectangle.Width - 1, tRectangle.Height - 1, 2, _Corners);
	        // The border uses width - 1 and height - 1 so its right and bottom strokes land on the
	        // last pixel column and row; at 175 by 28 the right edge is x 174.
	        g.DrawPath(BorderPen, FramePath);

	        // Zeichne den Hintergrund
	        GraphicsPath GradientPath = CreateInnerPath(1, 1, tRectangle.Width - 2, tRectangle.Height - 2, 1, _Corners);
	        // The fill is inset one pixel so it sits inside the border.
	        g.FillPath(GradientBackBrush, GradientPath);

	        // The glass covers only the top half, so at most its top corners are cut.
	        Corners tGlassCorners = CornerRound ? Corners.TopLeft | Corners.TopRight : Corners.None;
            // Example: a height of 28 gives a glass band 13 rows high starting at y 1.
            GlassPath = CreateInnerPath(1, 1, tRectangle.Width - 2, (tRectangle.Height - 2)/2, 1, tGlassCorners);
	        // The vertical gradient fades from Alpha1 at the top to Alpha2 at the middle.
	        GlassLinearGradientBrush = new LinearGradientBrush(new Rectangle(1, 1, Width - 2, Height/2), Color.FromArgb(Alpha1, GlassColor), Color.FromArgb(Alpha2, GlassColor), LinearGradientMode.Vertical);

	        switch (_ButtonState)
	        {
	            case ButtonState.Normal:
	            {
	                // Normal adds a faint line at the midline, with alpha 5, under the glass band.
	                LinePen = new Pen(Color.FromArgb(5, GlassColor));
	                g.FillPath(GlassLinearGradientBrush, GlassPath);
	                g.DrawLine(LinePen, 1, Height/2, Width - 2, Height/2);
	                break;
	            }

	            case ButtonState.MouseOver:
	            {
	                g.FillPath(GlassLinearGradientBrush, GlassPath);
	                // Hover draws the glass, then lays a flat wash of GlassColor at AlphaMouseOver
	                // over the whole inner area.
	                MouseOverPath = CreateInnerPath(1, 1, tRectangle.Width - 2, tRectangle.Height - 2, 1);
	                MouseOverBrush = new SolidBrush(Color.FromArgb(AlphaMouseOver, _GlassColor));
	                g.FillPath(MouseOverBrush, MouseOverPath);
	                break;
	            }

	            case ButtonState.Pressed:
	            {
	                // Pressed draws no top glass; it fills the bottom half with the gradient
	                // reversed, Alpha2 at the midline to Alpha1 at the bottom.
	                Corners tPressedCorners = CornerRound ? Corners.BottomLeft | Corners.BottomRight : Corners.None;
	                int tPosY = tRectangle.Height/2;
	                int tDimX = tRectangle.Width - 2;
	                int tDimY = tPosY - 1;
	                // An odd height leaves one extra row below the midline, so the pressed fill
	                // grows by one row to reach the bottom. For example, a height of 29 gives tPosY
	                // 14 and tDimY 14, so the fill covers rows 14 to 28. A height of 28 gives
	                // tDimY 13, so it covers rows 14 to 27.
                    if (tRectangle.Height%2 != 0)
                        tDimY++;
	                PressedPath = CreateInnerPath(1, tPosY, tDimX, tDimY, 1, tPressedCorners);
	                // The brush rectangle starts one row above the fill and is one row taller, so
	                // the gradient spans the whole filled area.
	                PressedBrush = new LinearGradientBrush(new Rectangle(1, tPosY - 1, tDimX, tDimY + 1), Color.FromArgb(Alpha2, GlassColor), Color.FromArgb(Alpha1, GlassColor), LinearGradientMode.Vertical);
	                g.FillPath(PressedBrush, PressedPath);
	                break;
	            }
	        }

            // LinePen, MouseOverBrush, MouseOverPath, PressedPath and PressedBrush are created in
            // only one branch each, so they are disposed only when not null.
            BorderPen.Dispose();
            if (LinePen != null) LinePen.Dispose();
            GradientBackBrush.Dispose();
            FramePath.Dispose();
            GradientPath.Dispose();
            GlassLinearGradientBrush.Dispose();
            if (MouseOverBrush != null) MouseOverBrush.Dispose();
            GlassPath.Dispose();
            if (MouseOverPath != null) MouseOverPath.Dispose();
            if (PressedPath != null) PressedPath.Dispose();
            if (PressedBrush != null) PressedBrush.Dispose();
	    }
	    #endregion
	    #region Path

	    /// <summary>
	    /// Walks the corners clockwise from top right. A flagged corner adds one diagonal of length
	    /// pRadius; an unflagged one adds the sharp corner point and a step toward the next corner.
	    /// GraphicsPath joins each segment to the previous one, and CloseFigure adds the last edge.
	    /// Example with radius 2 and width 174: the top right cut runs from (172,0) to (174,2).
	    /// </summary>
	    private static GraphicsPath CreateBorderPath(int pX, int pY, int pWidth, int pHeight, int pRadius, Corners pCorners = Corners.All)
	    {
	        GraphicsPath tPath = new GraphicsPath();
	        tPath.StartFigure();

            // Die Rundungen den Rand entlang 
	        // Rechts oben
	        int tX = pWidth + pX;
	        // tX and tY are the far right and bottom coordinates of the outline.
	        int tY = pHeight + pY;
	        if ((pCorners & Corners.TopRight) == Corners.TopRight) tPath.AddLine(tX - pRadius, pY, tX, pY + pRadius);
	        else tPath.AddLines(new[] {new Point(tX, pY), new Point(tX, tY - pRadius)});

	        // Rechts unten
	        if ((pCorners & Corners.BottomRight) == Corners.BottomRight) tPath.AddLine(tX, tY - pRadius, tX - pRadius, tY);
	        else tPath.AddLines(new[] {new Point(tX, tY), new Point(tX - pRadius, tY)});

	        // Links unten
	        if ((pCorners & Corners.BottomLeft) == Corners.BottomLeft) tPath.AddLine(pX + pRadius, tY, pX, tY - pRadius);
	        else tPath.AddLines(new[] {new Point(pX, tY), new Point(pX, tY - pRadius)});

	        // Links oben
	        if ((pCorners & Corners.TopLeft) == Corners.TopLeft) tPath.AddLine(pX, pY + pRadius, pX + pRadius, pY);
	        else tPath.AddLines(new[] {new Point(pX, pY), new Point(pX + pRadius, pY)});

	        tPath.CloseFigure();

	        return tPath;
	    }

	    /// <summary>
	    /// Same walk as CreateBorderPath, except that flagged bottom corners are built from two
	    /// one-pixel segments instead of a diagonal. With radius 1, bottom right goes (tX,tY-1) to
	    /// (tX-1,tY-1) to (tX-1,tY), and bottom left goes (pX+1,tY) to (pX+1,tY-1) to (pX,tY-1).
	    /// </summary>
	    private static GraphicsPath CreateInnerPath(int pX, int pY, int pWidth, int pHeight, int pRadius, Corners pCorners = Corners.All)
	    {
	        GraphicsPath tPath = new GraphicsPath();
	        tPath.StartFigure();

            // Die Rundungen den Rand entlang 
            // Rechts oben
	        int tX = pWidth + pX;
	        int tY = pHeight + pY;
	        if ((pCorners & Corners.TopRight) == Corners.TopRight) tPath.AddLine(tX - pRadius, pY, tX, pY + pRadius);
	        else tPath.AddLines(new[] {new Point(tX, pY), new Point(tX, tY - pRadius)});

	        // Rechts unten
	        if ((pCorners & Corners.BottomRight) == Corners.BottomRight)
	        {
	            tPath.AddLine(tX, tY - pRadius, tX - 1, tY - pRadius);
	            tPath.AddLine(tX - 1, tY - pRadius, tX - 1, tY - pRadius + 1);
	        }
	        else tPath.AddLines(new[] {new Point(tX, tY), new Point(tX - pRadius, tY)});

	        // Links unten
	        if ((pCorners & Corners.BottomLeft) == Corners.BottomLeft)
	        {
                tPath.AddLine(pX + pRadius, tY, pX + pRadius, tY - 1);
	            tPath.AddLine(pX + pRadius, tY - 1, pX + pRadius - 1, tY - 1);
	        }
	        else tPath.AddLines(new[] {new Point(pX, tY), new Point(pX, tY - pRadius)});

	        // Links oben
	        if ((pCorners & Corners.TopLeft) == Corners.TopLeft) tPath.AddLine(pX, pY + pRadius, pX + pRadius, pY);
	        else tPath.AddLines(new[] {new Point(pX, pY), new Point(pX + pRadius, pY)});

	        tPath.CloseFigure();

	        return tPath;
	    }
	    #endregion

        #region Enums
        /// <summary>
        /// Inside this class, this nested enum is used instead of System.Windows.Forms.ButtonState.
        /// </summary>
        private enum ButtonState
        {
            Normal,
            MouseOver,
            Pressed
        }

        /// <summary>
        /// Flag values combine; the path builders test each corner with (pCorners &amp; flag) ==
        /// flag.
        /// </summary>
        [Flags]
        private enum Corners
        {
            None = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomLeft = 4,
            BottomRight = 8,
            All = TopLeft | TopRight | BottomLeft | BottomRight
        }

        #endregion
        #region Component properties
        /// <summary>
        /// Stored in _Text, never passed to the base property; the null-to-empty getter keeps
        /// MeasureString and DrawString from getting null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return _Text ?? ""; }
            set
            {
                _Text = value;
                Invalidate();
            }
        }

        /// <summary>
        /// These default values match what the constructor sets, so the designer writes the
        /// property only when it is changed.
        /// </summary>
        [DefaultValue(typeof (Color), "White")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                Invalidate();
            }
        }

        [DefaultValue(typeof (Color), "Transparent")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                Invalidate();
            }
        }

        [DefaultValue(typeof (Font), "Arial, 11pt, style=Bold")]
        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The base class uses this for its initial size; it matches the size set in the
        /// constructor.
        /// </summary>
        protected override Size DefaultSize
        {
            get { return _DefaultSize; }
        }

        /// <summary>
        /// The new auto-property hides the base one and is hidden from the property grid and code
        /// completion.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public new RightToLeft RightToLeft { get; set; }

		/// <summary>
		/// Hidden from the designer and code completion; reads and writes pass through to the base
		/// property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}
			set
			{
				base.BackgroundImage = value;
			}
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public override ImageLayout BackgroundImageLayout
		{
			get
			{
				return base.BackgroundImageLayout;
			}
			set
			{
				base.BackgroundImageLayout = value;
			}
		}

		[Description("Gibt die Farbe vom Rand des Buttons an.")]
		[Category("Telvenex")]
		public Color BorderColor
		{
			get { return _BorderColor; }
			set
			{
				_BorderColor = value;
				Invalidate();
			}
		}

		[Category("Telvenex")]
		[Description("Die Hintergrundfarbe des Buttons.")]
        public Color GradientBackColor
		{
            get { return _GradientBackColor; }
			set
			{
                _GradientBackColor = value;
				Invalidate();
			}
		}

		[Category("Telvenex"), Description("Die Farbe des Glasseffektes.")]
		public Color GlassColor
		{
			get { return _GlassColor; }
			set
			{
				_GlassColor = value;
				Invalidate();
			}
		}

		[Category("Telvenex"), DefaultValue(200)]
		public int Alpha1
		{
			get { return _Alpha1; }
			set
			{
				_Alpha1 = value;
				Invalidate();
			}
		}

		[Category("Telvenex"), DefaultValue(50)]
		public int Alpha2
		{
			get { return _Alpha2; }
			set
			{
				_Alpha2 = value;
				Invalidate();
			}
		}

		[Category("Telvenex"), DefaultValue(50)]
		public int AlphaMouseOver
		{
			get { return _AlphaMouseOver; }
			// Has no Invalidate, so a new value shows only on the next repaint, for example the
			// next mouse enter.
			set { _AlphaMouseOver = value; }
		}

		[Category("Telvenex"), DefaultValue(true)]
		public bool CornerRound
		{
            // True only when all four corners are cut; the setter maps true to All and false to
            // None, which also decides the glass and pressed corners.
            get { return _Corners == Corners.All; }
			set
			{
			    _Corners = value ? Corners.All : Corners.None;
				Invalidate();
			}
		}

        #endregion
    }
}
