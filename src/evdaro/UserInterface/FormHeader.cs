/*
 * A white panel docked to the top or bottom of its parent that paints a header: an optional icon
 * and image at the left, the title left-aligned after them, a second title right-aligned in the
 * same area, and a two-pixel separator line on the edge facing the parent's content. Every
 * property setter calls Invalidate, so a change appears on the next paint.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Resources;
using evdaro.UserInterface;
using evdaro.Assorted;

namespace evdaro.UserInterface
{
	[Localizable(true)]
	public class FormHeader : System.Windows.Forms.Panel
	{
		private string title = "";
		Font fontTitle = new Font("Segoe UI", 12, FontStyle.Bold | FontStyle.Italic);
		Color foreColor = Color.Black;
		StringFormat sf;
		Icon icon;
		Image image;
		/// <summary>
		/// Vertical shift of the text area in pixels; the About dialog sets it to 0.
		/// </summary>
		public int offsetY = 3;

		bool dockingAtTop = true;
		private string title2 = "";

		public FormHeader()
		{
			BackColor = Color.FromKnownColor(KnownColor.White);
			Height = 40;
			Dock = DockStyle.Top;

			// One StringFormat serves both titles; OnPaint switches its Alignment before each
			// DrawString.
			sf = new StringFormat(StringFormatFlags.FitBlackBox);
			sf.Alignment = StringAlignment.Near;
			sf.Trimming = StringTrimming.EllipsisWord;
			sf.LineAlignment = StringAlignment.Center;
		}


		protected override void OnPaint(PaintEventArgs e)
		{
            // Any exception while painting is swallowed, so the rest of the header is simply not
            // drawn for that paint.
            try
            {
                base.OnPaint(e);

                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                e.Graphics.CompositingQuality = CompositingQuality.HighQuality;


                // Left margin and text start; each drawn icon or image moves it right by its width
                // plus 10, so a 32 pixel icon starts the title at 62.
                int x = 20;
                if (icon != null)
                {
                    e.Graphics.DrawIcon(icon, x, Height / 2 - icon.Height / 2);
                    x += icon.Width + 10;
                }
                if (image != null)
                {
                    e.Graphics.DrawImage(image, x, Height / 2 - image.Height / 2);
                    x += image.Width + 10;
                }


                // An empty title is replaced by the parent's text and stored, so later changes to
                // the parent's text are not picked up.
                if (title == "")
                    title = Parent.Text;

                // Titel
                var brush = new SolidBrush(foreColor);
                sf.Alignment = StringAlignment.Near;
                e.Graphics.DrawString(title, fontTitle, brush,
                    new RectangleF(x, offsetY, Right - 2 * x, Height + offsetY), sf);
                sf.Alignment = StringAlignment.Far;
                e.Graphics.DrawString(title2, fontTitle, brush,
                    new RectangleF(x, offsetY, Right - 2 * x, Height + offsetY), sf);
                brush.Dispose();


                // Line
                if (dockingAtTop)
                {
                    // Silver line above a white one along the bottom edge, which faces the content
                    // below a top header.
                    e.Graphics.DrawLine(Pens.Silver, 0, Height - 2, Right, Height - 2);
                    e.Graphics.DrawLine(Pens.White, 0, Height - 1, Right, Height - 1);
                }
                else
                {
                    // Mirror of the top case: white on the outer row, silver just inside it, at
                    // the top edge.
                    e.Graphics.DrawLine(Pens.White, 0, 0, Right, 0);
                    e.Graphics.DrawLine(Pens.Silver, 0, 1, Right, 1);
                }
            }
            catch (Exception) { }

		}

		[Localizable(true)]
		public string Title
		{
			get {return title;}
			set 
			{ 
				title = value; 
                Invalidate();
            }
		}

		[Localizable(true)]
		public string Title2
		{
			get {return title2;}
			set 
			{ 
				title2 = value; 
                Invalidate();
            }
		}

        public Font FontTitle
		{
			get {return fontTitle;}
			set 
			{ 
				// A null font is ignored and the previous one kept, but the panel is still
				// repainted.
				if (value != null)
					fontTitle = value;
				Invalidate();
			}
		}
		public Color ForeColorTitle
		{
			get {return foreColor;}
			set 
			{
				foreColor = value;
				Invalidate();
			}
		}

		public Icon Icon
		{
			get {return icon;}
			set 
			{
				icon = value;
				Invalidate();
			}
		}
		
		public Image Image
		{
			get {return image;}
			set 
			{
				image = value;
				Invalidate();
			}
		}

		public bool DockAtTop
		{
			get {return dockingAtTop;}
			set 
			{
				// Sets Dock as well as the line position, so the flag and the docking stay in
				// step.
				if (value)
					Dock = DockStyle.Top;
				else
					Dock = DockStyle.Bottom;
				dockingAtTop = value;
				Invalidate();
			}
		}

	}
}
