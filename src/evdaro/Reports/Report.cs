/*
 * Lays out a paginated tabular report into a PDF document, measuring everything in millimetres and
 * converting to PDF points only at the drawing helpers. A caller fills ColumnHeaders and Rows,
 * optionally calls PreparePdf to widen columns, then calls PrintPdf, which draws all rows page by
 * page and afterwards draws footers with page numbers. Each new page passes through
 * DrawHeadersAndAdjustPrintableArea, which draws the page header and returns the rectangle left
 * for rows. Several reports can share one static document so that grouped reports end up in a
 * single file, each numbering its own pages from one.
 */
using C1.C1Excel;
using C1.C1Pdf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace evdaro.Reports
{
	public class Report
	{
		/// <summary>
		/// Shared by every Report built with the two-argument constructor; a report created with
		/// isFirst true replaces it, and later ones append pages to it.
		/// </summary>
		protected static C1PdfDocument pdfCombined;
		protected C1PdfDocument pdf;
		/// <summary>
		/// Per-report switches such as AutosizeColumns, NoLogos, Unofficial, UserDrawn and the
		/// header texts, read throughout the layout code.
		/// </summary>
		public Options Options = new Options();
		/// <summary>
		/// One StringFormat is reused by every DrawString call, which sets its Alignment before
		/// each draw, so alignment does not carry over between calls.
		/// </summary>
		protected StringFormat sf;
		public ListSettingsBase Settings;

		public enum Types
		{
			PreviewPdf,
			FilePdf,
			Excel,
		}

		/// <summary>
		/// Index of the next row to draw; DrawRows advances it, so rows already drawn are not drawn
		/// again on a second call.
		/// </summary>
		public int CurrentRow = 0;
		/// <summary>
		/// Position of the row within its group: it is reset to 0 by the row after each GroupRow.
		/// </summary>
		public int CurrentRowInGroup = 0;
		/// <summary>
		/// Page area inside the margins, in millimetres, computed once by the constructor from the
		/// PDF page size.
		/// </summary>
		public RectangleF PrintableArea;
		/// <summary>
		/// Area left for rows on the current page; RectangleF.Empty means no page has been started
		/// yet.
		/// </summary>
		public RectangleF PrintableAreaRows = RectangleF.Empty;
		/// <summary>
		/// Index in the PDF of this report's first page, so footers and page numbers cover only
		/// this report's pages.
		/// </summary>
		protected int firstPageOffset = 0;
		/// <summary>
		/// Values substituted for bracketed tokens such as [DATUM] by ReplacePlaceholders; the
		/// page-number keys are set per page while footers are drawn.
		/// </summary>
		protected Dictionary<string, string> placeholders = new Dictionary<string, string>();

		/// <summary>
		/// Horizontal gap in millimetres that follows each column.
		/// </summary>
		public float SpaceX = 1.0f;
		public string GroupTitle = "";
		public string Group2Title = "";

		/// <summary>
		/// Called for user-drawn reports; the handler sets needNextPage to true to ask for another
		/// page and another call.
		/// </summary>
		public delegate void UserDrawEventHandler(ref bool needNextPage);
		public UserDrawEventHandler UserDraw;

		public List<ColumnHeaderRow> ColumnHeaders = new List<ColumnHeaderRow>();
		public List<Row> Rows = new List<Row>();

		public Report(
			ListSettingsBase settings)
		{
			Settings = settings;

			Options.AutosizeColumns = settings.AutoSizeColumns;

			// Page size and orientation come from settings; the page list is cleared below so the
			// first page is created by DrawHeadersAndAdjustPrintableArea.
			pdf = new C1PdfDocument(Settings.PaperKind, Settings.Landscape);
			pdf.FontType = FontTypeEnum.Embedded;
			pdf.ImageQuality = ImageQualityEnum.High;
			pdf.Compression = CompressionEnum.BestCompression;
			pdf.DocumentInfo.Creator = "evdaro.Reports";
			pdf.DocumentInfo.Author = "evdaro.Reports";
			pdf.ViewerPreferences.FitWindow = Settings.PdfPageFitWindow;

			sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			sf.Trimming = StringTrimming.Character;
			sf.FormatFlags =	StringFormatFlags.FitBlackBox |
						StringFormatFlags.NoWrap |
						StringFormatFlags.LineLimit;

			placeholders["TIJD"] = DateTime.Now.ToLongTimeString();
			placeholders["DATUM"] = DateTime.Now.ToShortDateString();
			
			pdf.Pages.Clear();
			// The page size is in points, so it is converted to millimetres before the margins are
			// subtracted.
			PrintableArea = new RectangleF(
				Settings.MarginLeft,
				Settings.MarginTop,
				point2mm(pdf.PageSize.Width) - Settings.MarginLeft - Settings.MarginRight,
				point2mm(pdf.PageSize.Height) - Settings.MarginTop - Settings.MarginBottom);
		}

		// For reports that allow for grouping in which case multiple reports must be concatenated before printing
		// (the PrintPdf() method must be called after the last one is created)
		public Report(
			ListSettingsBase settings, bool isFirst)
		{
			Settings = settings;

			Options.AutosizeColumns = settings.AutoSizeColumns;

			// The first report of a group creates the shared document; later ones reuse it and
			// remember how many pages already exist, e.g. 3 existing pages give firstPageOffset 3.
			if (isFirst)
			{
				this.pdf = new C1PdfDocument(Settings.PaperKind, Settings.Landscape);
				this.pdf.FontType = FontTypeEnum.Embedded;
				this.pdf.ImageQuality = ImageQualityEnum.High;
				this.pdf.Compression = CompressionEnum.BestCompression;
				this.pdf.DocumentInfo.Creator = "evdaro.Reports";
				this.pdf.DocumentInfo.Author = "evdaro.Reports";
				this.pdf.ViewerPreferences.FitWindow = Settings.PdfPageFitWindow;
				pdf.Pages.Clear();
				pdfCombined = pdf;
			}
			else
			{
				this.pdf = pdfCombined;
				firstPageOffset = pdf.Pages.Count;
			}

			this.sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			sf.Trimming = StringTrimming.Character;
			sf.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.LineLimit;

			placeholders.Add("TIJD", DateTime.Now.ToLongTimeString());
			placeholders.Add("DATUM", DateTime.Now.ToShortDateString());

			PrintableArea = new RectangleF(
				Settings.MarginLeft,
				Settings.MarginTop,
				point2mm(pdf.PageSize.Width) - Settings.MarginLeft - Settings.MarginRight,
				point2mm(pdf.PageSize.Height) - Settings.MarginTop - Settings.MarginBottom);
		}

		/// <summary>
		/// Grows adjustable columns by 1 mm each, in turn, until the total width reaches the
		/// printable width. Example: printable width 100, SpaceX 1, adjustable columns of 40 and 50
		/// start at total 92; eight steps later they are 44 and 54 and total 100, and the next
		/// check returns.
		/// </summary>
		public virtual void PreparePdf()
		{
			if (Options.AutosizeColumns)
			{
				// The loop runs only while some first-row column is adjustable and has a positive
				// width; otherwise widths stay as they are.
				while
				(
					ColumnHeaders.Count > 0 &&
					(
						(ColumnHeaders[0].Columns.Exists(
							delegate(Column g) { return g.AllowWidthAdjust && g.Width > 0; })				
						)
					)
				)
						{			
							for (int a = 0; a < ColumnHeaders[0].Columns.Count; a++)
							{
								Column col = ColumnHeaders[0].Columns[a];
								if (col.AllowWidthAdjust && col.Width > 0)
								{
									if (MeasureTotalWidth() < PrintableArea.Width)
									{
										col.Width = col.Width + 1;
										// Further header rows are widened at the same column
										// index, so every header row must have at least as many
										// columns as the first.
										for (int i = 1; i < ColumnHeaders.Count; i++)
										{
											ColumnHeaders[i].Columns[a].Width = ColumnHeaders[i].Columns[a].Width + 1;
										}
									}
									else
									{
										return;
									}
								}
							}
						}
			}
		}

		/// <summary>
		/// Sums the first header row's widths plus SpaceX for every column, including zero-width
		/// ones.
		/// </summary>
		private float MeasureTotalWidth()
		{
			float totalWidth = 0f;
			foreach (Column c in ColumnHeaders[0].Columns)
			{
				totalWidth += c.Width + SpaceX;
			}
			return totalWidth;
		}
		

		/// <summary>
		/// Draws the rows, then revisits this report's pages to draw footers, because the total
		/// page count is known only after all rows are placed. Example: offset 3 and 7 pages give
		/// pages 3 to 6 numbered 1 to 4 of 4.
		/// </summary>
		public virtual void PrintPdf(string path, bool open)
		{
			DrawRows();

			for (int i = firstPageOffset; i < pdf.Pages.Count; i++)
			{
				pdf.CurrentPage = i;
				placeholders["TOTAALBLADEN"] = (pdf.Pages.Count - firstPageOffset).ToString();
				placeholders["BLAD"] = (i + 1 - firstPageOffset).ToString();				
				DrawFooter();
			}

			// The file is written before it is opened; a failure to start the viewer becomes
			// UnableToOpenFileException and the original exception is not kept.
			pdf.Save(path);

			if (open)
			{
				try
				{
					Process.Start(path);
				}
				catch (Exception)
				{
					throw new UnableToOpenFileException();
				}
			}
		}

		/// <summary>
		/// Draws rows and footers for this report's pages in the shared document without saving it.
		/// </summary>
		public virtual void PrintPdf(bool moreJobsToFollow) // For grouping reports - only the last one must be finalized		
		{
			DrawRows();

			for (int i = firstPageOffset; i < pdf.Pages.Count; i++)
			{
				pdf.CurrentPage = i;
				placeholders["TOTAALBLADEN"] = (pdf.Pages.Count - firstPageOffset).ToString();
				placeholders["BLAD"] = (i + 1 - firstPageOffset).ToString();
				DrawFooter();
			}
		}

		private void DrawRows()
		{
			// User-drawn reports hand page content to the UserDraw callback instead of the Rows
			// list.
			if (Options.UserDrawn)
			{
				CrossTabDrawRows();
				return;
			}

			// With no rows, one page with headers is still produced.
			if (Rows.Count == 0)
			{
				this.PrintableAreaRows = DrawHeadersAndAdjustPrintableArea();
				return;
			}

			float y = 0f;

			while (CurrentRow < Rows.Count)
			{
				Row R = Rows[CurrentRow];
				// A new page is started for the first row, when the row does not fit below y, or
				// when the row asks for a page break.
				if (this.PrintableAreaRows == RectangleF.Empty || R.RowTooTallForPage(this, y) || R.RequiresPageBreakBefore)
				{
					this.PrintableAreaRows = DrawHeadersAndAdjustPrintableArea();
					y = this.PrintableAreaRows.Top;
				}

				y = R.RenderRow(this, y);
				// Setting -1 before the increment makes the row after a group row count as 0.
				if (R is GroupRow)
					CurrentRowInGroup = -1;
				CurrentRowInGroup++;
				CurrentRow++;
			}
		}

		/// <summary>
		/// Starts a page and lets UserDraw fill it, repeating while the handler asks for another
		/// page; UserDraw must be set when Options.UserDrawn is true.
		/// </summary>
		private void CrossTabDrawRows()
		{
			this.PrintableAreaRows = DrawHeadersAndAdjustPrintableArea();
			float y = this.PrintableAreaRows.Top;

			bool needNextPage = false;
			UserDraw.Invoke(ref needNextPage);
			while (needNextPage)
			{
				this.PrintableAreaRows = DrawHeadersAndAdjustPrintableArea();
				y = this.PrintableAreaRows.Top;
				UserDraw.Invoke(ref needNextPage);
			}
		}

		/// <summary>
		/// Adds a page, draws the header and optional unofficial banner, and returns the area from
		/// below them down to the top of the footer, which is two footer lines plus the footer
		/// image height.
		/// </summary>
		internal RectangleF DrawHeadersAndAdjustPrintableArea()
		{
			this.pdf.NewPage();

			float y = this.Settings.MarginTop;

			y = DrawHeader(y);

			// Draw unofficial
			y = DrawUnofficialIfNeeded(y);

			float yBottom = PrintableArea.Bottom - 2 * this.Settings.FooterLineHeight -
				this.Settings.FooterImageHeight;

			return new RectangleF(this.Settings.MarginLeft, y, this.PrintableArea.Width, yBottom - y);
		}

		/// <summary>
		/// Draws the page header from y downward and returns the y below it, all in millimetres.
		/// </summary>
		private float DrawHeader(float y)
		{
			// Called right after NewPage, so a count of one page since firstPageOffset means the
			// first page of this report.
			bool isFirstPage = pdf.Pages.Count - firstPageOffset == 1;

			float x = Settings.MarginLeft;

			// Draw headerImage
			float imgWidth = PrintableArea.Width;
			float imgHeight = Settings.HeaderImageHeight;
			if (!Options.NoLogos)
			{
				if (imgHeight > 0)
					DrawImage(Settings.HeaderImage, x, y, imgWidth, imgHeight);
				y += imgHeight;
			}
			// Draw HeaderImageLeft and HeaderImageRight
			x = Settings.MarginLeft;
			// The left and right header images are fixed 10 mm squares and are drawn whether or
			// not NoLogos is set.
			imgWidth = 10;
			imgHeight = 10;
			DrawImage(Settings.HeaderImageLeft, x, y, imgWidth, imgHeight);
			x = PrintableArea.Right - imgWidth;
			DrawImage(Settings.HeaderImageRight, x, y, imgWidth, imgHeight);

			// Headerline 1 & 2
			x = Settings.MarginLeft + imgWidth;
			imgWidth = PrintableArea.Width - imgWidth * 2;
			imgHeight = 5;
			string txt = ReplacePlaceholders(isFirstPage ? Options.HeaderLine1 : Options.HeaderLine1 + "\r\n" + Options.HeaderLine2);

			DrawString(txt,
				Settings.HeaderFont,
				Color.Black,
				StringAlignment.Center,
				x,
				y,
				imgWidth,
				imgHeight);

			y += imgHeight;

			// Title
			txt = ReplacePlaceholders(isFirstPage ? Options.HeaderLine2 : Options.Title);

			DrawString(
				txt,
				Settings.HeaderFont,
				Color.Black,
				StringAlignment.Center,
				x,
				y,
				imgWidth,
				imgHeight);

			y += imgHeight;

			x = Settings.MarginLeft;
			imgWidth = PrintableArea.Width;

			DrawLine(Color.Black, 0.1F,
				x,
				y,
				x + imgWidth,
				y);

			// The large title and the four info columns appear only on the first page of the
			// report.
			if (isFirstPage)
			{
				imgHeight = 6;

				DrawString(ReplacePlaceholders(Options.Title),
				Settings.TitleFont,
				Color.Black,
				StringAlignment.Center,
				x,
				y,
				imgWidth,
				imgHeight);

				y += imgHeight;

				DrawLine(Color.Black, 0.1F,
					x,
					y,
					x + imgWidth,
					y);

				List<string> headerColumn1Split;
				List<string> headerColumn2Split;
				List<string> headerColumn3Split;
				List<string> headerColumn4Split;
				int headerColumnSplitStringsCount;

				ParseHeaderColumns(
					out headerColumn1Split,
					out headerColumn2Split,
					out headerColumn3Split,
					out headerColumn4Split,
					out headerColumnSplitStringsCount);

				// Columns are laid out on quarter-width slots; columns 1 and 3 are given two
				// quarters so their text can run into the slot to their right.
				imgWidth = PrintableArea.Width / 4;
				imgHeight = Settings.HeaderColumnLineHeight;
				for (int i = 0; i < headerColumnSplitStringsCount; i++)
				{
					DrawString(
						headerColumn1Split[i],
						Settings.RowFont,
						Color.Black,
						StringAlignment.Near,
						x,
						y,
						imgWidth * 2,
						imgHeight);

					DrawString(
						headerColumn2Split[i],
						Settings.RowFont,
						Color.Black,
						StringAlignment.Near,
						x + imgWidth,
						y,
						imgWidth,
						imgHeight);

					DrawString(
						headerColumn3Split[i],
						Settings.RowFont,
						Color.Black,
						StringAlignment.Near,
						x + imgWidth * 2,
						y,
						imgWidth * 2,
						imgHeight);

					DrawString(
						headerColumn4Split[i],
						Settings.RowFont,
						Color.Black,
						StringAlignment.Near,
						x + imgWidth * 3,
						y,
						imgWidth,
						imgHeight);

					y += imgHeight;
				}
				// Half a line of space separates the info columns from the column headers.
				y += imgHeight / 2;
			}
			y += 0.1f;

			x = Settings.MarginLeft;

			// Each header row gets a black band of one row height; columns of zero width advance
			// no gap.
			foreach (ColumnHeaderRow chr in ColumnHeaders)
			{
				FillRectangle(Color.Black, x, y, PrintableArea.Width, Settings.RowLineHeight);

				foreach (Column c in chr.Columns)
				{
					c.DrawColumn(this, x, y);
					x += c.Width + (c.Width > 0 ? SpaceX : 0);
				}
				y += Settings.RowLineHeight;
				x = Settings.MarginLeft;
			}

			return y;
		}

		/// <summary>
		/// Splits the four header column texts on the literal "&lt;br /&gt;" and pads the shorter
		/// lists with empty strings so all have the same count. Example: "A&lt;br /&gt;B" and "C"
		/// give ["A","B"] and ["C",""], count 2; an empty text gives one empty line.
		/// </summary>
		private void ParseHeaderColumns(
			out List<string> headerColumn1Split,
			out List<string> headerColumn2Split,
			out List<string> headerColumn3Split,
			out List<string> headerColumn4Split,
			out int headerColumnSplitStringsCount)
		{
			headerColumn1Split = new List<string>(Settings.HeaderColumn1.Split(new string[] { "<br />" }, StringSplitOptions.None));
			headerColumn2Split = new List<string>(Settings.HeaderColumn2.Split(new string[] { "<br />" }, StringSplitOptions.None));
			headerColumn3Split = new List<string>(Settings.HeaderColumn3.Split(new string[] { "<br />" }, StringSplitOptions.None));
			headerColumn4Split = new List<string>(Settings.HeaderColumn4.Split(new string[] { "<br />" }, StringSplitOptions.None));

			headerColumnSplitStringsCount = headerColumn1Split.Count;

			if (headerColumn2Split.Count > headerColumnSplitStringsCount)
			{
				headerColumnSplitStringsCount = headerColumn2Split.Count;
			}
			if (headerColumn3Split.Count > headerColumnSplitStringsCount)
			{
				headerColumnSplitStringsCount = headerColumn3Split.Count;
			}
			if (headerColumn4Split.Count > headerColumnSplitStringsCount)
			{
				headerColumnSplitStringsCount = headerColumn4Split.Count;
			}

			while (headerColumn1Split.Count < headerColumnSplitStringsCount)
			{
				headerColumn1Split.Add("");
			}

			while (headerColumn2Split.Count < headerColumnSplitStringsCount)
			{
				headerColumn2Split.Add("");
			}

			while (headerColumn3Split.Count < headerColumnSplitStringsCount)
			{
				headerColumn3Split.Add("");
			}

			while (headerColumn4Split.Count < headerColumnSplitStringsCount)
			{
				headerColumn4Split.Add("");
			}

		}

		/// <summary>
		/// Draws the unofficial text in a 20 mm band and moves y below it; otherwise y is
		/// unchanged.
		/// </summary>
		private float DrawUnofficialIfNeeded(float y)
		{
			if (Options.Unofficial)
			{
				// Draw unofficial
				DrawString(ReplacePlaceholders(Settings.UnofficialString),
					Settings.UnofficialFont,
					Color.Black,
					StringAlignment.Center,
					this.Settings.MarginLeft,
					y,
					PrintableArea.Width,
					20.0f);
				y += 20f;
			}
			return y;
		}

		/// <summary>
		/// Draws two footer lines of left, centre and right aligned texts on thirds of the width, a
		/// rule between them, and the footer image; the start is raised by the image height only
		/// when logos are shown.
		/// </summary>
		private float DrawFooter()
		{
			float y = PrintableArea.Bottom - 2 * this.Settings.FooterLineHeight -
				(Options.NoLogos ? 0 : this.Settings.FooterImageHeight);

			// Footer top
			float x = Settings.MarginLeft;
			float width = PrintableArea.Width / 3;
			float height = this.Settings.FooterLineHeight;

			DrawString(
				ReplacePlaceholders(Settings.FooterTopLeft),
				Settings.FooterFont,
				Color.Black,
				StringAlignment.Near,
				x,
				y,
				width,
				height);

			x = Settings.MarginLeft + width;
			DrawString(
				ReplacePlaceholders(Settings.FooterTopMiddle),
				Settings.FooterFont,
				Color.Black,
				StringAlignment.Center,
				x,
				y,
				width,
				height);

			x = Settings.MarginLeft + 2 * width;
			DrawString(
				ReplacePlaceholders(Settings.FooterTopRight),
				Settings.FooterFont,
				Color.Black,
				StringAlignment.Far,
				x,
				y,
				width,
				height);

			y += height;

			x = Settings.MarginLeft;

			DrawLine(Color.Black, 0.1F,
				x,
				y,
				PrintableArea.Right,
				y);

			x = Settings.MarginLeft;
			height = this.Settings.FooterLineHeight;

			DrawString(
				ReplacePlaceholders(Settings.FooterBottomLeft),
				Settings.FooterFont,
				Color.Black,
				StringAlignment.Near,
				x,
				y,
				width,
				height);

			x = Settings.MarginLeft + width;
			DrawString(
				ReplacePlaceholders(Settings.FooterBottomMiddle),
				Settings.FooterFont,
				Color.Black,
				StringAlignment.Center,
				x,
				y,
				width,
				height);

			x = Settings.MarginLeft + 2 * width;
			DrawString(
				ReplacePlaceholders(Settings.FooterBottomRight),
				Settings.FooterFont,
				Color.Black,
				StringAlignment.Far,
				x,
				y,
				width,
				height);

			y += height;

			x = Settings.MarginLeft;
			width = PrintableArea.Width;
			height = this.Settings.FooterImageHeight;

			if (!Options.NoLogos)
			{
				if (height > 0)
				{
					DrawImage(
							this.Settings.FooterImage,
							x,
							y,
							width,
							height);
				}
				y += height;
			}

			return y;
		}

		/// <summary>
		/// Replaces each known key written in square brackets. Example: with BLAD 2 and
		/// TOTAALBLADEN 5, "Blad [BLAD] van [TOTAALBLADEN]" becomes "Blad 2 van 5"; unknown tokens
		/// are left as they are.
		/// </summary>
		string ReplacePlaceholders(string s)
		{
			foreach (KeyValuePair<string, string> kvp in placeholders)
			{
				if (s.Contains("[" + kvp.Key + "]"))
				{
					s = s.Replace("[" + kvp.Key + "]", kvp.Value);
				}
			}
			return s;
		}

		/// <summary>
		/// One point is 1/72 inch, which is 0.352777778 mm, so 210 mm converts to about 595.3
		/// points.
		/// </summary>
		public static float mm2point(float mm)
		{
			return (float)((double)mm / 0.352777778);
		}
		public static float point2mm(float point)
		{
			return (float)((double)point * 0.352777778);
		}
		public static PointF point2mm(PointF point)
		{
			return new PointF((float)((double)point.X * 0.352777778), (float)((double)point.Y * 0.352777778));
		}

		public void DrawLine(Color color, float strength, float x1, float y1, float x2, float y2)
		{
			pdf.DrawLine(
				new Pen(
					color,
					strength),
				mm2point(x1),
				mm2point(y1),
				mm2point(x2),
				mm2point(y2));
		}

		public void DrawRectangle(Color color, float strength, float x1, float y1, float w, float h)
		{
			pdf.DrawRectangle(
				new Pen(
					color,
					strength),
				new RectangleF(
					mm2point(x1),
					mm2point(y1),
					mm2point(w),
					mm2point(h)));
		}

		public void FillRectangle(Color c, float x, float y, float w, float h)
		{
			pdf.FillRectangle(
				new SolidBrush(
					c),
				new RectangleF(
					mm2point(x),
					mm2point(y),
					mm2point(w),
					mm2point(h)));
		}
		/// <summary>
		/// The corner size is passed as is, without going through mm2point.
		/// </summary>
		public void RoundedRectangle(Color c, float x, float y, float w, float h)
		{
			pdf.FillRectangle(
				new SolidBrush(
					c),
				new RectangleF(
					mm2point(x),
					mm2point(y),
					mm2point(w),
					mm2point(h)),
				new SizeF(4,4));
		}

		public void RoundedRectangleSmaller(Color c, float x, float y, float w, float h)
		{
			pdf.FillRectangle(
				new SolidBrush(
					c),
				new RectangleF(
					mm2point(x),
					mm2point(y),
					mm2point(w),
					mm2point(h)),
				new SizeF(2, 2));
		}

		/// <summary>
		/// Takes millimetre coordinates and draws one line of text clipped to the box, vertically
		/// centred, since the shared format forbids wrapping.
		/// </summary>
		public void DrawString(
			string text,
			Font f,
			Color c,
			StringAlignment alignment,
			float x,
			float y,
			float w,
			float h)
		{
			sf.Alignment = alignment;

			pdf.DrawString(
				text,
				f,
				new SolidBrush(c),
				new RectangleF(
					mm2point(x),
					mm2point(y),
					mm2point(w),
					mm2point(h)),
				sf);
		}

		/// <summary>
		/// Same as the other overload but draws with a copy of the font in the given style.
		/// </summary>
		public void DrawString(
			string text,
			Font f,
			Color c,
			StringAlignment alignment,
			float x,
			float y,
			float w,
			float h,
			FontStyle style)
		{
			sf.Alignment = alignment;

			Font f2 = new Font(f, style);

			pdf.DrawString(
				text,
				f2,
				new SolidBrush(c),
				new RectangleF(
					mm2point(x),
					mm2point(y),
					mm2point(w),
					mm2point(h)),
				sf);
		}

		/// <summary>
		/// Images with a width or height of one pixel or less are skipped; others are scaled to fit
		/// and centred in the box.
		/// </summary>
		public void DrawImage(
			Image image,
			float x,
			float y,
			float w,
			float h)
		{
			if (image.Width > 1 && image.Height > 1)
			{
				this.pdf.DrawImage(
					image,
					new RectangleF(
						mm2point(x),
						mm2point(y),
						mm2point(w),
						mm2point(h)),
					ContentAlignment.MiddleCenter,
					C1.C1Pdf.ImageSizeModeEnum.Scale);
			}
		}

		/// <summary>
		/// Returns the original font when the text, wrapped at the available width, fits; otherwise
		/// tries whole pixel sizes from the original size downward and returns the first whose
		/// rounded height is below the available height. Width is not compared again because
		/// measuring wraps at that width.
		/// </summary>
		public Font GetAdjustedFont(string text, Font originalFont, SizeF availableSize)
		{
			SizeF sourceDimension = this.pdf.MeasureString(text, originalFont, availableSize.Width);

			if (sourceDimension.Width <= availableSize.Width &&
				sourceDimension.Height <= availableSize.Height)
				return originalFont;

			int i = (int)originalFont.Size;
			while (i >= 1)
			{
				Font candidateFont = new Font(originalFont.Name, i, originalFont.Style, GraphicsUnit.Pixel);
				sourceDimension = this.pdf.MeasureString(text, candidateFont, availableSize.Width);
				if (availableSize.Height > Convert.ToInt32(sourceDimension.Height))
					return candidateFont;
				i--;
			}

			// At this point, the font size reaches the minimum permissible.
			return new Font(originalFont.Name, 1.0f, originalFont.Style, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Passes the text, level and position straight to the PDF document.
		/// </summary>
		public void AddBookmark(int level, string text, float y)
		{
			this.pdf.AddBookmark(text, level, y);
		}
	}

	/// <summary>
	/// Thrown by PrintPdf when the saved file cannot be opened.
	/// </summary>
	public class UnableToOpenFileException : Exception
	{
	}

}
