/*
 * Builds a small form with two KButtons and a label, and hangs one shared click handler on both
 * buttons. The handler keeps each button's own click count in its Tag and writes the latest count
 * to the label. Application.Run shows the form and returns only when it is closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace KButton.Example
{
	/// <summary>
	/// A form with two KButtons: one with the defaults, one square and green. A label counts the
	/// clicks.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Form tForm = new Form {Text = "KButton", ClientSize = new Size(215, 130)};
			KButton tDefault = new KButton {Text = "Default", Location = new Point(20, 15)};
			KButton tSquare = new KButton
			{
				Text = "Square", Location = new Point(20, 55), CornerRound = false,
				GradientBackColor = Color.FromArgb(20, 120, 40), BorderColor = Color.DarkGreen, GlassColor = Color.LightYellow
			};
			Label tLabel = new Label {Location = new Point(20, 95), AutoSize = true, Text = "No click yet"};
			EventHandler tClick = (s, e) =>
			{
				KButton tButton = (KButton) s;
				// Tag starts as null, so the first click stores 0 + 1 = 1; later clicks unbox the
				// stored int, so each button counts on its own.
				tButton.Tag = (int) (tButton.Tag ?? 0) + 1;
				tLabel.Text = tButton.Text + " clicked, " + tButton.Tag + " time(s)";
			};
			tDefault.Click += tClick;
			tSquare.Click += tClick;
			tForm.Controls.AddRange(new Control[] {tDefault, tSquare, tLabel});
			Application.Run(tForm);
		}
	}
}
