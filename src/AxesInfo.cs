/*
 * Draws a small line graph and a latching picture button for the pendant screen. GraphCtrl keeps
 * its points in axis units and turns them into cached pixel positions in UpdateGraphProperties,
 * using each AxesInfo scale and the Origo offset. OnPaint draws only that cache, so callers must
 * call UpdateGraphProperties after changing Points, AxesX, AxesY or Origo. TransparentPicButton
 * flips its pressed state on each mouse down and repaints the matching image.
 */
#region

using System;

#endregion

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
	public class AxesInfo
	{
		/// <summary>
		/// Together with PixelValue this sets the scale: PixelValue pixels are drawn for every
		/// AxesValue units, so 100 and 50 give 2 pixels per unit.
		/// </summary>
		public float AxesValue;
		public float PixelValue;
		public string Text;

		public AxesInfo(float axesValue, float pixelValue, string text)
		{
			AxesValue = axesValue;
			PixelValue = pixelValue;
			Text = text;
		}
	}
	/// <summary>
	/// Replacement for .NET Compact Framework PointF structure.
	/// </summary>
	public struct PointF
	{
		public float X;
		public float Y;

		public PointF(float x,float y)
		{
			X=x;
			Y=y;
		}
	}
	public class GraphCtrl:DRAVEVIO.Robotics.Tps.Windows.Forms.TpsControl
	{
		// X and Y absolue coordinates-- from minimal (-) to max (+)
		// e.g.
		//    X -50--+50
		//    Y -20--+20
		public AxesInfo AxesX;
		public AxesInfo AxesY;

		/// <summary>
		/// Elements must be boxed PointF values in axis units, or the unboxing in
		/// UpdateGraphProperties throws InvalidCastException.
		/// </summary>
		public  System.Collections.ArrayList Points;
		/// <summary>
		/// Pixel position of the axis origin inside the control; it starts at (0,0).
		/// </summary>
		public System.Drawing.Point Origo;

		// Points to be displayed in the graph.
		private System.Drawing.Point[] _screenPoints;
		public System.Drawing.Image BackgroundImage;
		public System.Drawing.Image DotImage;

		public GraphCtrl()
		{
			InitializeComponent();

			Points=new System.Collections.ArrayList();
			AxesX = new AxesInfo( 1, 1, "x");
			AxesY = new AxesInfo( 1, 1, "y");
			UpdateGraphProperties();
		}

		private void InitializeComponent()
		{

		}

		public void UpdateGraphProperties()
		{
			// Calculate screenpoints.
			_screenPoints=new System.Drawing.Point[Points.Count];

			// Example: AxesX 50 units to 100 pixels, AxesY 20 to 40 and Origo (120,80) map point
			// (10,5) to X 10*2+120=140 and Y 80-5*2=70. Y is subtracted because screen Y grows
			// downward.
			float x_fac = AxesX.PixelValue / AxesX.AxesValue;
			float y_fac = AxesY.PixelValue / AxesY.AxesValue;
			for (int i=0; i<Points.Count; i++)
			{
				PointF p = (PointF)Points[i];
				_screenPoints[i].X = (int)(p.X * x_fac) + Origo.X;
				_screenPoints[i].Y = Origo.Y - (int)(p.Y * y_fac);
			}
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// Define drawing objects
			System.Drawing.Graphics g = e.Graphics;
			System.Drawing.Pen blackPen = new System.Drawing.Pen(System.Drawing.Color.Black);
			System.Drawing.Brush redBrush=new System.Drawing.SolidBrush(System.Drawing.Color.Red);
			System.Drawing.Brush blackBrush=new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			System.Drawing.Font fontBold = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
			System.Drawing.Font fontNormal = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10;

			// Graph space from the edge of the drawing area.
			// Related to buttondiameter etc. to make the graph better centered.
			int bd = 8;
			int graphEdgeOffset = bd/2;

			// The characters for the x and y text may exceed the edge of the brawing area.
			int axisTextMovedMarginal = 20;

			// Draw background
			if(BackgroundImage != null)
			{
				g.DrawImage(BackgroundImage,0,0);
			}

			// Draw axis texts
			System.Drawing.SizeF xTextSize = g.MeasureString(AxesX.Text, fontNormal);
			g.MeasureString(AxesY.Text, fontNormal);
			// The x caption is right-aligned to the control edge and raised above the origin row
			// by its height plus the 20-pixel margin. The y caption sits 20 pixels right of the
			// origin at the top.
			g.DrawString(AxesX.Text, fontNormal,blackBrush,Width-xTextSize.Width,Origo.Y-xTextSize.Height-axisTextMovedMarginal);
			g.DrawString(AxesY.Text, fontNormal,blackBrush,Origo.X+axisTextMovedMarginal,0);

			if(_screenPoints==null || _screenPoints.Length==0)
			{
				return;
			}

			// Draw lines
			for(int i=1; i<_screenPoints.Length; i++)
			{
				// Joins consecutive points in list order, so a single point draws no line.
				g.DrawLine(blackPen,
					_screenPoints[i-1].X, _screenPoints[i-1].Y,
					_screenPoints[i].X, _screenPoints[i].Y);
			}

			// Draw dots and letters
			if(DotImage == null)
			{
				return;
			}

			// For an odd width this rounds down: a 9-pixel dot gives half 4 and full 8.
			int imgHalCx = DotImage.Width/2;
			int imgFullCx = imgHalCx*2;

			// Prepare transparent color.
			System.Drawing.Imaging.ImageAttributes imgAttrib = new System.Drawing.Imaging.ImageAttributes();
			int width = DotImage.Width;
			int height = DotImage.Height;
			// Magenta pixels of the dot image are not drawn, so only the dot shape covers the
			// lines.
			imgAttrib.SetColorKey( System.Drawing.Color.Magenta,
				System.Drawing.Color.Magenta);

			// Draw images
			for (int i=0; i<_screenPoints.Length; i++)
			{
				int x = _screenPoints[i].X - imgHalCx;
				int y = _screenPoints[i].Y - height/2;

				System.Drawing.Rectangle rect = new System.Drawing.Rectangle(x, y, width, height);
				g.DrawImage(DotImage, rect, 0, 0, width, height,
					System.Drawing.GraphicsUnit.Pixel, imgAttrib);
			}
			imgAttrib.Dispose();

			// Draw letters
			for (int i=0; i<_screenPoints.Length; i++)
			{
				int x = _screenPoints[i].X - imgHalCx;
				int y = _screenPoints[i].Y - imgHalCx;
				// Draws the decimal text of i plus 96, the backtick's character code, so the first
				// point reads 96. It starts half a dot width below the point, under the dot.
				g.DrawString(System.Convert.ToString(i+(int)'`'),
					fontBold,blackBrush,x,y+imgFullCx);
			}
			blackPen.Dispose();
			redBrush.Dispose();
			blackBrush.Dispose();
		}
	}

	public class TransparentPicButton:DRAVEVIO.Robotics.Tps.Controls.TpsCtrlPicButtonEx
	{
		private bool pressed;
		public TransparentPicButton()
		{
			pressed=false;
			BackColor = System.Drawing.Color.Transparent;
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint (e);

			System.Drawing.Imaging.ImageAttributes imgAttrib = new System.Drawing.Imaging.ImageAttributes();
			// White pixels of the image are skipped, so what base.OnPaint drew shows through.
			imgAttrib.SetColorKey(
				System.Drawing.Color.White,
				System.Drawing.Color.White);

			System.Drawing.Image img=pressed ? DownImage : UpImage;
			// Draw image
			int width = img.Width;
			int height = img.Height;
			System.Drawing.Rectangle rect =
				new System.Drawing.Rectangle(ImageLeft,ImageTop,width,height);
			e.Graphics.DrawImage(img,rect,0,0,width,height, System.Drawing.GraphicsUnit.Pixel,
				imgAttrib);
			imgAttrib.Dispose();
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			// Each press toggles the state, so the button latches: one press shows DownImage and
			// the next shows UpImage again. Refresh repaints at once.
			pressed=!pressed;
			Refresh();
		}
	}
}
