/*
 * Checks KButton by placing it on a Form so it gets a window handle, rendering it with
 * DrawToBitmap and reading single pixels. Mouse handlers are called through Call, and then the
 * button is painted again. The order of calls in each test therefore sets the state that the
 * pixels show. Light compares brightness, Same compares whole images, and Find locates the text by
 * its colour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace KButton.Tests
{
	/// <summary>
	/// One test a job of ../shared/jobs.md, on a KButton placed on a Form and painted with
	/// DrawToBitmap. The class is sealed, so its protected handlers are reached by reflection.
	/// </summary>
	public class KButtonTests
	{
		/// <summary>
		/// Both points lie in the upper and lower half of the default 28 pixel high button, at x =
		/// 10, clear of the rounded corners.
		/// </summary>
		private static readonly Point _Top = new Point(10, 5);
		private static readonly Point _Bottom = new Point(10, 20);

		private static KButton OnForm(KButton pButton)
		{
			Form tForm = new Form();
			tForm.Controls.Add(pButton);
			// Reading Handle creates the window, which the handler calls and DrawToBitmap need.
			Assert.NotEqual(IntPtr.Zero, pButton.Handle);
			return pButton;
		}

		private static void Call(KButton pButton, string pName, object pArgs)
		{
			// An unknown name makes GetMethod return null and Invoke throw; exceptions from the
			// handler reach the caller wrapped in TargetInvocationException.
			typeof(KButton).GetMethod(pName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pButton, new[] {pArgs});
		}

		private static Bitmap Paint(KButton pButton)
		{
			Bitmap tBitmap = new Bitmap(pButton.Width, pButton.Height);
			pButton.DrawToBitmap(tBitmap, new Rectangle(Point.Empty, pButton.Size));
			return tBitmap;
		}

		private static int Light(Bitmap pBitmap, Point pPoint)
		{
			Color tColor = pBitmap.GetPixel(pPoint.X, pPoint.Y);
			// Sum of the three channels, 0 for black up to 765 for white.
			return tColor.R + tColor.G + tColor.B;
		}

		/// <summary>
		/// Expects both bitmaps to have the same size, which holds because both are paints of the
		/// same button.
		/// </summary>
		private static bool Same(Bitmap pA, Bitmap pB)
		{
			for (int y = 0; y < pA.Height; y++)
				for (int x = 0; x < pA.Width; x++)
					if (pA.GetPixel(x, y) != pB.GetPixel(x, y)) return false;
			return true;
		}

		/// <summary>The top left pixel drawn in pColor, or null where none is.</summary>
		private static Point? Find(Bitmap pBitmap, Color pColor)
		{
			for (int y = 0; y < pBitmap.Height; y++)
				for (int x = 0; x < pBitmap.Width; x++)
					if (pBitmap.GetPixel(x, y).ToArgb() == pColor.ToArgb()) return new Point(x, y);
			return null;
		}

		[Fact]
		public void NormalPaintsBorderGradientSheenAndText()
		{
			KButton tButton = OnForm(new KButton {Text = "OK", ForeColor = Color.Yellow});
			Bitmap tBitmap = Paint(tButton);

			// Pixel (0, 14) lies on the left edge at mid height, where the rounded corners cut
			// nothing away.
			Assert.Equal(tButton.BorderColor.ToArgb(), tBitmap.GetPixel(0, 14).ToArgb());
			Assert.Equal(tButton.GradientBackColor.ToArgb(), tBitmap.GetPixel(_Bottom.X, _Bottom.Y).ToArgb());
			// The upper half must be brighter by more than 100 summed channel levels, and it must
			// also get darker from y = 2 down to y = 12.
			Assert.True(Light(tBitmap, _Top) > Light(tBitmap, _Bottom) + 100);
			Assert.True(Light(tBitmap, new Point(10, 2)) > Light(tBitmap, new Point(10, 12)));
			// Value throws when no yellow pixel exists, so missing text fails the test; 60 to 115
			// on a 175 pixel wide button means roughly centred.
			Point tText = Find(tBitmap, Color.Yellow).Value;
			Assert.InRange(tText.X, 60, 115);
		}

		[Fact]
		public void HoverAddsOverlayAndLeaveRestoresNormal()
		{
			KButton tButton = OnForm(new KButton());
			Bitmap tNormal = Paint(tButton);

			Call(tButton, "OnMouseEnter", EventArgs.Empty);
			Bitmap tHover = Paint(tButton);
			Assert.True(Light(tHover, _Top) > Light(tNormal, _Top));
			Assert.True(Light(tHover, _Bottom) > Light(tNormal, _Bottom));
			// The bottom right corner pixel stays the same when hovered.
			Assert.Equal(tNormal.GetPixel(tButton.Width - 1, tButton.Height - 1), tHover.GetPixel(tButton.Width - 1, tButton.Height - 1));

			Call(tButton, "OnMouseLeave", EventArgs.Empty);
			Assert.True(Same(tNormal, Paint(tButton)));
		}

		[Fact]
		public void PressLightsLowerHalfAndShiftsTextAndReleaseGoesBackToHover()
		{
			KButton tButton = OnForm(new KButton {Text = "OK", ForeColor = Color.Yellow});
			Point tNormalText = Find(Paint(tButton), Color.Yellow).Value;
			Call(tButton, "OnMouseEnter", EventArgs.Empty);
			Bitmap tHover = Paint(tButton);
			MouseEventArgs tArgs = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);

			Call(tButton, "OnMouseDown", tArgs);
			Bitmap tPressed = Paint(tButton);
			// While the button is pressed, the top point shows the plain gradient colour and no
			// sheen.
			Assert.Equal(tButton.GradientBackColor.ToArgb(), tPressed.GetPixel(_Top.X, _Top.Y).ToArgb());
			Assert.True(Light(tPressed, _Bottom) > Light(tHover, _Bottom));
			Assert.True(Light(tPressed, new Point(10, 25)) > Light(tPressed, _Bottom));
			// Pressing moves the text exactly one pixel right and one pixel down.
			Assert.Equal(new Point(tNormalText.X + 1, tNormalText.Y + 1), Find(tPressed, Color.Yellow).Value);

			Call(tButton, "OnMouseUp", tArgs);
			// Releasing the button returns the hover image, not the normal one, because the mouse
			// has not left.
			Assert.True(Same(tHover, Paint(tButton)));

			tButton.CornerRound = false;
			Call(tButton, "OnMouseDown", tArgs);
			Assert.Equal(tButton.GradientBackColor.ToArgb(), Paint(tButton).GetPixel(1, 13).ToArgb());
		}

		[Fact]
		public void LeftClickRaisesClick()
		{
			KButton tButton = OnForm(new KButton());
			int tClicks = 0;
			tButton.Click += (s, e) => tClicks++;
			MethodInfo tWndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
			// lParam keeps y in the high word and x in the low word, so this is the point (5, 5).
			IntPtr tPoint = (IntPtr) ((5 << 16) | 5);

			// 0x201 and 0x202 are the Win32 left button down and up messages, and wParam 1 marks
			// the left button as held.
			tWndProc.Invoke(tButton, new object[] {Message.Create(tButton.Handle, 0x201, (IntPtr) 1, tPoint)});
			tWndProc.Invoke(tButton, new object[] {Message.Create(tButton.Handle, 0x202, IntPtr.Zero, tPoint)});

			Assert.Equal(1, tClicks);
		}

		[Fact]
		public void EachAppearanceSetterChangesThePaintAndRepaints()
		{
			KButton tButton = OnForm(new KButton {Text = "OK"});
			int tInvalidated = 0;
			tButton.Invalidated += (s, e) => tInvalidated++;
			object[][] tChanges =
			{
				new object[] {"Text", "Abbrechen"}, new object[] {"ForeColor", Color.Red},
				new object[] {"Font", new Font("Arial", 8)}, new object[] {"BackColor", Color.Blue},
				new object[] {"BorderColor", Color.Red}, new object[] {"Alpha1", 0}, new object[] {"Alpha2", 255},
				new object[] {"GradientBackColor", Color.Red}, new object[] {"GlassColor", Color.Lime}
			};
			// The changes add up, so each one is compared with the image left by the one before
			// it. The failure message names the property.
			foreach (object[] tChange in tChanges)
			{
				Bitmap tBefore = Paint(tButton);
				int tCount = tInvalidated;
				typeof(KButton).GetProperty((string) tChange[0]).SetValue(tButton, tChange[1]);
				Assert.True(tInvalidated > tCount, (string) tChange[0]);
				Assert.False(Same(tBefore, Paint(tButton)), (string) tChange[0]);
			}

			Call(tButton, "OnMouseEnter", EventArgs.Empty);
			Bitmap tHover = Paint(tButton);
			tInvalidated = 0;
			// AlphaMouseOver raises no Invalidated event, yet the next paint differs, so its value
			// is read at paint time.
			tButton.AlphaMouseOver = 200;
			Assert.Equal(0, tInvalidated);
			Assert.False(Same(tHover, Paint(tButton)));

			// A rounded corner leaves pixel (0, 0) unbordered, and a square corner draws the
			// border there.
			Assert.NotEqual(tButton.BorderColor.ToArgb(), Paint(tButton).GetPixel(0, 0).ToArgb());
			tButton.CornerRound = false;
			Assert.Equal(tButton.BorderColor.ToArgb(), Paint(tButton).GetPixel(0, 0).ToArgb());
		}

		[Fact]
		public void NewButtonHasNothingToSerializeAndHidesBaseProperties()
		{
			KButton tButton = OnForm(new KButton());
			PropertyDescriptorCollection tProperties = TypeDescriptor.GetProperties(tButton);

			// A new button holds only default values, so no property is written out; the default
			// size is 175 × 28.
			foreach (string tName in new[] {"Size", "BackColor", "ForeColor", "Font", "Alpha1", "Alpha2", "AlphaMouseOver", "CornerRound"})
				Assert.False(tProperties[tName].ShouldSerializeValue(tButton), tName);
			Assert.Equal(new Size(175, 28), tButton.Size);
			foreach (string tName in new[] {"RightToLeft", "BackgroundImage", "BackgroundImageLayout"})
				Assert.False(tProperties[tName].IsBrowsable, tName);
			foreach (string tName in new[] {"BorderColor", "GradientBackColor", "GlassColor", "Alpha1", "Alpha2", "AlphaMouseOver", "CornerRound"})
				Assert.Equal("Telvenex", tProperties[tName].Category);
		}

		[Fact]
		public void AlphaOutOfRangeThrowsWhenPainted()
		{
			// The setter takes 256 without error; the exception comes only when the button is
			// painted.
			KButton tButton = OnForm(new KButton {Alpha1 = 256});
			Assert.Throws<ArgumentException>(() => Paint(tButton));

			tButton.Alpha1 = 200;
			// -1 does no harm until the hover state is painted.
			tButton.AlphaMouseOver = -1;
			Paint(tButton);
			Call(tButton, "OnMouseEnter", EventArgs.Empty);
			Assert.Throws<ArgumentException>(() => Paint(tButton));
		}

		[Fact]
		public void ButtonWithoutTextPaintsNoText()
		{
			KButton tButton = OnForm(new KButton());
			Bitmap tBitmap = Paint(tButton);
			// Row 20, away from the two edge pixels, shows only the gradient colour when Text is
			// empty.
			for (int x = 2; x < tButton.Width - 2; x++)
				Assert.Equal(tButton.GradientBackColor.ToArgb(), tBitmap.GetPixel(x, 20).ToArgb());
		}
	}
}
