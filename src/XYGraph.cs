/*
 * Draws one or more xy data series as a scatter or line chart inside a WinForms user control, with
 * linear or log axes, automatic label steps, a grid, a legend, marker lines, mouse zoom and a
 * copy, print and save menu. AddGraph creates GraphSeries objects, each a chain of fixed-size
 * PointBuffer arrays, and AddValue stores points in them while widening the autoscale limits.
 * DrawAll only drops the cached bitmap and invalidates the control. OnPaint then calls
 * RedrawGraph, which picks the shown limits, lays out margins and axis labels with Gradline or
 * Gradlog, has Plot draw the grid and series into a separate bitmap, and adds marker lines and the
 * legend. Three AxisSettings values are kept: ad for autoscale, dd for manual limits, and gd for
 * what is shown, which zooming edits directly.
 */
namespace melneNor
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Reflection;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Drawing.Printing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// With XYGraph you can draw xy-charts (plot of xy data pairs, scatter plot). With 
	/// XYGraph you can add many independent graphs to a graph and thus plot more 
	/// than one set of xy data points simultaneously. The graphs have adjustable drawing 
	/// properties, like color and line style.
	/// <para>
	/// The graph uses autoscaling to select proper axis limits and position labels.
	/// Autoscaling can be turned off so that you can programmatically set the axis limits.
	/// </para>
	/// <para>
	/// The control has a context menu that makes it possible to copy/print/save the graph 
	/// as an image (.bmp, .jpg, .gif, .png, or .tif).
	/// </para>
	/// You can also manually add and delete graphs and update the graphs with values.
	/// </summary>
	[ToolboxBitmap(typeof(XYGraph), "XYGraph.bmp")]
	public class XYGraph : System.Windows.Forms.UserControl
	{
		#region Graph graphical element constants

		/// <summary>
		/// Only the constructor's first plot rectangle uses leftmargin and topmargin. RedrawGraph
		/// works out the left and top edges from label and title sizes, but still adds rightmargin
		/// and bottommargin as fixed pixel gaps.
		/// </summary>
		private const int leftmargin = 50, topmargin = 30, rightmargin = 20, bottommargin = 10;
		/// <summary>
		/// Capacity of each PointBuffer. A series is not capped at this size: when a buffer is
		/// full, GraphSeries starts another one, so point 1001 lands at index 0 of the second
		/// buffer.
		/// </summary>
		private const int MAXCOUNT = 1000;	/* max # graph points per buffer */

		#endregion

		/// <summary>
		/// Holds GraphSeries objects, and a graph's number is its index here. RemoveGraph therefore
		/// shifts the number of every later graph down by one.
		/// </summary>
		private ArrayList graphs;
		private System.ComponentModel.Container components = null;   

		#region Private members

		/// <summary>
		/// When this list has entries and the x axis is linear, RedrawGraph draws only these
		/// labels, ticks and grid lines on the x axis, and Plot skips its own x grid.
		/// </summary>
		private List<CustomLabel> customXLabels;
		/// <summary>
		/// The finished chart that OnPaint, copy and print use. At the end of RedrawGraph it refers
		/// to the same bitmap as bm.
		/// </summary>
		private Image im;
		/// <summary>
		/// Cached full-size rendering. Null means the image is stale: DrawAll sets it to null, and
		/// OnPaint and SaveImage then rebuild it.
		/// </summary>
		private Bitmap bm;
		/// <summary>
		/// Plot-area bitmap, sized to graphbounds, that Plot recreates on every call and copies
		/// onto bm.
		/// </summary>
		private Bitmap xbm;
		/// <summary>
		/// Graphics on bm, valid only while RedrawGraph runs and disposed at its end. Methods that
		/// take a parameter named g use that parameter instead.
		/// </summary>
		private Graphics g;
		private Pen drawingpen;
		/// <summary>
		/// graphbounds is the plot area in control pixels. getPixelPosition returns offsets from
		/// its top-left corner, while getValue takes control coordinates. boundsbox is the frame
		/// drawn one pixel outside it.
		/// </summary>
		private Rectangle graphbounds, boundsbox;
		/// <summary>
		/// Last rubber-band rectangle drawn on screen, kept so fRubberBand can draw it again to
		/// erase it.
		/// </summary>
		private Rectangle cbounds;
		private bool dragging;
		private Color gridcolor;

		/// <summary>
		/// ad collects autoscale limits plus the title and axis labels, dd holds limits and digit
		/// counts set by code or the user, and gd is what gets drawn. They are structs, so gd = ad
		/// copies every field, and later edits of gd leave ad unchanged.
		/// </summary>
		private AxisSettings gd, ad, dd;

		/// <summary>
		/// True while a reversible frame is on screen that must be erased before the next one is
		/// drawn.
		/// </summary>
		private bool rubberband;
		private int fmousept_x;
		private int fmousept_y;
		/// <summary>
		/// While true, RedrawGraph does not copy ad over gd, and getPixelPosition rejects values
		/// outside gd instead of clamping them to the edge.
		/// </summary>
		private bool ZoomedIn;
		/// <summary>
		/// Set by the last mouse move when the band was at least 2 by 2 pixels. MouseUp zooms only
		/// when this is true.
		/// </summary>
		private bool bandSelected;
		/// <summary>
		/// Control coordinates of the first click of the two-click sequence driven by clickpoint.
		/// </summary>
		private int x1;
		private int y1;
		/// <summary>
		/// Fixed label and grid step per axis. A value of 0 lets Gradline choose the step and
		/// gridDimensions divide the range evenly.
		/// </summary>
		private float xstep;
		private float ystep;
		private bool fAuto;
		/// <summary>
		/// AddValue widens ad only while this is true. The constructor sets it.
		/// </summary>
		private bool autoLimits;
		private bool showGrid;
		private bool showLegend;
		private bool showframe;
		private bool coloredVertLines;
		/// <summary>
		/// When true, Plot recomputes the grid from gd on every call instead of keeping the last
		/// grid start and step.
		/// </summary>
		private bool autoGrid;
		private bool logx;
		private bool logy;
		/// <summary>
		/// Classic mode puts a rotated y label left of the tick labels and the x label below the
		/// axis, reserving an extra font height at the bottom and 1.5 font heights on the left.
		/// Otherwise the y label sits above the plot's top-left corner and the x label inside its
		/// bottom-right corner.
		/// </summary>
		private bool classiclabels;
		private bool selectPoint;
		private bool updateCursor;
		/// <summary>
		/// Set during OnPaint so that DrawAll calls made in the meantime are dropped instead of
		/// discarding the image being painted.
		/// </summary>
		private bool painting;
		/// <summary>
		/// Result of LicenseChecker.Validate in the Load handler. While false, AddGraph returns -1,
		/// Plot is not called and a notice is drawn in the plot area.
		/// </summary>
		private bool valid;
		/// <summary>
		/// Scale for the fixed pixel offsets of ticks, the legend and title spacing. RedrawGraph
		/// sets it to 1.
		/// </summary>
		private int xymultiplier;
		private int leftMargin;
		private int rightMargin;
		private int extraTopMargin;
		/// <summary>
		/// Lower bound for the computed left margin, applied only when it is positive.
		/// </summary>
		private int minLeftMargin;
		/// <summary>
		/// Decade exponents found by Gradlog during RedrawGraph and read later by Plot and
		/// getValue, so they match the last redraw only.
		/// </summary>
		private int xminDecade, xmaxDecade, yminDecade, ymaxDecade;
		/// <summary>
		/// Where grid lines start and how far apart they are, in data units, as set by
		/// gridDimensions.
		/// </summary>
		private float gridStartX, gridStartY, gridStepX, gridStepY;
		/// <summary>
		/// Vertical marker lines drawn after the series. They stay until DeleteVertLine or
		/// RemoveGraphs removes them.
		/// </summary>
		private LineStore vertlines;

		private System.Windows.Forms.ContextMenu ContextMenu1;
		private System.Windows.Forms.MenuItem mXUndo;
		private System.Windows.Forms.MenuItem mXPrint;
		private System.Windows.Forms.MenuItem mXSave;
		private System.Windows.Forms.MenuItem mXCopy;
		private System.Windows.Forms.MenuItem mXShowGrid;
		private System.Windows.Forms.MenuItem mXShowLegend;
		private System.Windows.Forms.MenuItem mXSep1;
		private System.Windows.Forms.MenuItem mXAbout;
		private System.Windows.Forms.MenuItem mXVersion;
		private System.Windows.Forms.MenuItem mXAutoScale;
		/// <summary>
		/// Counts RedrawGraph calls. The XtraAutoScale setter prompts for limits only once this is
		/// above 0.
		/// </summary>
		private int updated;
		/// <summary>
		/// State of a two-click sequence: 0 means inactive, 1 waits for the first click and 2 for
		/// the second.
		/// </summary>
		private int clickpoint;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public XYGraph()
		{
			// Runs first so the menu items exist and Width and Height already hold the 184 by 96
			// designer size used for the first plot rectangle.
			InitializeComponent();

			// With user paint, all painting in WM_PAINT and double buffering, each OnPaint draws
			// one finished image without a separate background erase.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			bm = null;
			drawingpen = new Pen(Color.Black);
			updated = 0;

			// Provisional only; RedrawGraph replaces it on the first paint.
			graphbounds = new Rectangle(leftmargin,topmargin,Width-rightmargin,Height-bottommargin);

			gridcolor = Color.Gray;

			// Limits and labels shown until data arrives or limits are set: x from 0 to 1500 and y
			// from -1 to 1.
			gd.title = "Default title";
			gd.subTitle = "- - -";
			gd.infoField = "- - -";
			gd.minX = 0;
			gd.maxX = 1500;
			gd.minY = -1;
			gd.maxY = 1.0f;
			gd.xLabel = "- - -";
			gd.yLabel = "- - -";
			gd.xDigits = 0;
			gd.yDigits = 0;
			gd.xDivisions = 10;
			gd.yDivisions = 10;

			// Minimums start at 1e20 and maximums at -1e20, so the first AddValue replaces both.
			// RedrawGraph tests minY and maxY against these values to tell whether any data has
			// arrived.
			ad.dataMinX = 1e20f;
			ad.dataMaxX = -1e20f;
			ad.minX = 1e20f;
			ad.maxX = -1e20f;
			ad.minY = 1e20f;
			ad.maxY = -1e20f;

			// The titles live in ad because RedrawGraph reads the title and axis labels from ad,
			// whatever limits are shown.
			SetChartLabels("XYGraph Title","SubTitle","InfoField","X-Title","Y-Title");

			xstep = ystep = 0;
			fAuto = true;

			xbm = null;
			ZoomedIn = false;
			rubberband = false;
			graphs = new ArrayList();

			showGrid = true;
			showLegend = true;
			gridStartX = 1e10f;
			clickpoint = 0;
			extraTopMargin = 0;
			autoGrid = true;
			autoLimits = true;
			logy = logx = false;
			classiclabels = true;
			selectPoint = false;
			minLeftMargin = 0;
			vertlines = new LineStore(100);
			updateCursor = true;
			painting = false;
			customXLabels = new List<CustomLabel>();
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region InitializeComponent
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ContextMenu1 = new System.Windows.Forms.ContextMenu();
			this.mXUndo = new System.Windows.Forms.MenuItem();
			this.mXPrint = new System.Windows.Forms.MenuItem();
			this.mXSave = new System.Windows.Forms.MenuItem();
			this.mXCopy = new System.Windows.Forms.MenuItem();
			this.mXShowGrid = new System.Windows.Forms.MenuItem();
			this.mXShowLegend = new System.Windows.Forms.MenuItem();
			this.mXSep1 = new System.Windows.Forms.MenuItem();
			this.mXAbout = new System.Windows.Forms.MenuItem();
			this.mXVersion = new System.Windows.Forms.MenuItem();
			this.mXAutoScale = new System.Windows.Forms.MenuItem();
			this.ContextMenu1.MenuItems.AddRange
				(new System.Windows.Forms.MenuItem[] {
														 this.mXUndo,
														 this.mXPrint,
														 this.mXSave,
														 this.mXCopy,
														 this.mXShowGrid,
														 this.mXShowLegend,
														 this.mXAutoScale,
														 this.mXSep1,
														 this.mXAbout,
														 this.mXVersion});
			// 
			// mXUndo
			// 
			this.mXUndo.Index = 0;
			this.mXUndo.Text = "Zoom Out";
			this.mXUndo.Click += new System.EventHandler(this.mXUndo_Click);
			// 
			// mXPrint
			// 
			this.mXPrint.Index = 1;
			this.mXPrint.Text = "Print";
			this.mXPrint.Click += new System.EventHandler(this.mXPrint_Click);
			// 
			// mXSave
			// 
			this.mXSave.Index = 2;
			this.mXSave.Text = "Save As";
			this.mXSave.Click += new System.EventHandler(this.mXSave_Click);
			// 
			// mXCopy
			// 
			this.mXCopy.Index = 3;
			this.mXCopy.Text = "Copy To Clipboard";
			this.mXCopy.Click += new System.EventHandler(this.mXCopy_Click);
			// 
			// mXShowGrid
			// 
			this.mXShowGrid.Checked = true;
			this.mXShowGrid.Index = 4;
			this.mXShowGrid.Text = "Grid";
			this.mXShowGrid.Click += new System.EventHandler(this.mXGrid_Click);
			// 
			// mXShowLegend
			// 
			this.mXShowLegend.Checked = true;
			this.mXShowLegend.Index = 5;
			this.mXShowLegend.Text = "Legend";
			this.mXShowLegend.Click += new System.EventHandler(this.mXShowLegend_Click);
			// 
			// mXSep1
			// 
			this.mXSep1.Index = 7;
			this.mXSep1.Text = "-";
			// 
			// mXAbout
			// 
			this.mXAbout.Enabled = false;
			this.mXAbout.Index = 8;
			this.mXAbout.Text = "XYGraph by melneNor";
			// 
			// mXVersion
			// 
			this.mXVersion.Enabled = false;
			this.mXVersion.Index = 9;
			this.mXVersion.Text = "Version";
			// 
			// mXAutoScale
			// 
			this.mXAutoScale.Checked = true;
			this.mXAutoScale.Index = 6;
			this.mXAutoScale.Text = "AutoScale";
			this.mXAutoScale.Click += new System.EventHandler(this.mXAutoScale_Click);
			// 
			// XYGraph
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ContextMenu = this.ContextMenu1;
			this.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.Name = "XYGraph";
			this.Size = new System.Drawing.Size(184, 96);
			this.Resize += new System.EventHandler(this.XYGraph_Resize);
			this.Load += new System.EventHandler(XYGraph_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.XYGraph_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.XYGraph_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.XYGraph_MouseDown);
		}
		#endregion

		#region XYGraph_Resize

		/// <summary>
		/// A new size needs a new bitmap, so the cached one is dropped and rebuilt at the next
		/// paint.
		/// </summary>
		private void XYGraph_Resize(object sender, System.EventArgs e)
		{
			DrawAll();
		}

		#endregion

		#region XYGraph_MouseDown, XYGraph_MouseMove, XYGraph_MouseUp

		/// <summary>
		/// Stores the press point for the rubber band and clears the band flag left from any
		/// earlier drag.
		/// </summary>
		private void XYGraph_MouseDown(object sender,
			System.Windows.Forms.MouseEventArgs e)
		{
			fmousept_x = e.X;
			fmousept_y = e.Y;
			bandSelected = false;

			// The right button opens the context menu, so it starts neither a drag nor a click
			// sequence.
			if (e.Button == MouseButtons.Right)
			{
				return;
			}
			
			if (clickpoint != 0)
			{
				switch (clickpoint)
				{
					case 1:
						this.x1 = e.X;
						this.y1 = e.Y;
						clickpoint = 2;
						return;
					// Both clicks are turned into data values with getValue, and DrawAll runs only
					// when both lie inside the plot area. The state goes back to 0 either way.
					case 2:
						float vx1, vy1, vx2, vy2;
						if (getValue(this.x1,this.y1,out vx1,out vy1)
							&& getValue(e.X,e.Y,out vx2,out vy2))
						{
							DrawAll();
						}
						clickpoint = 0;
						return;
					default:
						return;
				}
			}
			// Any press other than the right button, made outside a click sequence, starts a
			// rubber-band drag.
			dragging = true;
		}

		private void XYGraph_MouseMove(object sender,
			System.Windows.Forms.MouseEventArgs e)
		{
			if (!dragging)
			{
				return;
			}

			// The width and height are negative when the mouse moved left or up from the press
			// point; fRubberBand turns them into a normal rectangle.
			Rectangle band = new Rectangle(fmousept_x,fmousept_y,
				e.X-fmousept_x,e.Y-fmousept_y);
			bandSelected = fRubberBand(band);
		}

		private void XYGraph_MouseUp(object sender,
			System.Windows.Forms.MouseEventArgs e)
		{
			// A release left of or above the control ends the drag without zooming.
			if (e.X < 0 || e.Y < 0 )
			{
				dragging = false;
				return;
			}

			// Screen y grows downward, so the bottom-left corner (minx, maxy) gives the lower data
			// limits and the top-right corner (maxx, miny) gives the upper ones. Dragging from
			// (100, 50) to (60, 120) gives minx 60, maxx 100, miny 50 and maxy 120.
			if (bandSelected)
			{
				int minx = Math.Min(e.X,fmousept_x);
				int maxx = Math.Max(e.X,fmousept_x);
				int miny = Math.Min(e.Y,this.fmousept_y);
				int maxy = Math.Max(e.Y,this.fmousept_y);
				// Clamping to graphbounds keeps both corners inside the range that getValue
				// accepts, so a band reaching past the plot edge still zooms.
				minx = Math.Max(minx,graphbounds.Left);
				maxx = Math.Min(maxx,graphbounds.Right);
				miny = Math.Max(miny,graphbounds.Top);
				maxy = Math.Min(maxy,graphbounds.Bottom);

				float x1, x2, y1, y2;
				if (getValue(minx,maxy,out x1, out y1) &&
					getValue(maxx,miny, out x2, out y2) )
				{
					zoomIn(x1,x2,y1,y2);
					DrawAll();
				}
			}
			dragging = false;
			rubberband = false;
		}

		#endregion

		#region Gradline

		/// <summary>
		/// Picks a tick step of 5, 2.5 or 1 times a power of ten for an axis spanning p1 to p2
		/// pixels. It rounds vxmin and vxmax outward to multiples of that step, sets digits and
		/// returns the number of divisions. The step shrinks by tens until the labels would fill
		/// the axis, each fitting candidate is scored, and the best one is used. Returns 0 when the
		/// axis has no pixels, the range is not positive, or no candidate fit.
		/// </summary>
		private int Gradline(Graphics g, ref float vxmin, ref float vxmax, ref int p1,
			ref int p2, ref int digits, bool direction)
		{
			int npixels = Math.Abs(p2 - p1);   /* pixel range of axis */
			if (npixels == 0)
				return 0;

			double dvrange = vxmax - vxmin;
			if (dvrange <= 0)
				return 0;

			double MPP = npixels/dvrange;

			// Multipliers tried for each power of ten, largest first.
			double[] G = new double[3];
			G[0] = 5;
			G[1] = 2.5;
			G[2] = 1.0;

			int nintlabel;		
			int n, i;
			double drangelab, vmax, vmin, vlabelstep, coverage;
			double vstep;
			double beststep = 0;
			int best=0,lexpon=0;
			int[] labchars = new int[3];
			// Only the 2.5 multiplier adds a decimal, since a step like 0.25 needs one more digit
			// than 0.1.
			labchars[1] = 1;
			double highscore = 0;
			double workscore;
			double vmajorvalue;

			// digits comes in as the previous result. The loop raises vstep to the first power of
			// ten at or above the range, lowering digits toward 0. With digits 0 and a range of 7,
			// vstep becomes 10.
			vstep = 1.0/Math.Pow(10,digits);
			while (vstep < dvrange)
			{
				vstep *= 10.0;     
				digits = (digits > 0) ? digits-1 : 0;
			}
			while (true)
			{
				for (i=0; i<G.Length; i++)
				{
					// n is how many whole steps fit in the range; vmin and vmax are the first and
					// last multiples of the step inside it.
					vmajorvalue = vstep*G[i];
					n = (int)(dvrange/vmajorvalue);   
					if(n!=0)
					{
						vmax = vmajorvalue * Math.Floor(vxmax/vmajorvalue); 
						vmin = vmajorvalue * Math.Ceiling(vxmin/vmajorvalue);
						vlabelstep = (vmax-vmin)/n;
						coverage = (vmax-vmin)/dvrange;

						nintlabel = 0;
						// Labels are counted at font height on a vertical axis and at their
						// measured text width on a horizontal one.
						for (int c=0; c<n; c++)
						{
							drangelab = vmin + c*vlabelstep;

							if (direction)
							{
								nintlabel += (int)Font.GetHeight();
							}
							else
							{
								SizeF size = g.MeasureString(Convert.ToString(drangelab),Font);
								nintlabel += (int)size.Width;
							}
						}
						// A candidate counts only if its labels use at most 40% of a vertical axis
						// or 50% of a horizontal one. Its score adds the share of the range
						// covered by whole steps to a term that peaks at 50% use.
						double percentspaceused = (double)nintlabel/npixels; 
						if (percentspaceused <= (direction ? 0.4 : 0.5))
						{
							workscore = coverage + 2*(1.0-Math.Abs(percentspaceused-0.5));
							if (workscore > highscore)
							{
								best = i;
								beststep = vstep;
								highscore = workscore;
								// The digits recorded with the best candidate become the final
								// digits.
								lexpon = vstep > 1 ? digits : digits + labchars[i];
							}
						}
						// Once the labels would take the whole axis, smaller steps cannot fit, so
						// the best candidate so far is applied. Example: 0 to 7 on 300 px with 20
						// px labels. Step 5 scores 1.85, step 2.5 scores 1.98 and step 1 scores
						// 2.93. At vstep 0.1, step 0.5 uses 93% of the axis and step 0.25 uses
						// 187%, so step 1 wins with 7 divisions and 0 digits.
						if (percentspaceused >= 1.0)
						{
							if (highscore == 0)
								return 0;

							double vrange = beststep * G[best];
							vmax = vrange * Math.Floor(vxmax/vrange);
							vmin = vrange * Math.Ceiling(vxmin/vrange);
							// p1 and p2 move inward by the pixel distance between the old limits
							// and the inner multiples. A vertical axis runs from bottom to top,
							// hence the opposite signs.
							if (direction)
							{
								p2 += (int)(MPP * Math.Abs(vxmax-vmax));
								p1 -= (int)(MPP * Math.Abs(vxmin-vmin));
							}
							else
							{
								p2 -= (int)(MPP * Math.Abs(vxmax-vmax));
								p1 += (int)(MPP * Math.Abs(vxmin-vmin));
							}
							// The limits are then widened to the first multiples at or beyond the
							// original range, so all data stays inside them.
							while (vmin > vxmin)
								vmin -= vrange;
							while (vmax < vxmax)
								vmax += vrange;
							vxmax = (float)vmax;
							vxmin = (float)vmin;
							digits = lexpon;
							// The small subtraction keeps a quotient like 7.0000001 from rounding
							// up to 8.
							double tnSteps = (vmax-vmin)/(beststep*G[best]);
							return (int)(Math.Ceiling(tnSteps - 0.00001));
						}
					}
				}
				/* try another scale */
				vstep /= 10.0;
				// Moves to the next power of ten down; digits rises once the step drops below 1.
				digits = (vstep >= 1.0) ? 0 : digits+1;
			}
		}

		/// <summary>
		/// Rounds a log axis out to whole decades. minDecade is the exponent of the largest power of
		/// ten at or below vxmin, and stays 0 when vxmin &lt; 1. maxDecade is the exponent of the
		/// smallest power of ten at or above vxmax, and stays 1 when nothing matched. Example:
		/// 3..250 becomes 1..1000, with minDecade 0 and maxDecade 3. The result tells whether one
		/// label per decade fits in the axis length.
		/// </summary>
		private bool Gradlog (Graphics g, out int minDecade, out int maxDecade, ref float vxmin,
			ref float vxmax, ref int p1, ref int p2, bool direction)
		{
			minDecade = 0;
			maxDecade = 1;
			int npixels = Math.Abs(p2 - p1);   /* pixel range of axis */
			if (npixels == 0)
			{
				return false;
			}
			double dvrange = vxmax - vxmin;
			if(dvrange <= 0)
			{
				return false;
			}

			// Scans 10^15 down to 10^0 for the first power that is not above vxmin.
			for (int i=15; i>=0; i--)
			{
				if (Math.Pow(10,i) <= vxmin)
				{
					minDecade = i;
					vxmin = (float)Math.Pow(10,i);
					break;
				}
			}

			// Scans 10^0 up to 10^14 for the first power that is not below vxmax.
			for (int i=0; i<15; i++)
			{
				if (Math.Pow(10,i) >= vxmax)
				{
					maxDecade = i;
					vxmax = (float)Math.Pow(10,i);
					break;
				}
			}
			// Keeps at least one decade between the two exponents.
			maxDecade = (minDecade == maxDecade) ? maxDecade+1 : maxDecade;

			// Counts one label per decade boundary, from minDecade to maxDecade inclusive.
			int nintlabel = 0;

			for (int i=minDecade; i<=maxDecade; i++)
			{
				if (direction)
				{
					nintlabel += (int)Font.GetHeight();
				}
				else
				{
					SizeF sizetm = g.MeasureString(Math.Pow(10,i).ToString(),Font);
					nintlabel += (int)sizetm.Width;
				}
			}
			return (nintlabel < npixels);
		}

		/// <summary>
		/// Draws a label with its top at y1 and returns its box. 'c' centres the text on x1, 'r'
		/// ends it at x1 and 'l' starts it at x1; any other character draws nothing.
		/// </summary>
		private Rectangle doLine (Graphics g, int x1, int y1, string labelstring,
			char labeling)
		{
			SizeF size = g.MeasureString(labelstring,Font);
			int sx1 = (int)size.Width;
			int sy1 = (int)size.Height;
			Rectangle res = new Rectangle(x1,y1,sx1,sy1);

			SolidBrush brush = new SolidBrush(ForeColor);
			switch(labeling)
			{
				case 'c':
					g.DrawString(labelstring,Font,brush,x1-sx1/2,y1);
					res.X = x1-sx1/2;
					res.Width = sx1;
					break;
				case 'r':
					g.DrawString(labelstring,Font,brush,x1-sx1,y1);
					res.X = x1-sx1/2;
					res.Width = sx1;
					break;
				case 'l':
					g.DrawString(labelstring,Font,brush,x1,y1);
					break;
			}
			brush.Dispose();
			return res;
		}

		private Rectangle doLineVert (Graphics g, int x1, int y1, string labelstring,
			char labeling)
		{
			SizeF size = g.MeasureString(labelstring,Font);
			int sx1 = (int)size.Width;
			int sy1 = (int)size.Height;
			Rectangle res = new Rectangle(x1,y1,sy1,sx1);
			// The container saves the caller's transform and EndContainer restores it, so later
			// drawing is not rotated.
			GraphicsContainer gcontainer = g.BeginContainer();
			g.Transform = new Matrix();
			g.TranslateTransform(x1,y1);
			// A 270 degree turn makes the text read bottom to top. With 'c' it is centred
			// vertically on the original y1 and extends to the right of x1.
			g.RotateTransform (270);
			x1 = y1 = 0;
			SolidBrush brush = new SolidBrush(ForeColor);
			switch(labeling)
			{
				case 'c':
					g.DrawString(labelstring,Font,brush,x1-sx1/2,y1);
					res.X = x1 - sy1/2;
					res.Width = sy1;
					break;
				case 'r':
					g.DrawString(labelstring,Font,brush,x1-sy1,y1);
					res.X = x1-sy1/2;
					res.Width = sy1;
					break;
				case 'l':
					g.DrawString(labelstring,Font,brush,x1,y1);
					break;
			}
			g.EndContainer(gcontainer);
			brush.Dispose();
			return res;
		}

		#endregion

		#region AddValue, AddGraph, ClearGraph, ClearGraphs, RemoveGraph, RemoveGraphs

		/// <summary>
		/// Adds a dot value to any graph.
		/// </summary>
		/// <param name="g">graph number starting from 0</param>
		/// <param name="x">x-value of point to add</param>
		/// <param name="y">y-value of point to add</param>
		public void  AddValue(int g, float x, float y)
		{
			try
			{
				// The series is looked up first, so a point for a graph that does not exist widens no
				// limit. Limits only ever grow here. Removing or clearing points does not shrink them.
				GraphSeries series = (GraphSeries)graphs[g];
				// Example: starting from the sentinel limits, a first point (3, -2) sets minX and
				// maxX to 3 and minY and maxY to -2.
				if (autoLimits)
				{
					ad.dataMinX = (x < ad.dataMinX) ? x : ad.dataMinX;
					ad.dataMaxX = (x > ad.dataMaxX) ? x : ad.dataMaxX;
					ad.minX = (x < ad.minX) ? x : ad.minX;
					ad.maxX = (x > ad.maxX) ? x : ad.maxX;
					ad.minY = (y < ad.minY) ? y : ad.minY;
					ad.maxY = (y > ad.maxY) ? y : ad.maxY;
				}
				// x is stored as both t and x, with flag 0, which Plot draws in the series color.
				series.AddPoint(x,x,y,'\0',ad.dataMinX);
			} 
			catch (System.Exception)
			{
			}		
		}
		/// <summary>
		/// Adds a new graph. The graphs are numbered from 0, 1, ... in the order they are added. 
		/// </summary>
		/// <param name="title">title of graph</param>
		/// <param name="style">line style of lines connecting dots on graph</param>
		/// <param name="color">color of lines connecting dots on graph</param>
		/// <param name="size">line width in pixels of lines connecting dots on graph</param>
		/// <param name="aspoints">if true the graph is drawn as separate dots</param>
		/// <returns>graph #, >= 0, or -1 if no valid license</returns>
		public int AddGraph(string title,DashStyle style,
			Color color, int size,bool aspoints)
		{
			// valid is set only in the Load handler, so calls made before the control has loaded
			// return -1.
			if (!valid)
			{
				return -1;
			}
			// The new series is appended, so its index equals the number of graphs before the
			// call.
			GraphSeries graph = new GraphSeries(graphs.Count,title,
				style,color,size,aspoints,false);
			graphs.Add(graph);
			return (graphs.Count-1);
		}
		/// <summary>
		/// clears a graph from dot values.
		/// </summary>
		public void ClearGraph(int g)
		{
			if (g < 0 || g >= graphs.Count ||
				graphs[g] == null)
			{
				return;
			}

			((GraphSeries)graphs[g]).Clear();
			((GraphSeries)graphs[g]).AddBuffer(0f);
			// The autoscale limits are reset only when this is the only graph, since the points of
			// other graphs still count toward them.
			if (graphs.Count == 1)
			{
				clearLimits();
			}
		}
		/// <summary>
		/// Clears all graphs from dot values.
		/// </summary>
		public void ClearGraphs()
		{
			// Each series gets a fresh empty buffer after Clear, which leaves it with none.
			for (int i=0; i<graphs.Count; i++)
			{
				if (graphs[i] != null)
				{
					((GraphSeries)graphs[i]).Clear();
					((GraphSeries)graphs[i]).AddBuffer(0f);
				}
			}
			clearLimits();
		}

		/// <summary>
		/// Resets ad. Log axes go back to 1 to 10, the smallest range panelrecalc allows. Linear
		/// axes go back to the sentinels, so RedrawGraph keeps showing the previous gd until new
		/// points arrive.
		/// </summary>
		private void clearLimits()
		{
			ad.dataMinX = 1e20f;
			ad.dataMaxX = -1e20f;
			if (logx)
			{
				ad.minX = 1f;
				ad.maxX = 10f;
			}
			else
			{
				ad.minX = 1e20f;
				ad.maxX = -1e20f;
			}
			if (logy)
			{
				ad.minY = 1f;
				ad.maxY = 10f;
			}
			else
			{
				ad.minY = 1e20f;
				ad.maxY = -1e20f;
			}
		}
		/// <summary>
		/// Removes a graph.
		/// </summary>
		/// <param name="g">graph to remove</param>
		public void RemoveGraph(int g)
		{
			if (g < 0 || g >= graphs.Count)
			{
				return;
			}
			// The indices of later graphs drop by one.
			graphs.RemoveAt(g);
			// Point flags 3 become 0 and flags 4 become 2 in every remaining series.
			remapPointFlags();
			if (graphs.Count == 0)
			{
				clearLimits();
			}
		}
		/// <summary>
		/// Removes all graphs and all vertical lines.
		/// </summary>
		public void RemoveGraphs()
		{
			// Removing from the end keeps each remaining index valid.
			for (int i=graphs.Count-1; i>-1; i--)
			{
				RemoveGraph(i);
			}
			vertlines.Clear();
		}

		#endregion

		#region SetGraphColor

		/// <summary>
		/// Set the color of a graph.
		/// </summary>
		/// <param name="g">graph to set color</param>
		/// <param name="color">color to use</param>
		public void SetGraphColor(int g, Color color)
		{
			if (g < 0 || g >= graphs.Count)
			{
				return;
			}
			GraphSeries graph = (GraphSeries)graphs[g];
			graph.color = color;
		}

		#endregion

		#region getPixelPosition, getValue, getCrossing

		/// <summary>
		/// Maps data values to pixel offsets from the plot area's top-left corner, with x to the
		/// right and y down. Linear example: x from 0 to 100 over 200 px puts x = 25 at 50, and y
		/// from -1 to 1 over 100 px puts y = 0.5 at 25. Log example: x from 1 to 1000 over 302 px
		/// puts x = 10 at 100. Returns false for an empty plot area or a range under 1e-10 units
		/// per pixel.
		/// </summary>
		private bool getPixelPosition(float x, float y, out int px, out int py)
		{
			px = py = 0;

			if (graphbounds.Width == 0 || graphbounds.Height == 0)
			{
				return false;
			}

			// Out-of-range values are clamped to the nearest edge, unless the view is zoomed, in
			// which case the call fails instead.
			if (x < gd.minX || x > gd.maxX || y < gd.minY || y > gd.maxY)
			{
				if (ZoomedIn)
				{
					return false;
				}

				x = x < gd.minX ? gd.minX : x > gd.maxX ? gd.maxX : x;
				y = y < gd.minY ? gd.minY : y > gd.maxY ? gd.maxY : y;
			}
			float ColUnit;
			// The log of zero or a negative number is undefined, so such x values map to the left
			// edge.
			if (logx)
			{
				if (x <= 0.0)
				{
					px = 0;
				}
				else
				{
					px = (int)((graphbounds.Width-2)/(Math.Log10(gd.maxX)-Math.Log10(gd.minX))*
						(Math.Log10(x)-Math.Log10(gd.minX)));
				}
			}
			else
			{
				ColUnit = (gd.maxX-gd.minX)/graphbounds.Width;
				if (ColUnit <1e-10)
				{
					return false;
				}
				px = (int) ((x - gd.minX)/ColUnit);           
			}
			// Non-positive y values on a log axis map to Height-2, the bottom row used for the
			// lowest decade.
			if (logy)
			{
				if (y <= 0.0)
					py = graphbounds.Height-2; 
				else
				{
					py = graphbounds.Height-2-(int)((graphbounds.Height-2)/(Math.Log10(gd.maxY)-Math.Log10(gd.minY))*
						(Math.Log10(y)-Math.Log10(gd.minY)));
				}      
			}
			else
			{
				float RowUnit = (gd.maxY-gd.minY)/graphbounds.Height;
				if (RowUnit < 1e-10)
				{
					return false;
				}
				py = (int)((gd.maxY-y)/RowUnit);  
			}
			return true;
		}

		/// <summary>
		/// Inverse of getPixelPosition for control coordinates; it fails outside graphbounds, edges
		/// included. Linear axes interpolate: with x from 0 to 100 over 200 px, a point 50 px right
		/// of the left edge gives 25. Log axes instead scan 1, 2 ... 9 times each power of ten from
		/// the lowest decade and take the first value whose pixel reaches px, so results snap to
		/// those steps.
		/// </summary>
		private bool getValue(int px, int py,out float x, out float y)
		{
			x = y = 0;

			if (px < graphbounds.Left || px > graphbounds.Right ||
				py > graphbounds.Bottom || py < graphbounds.Top)
			{
				return false;
			}

			px -= graphbounds.Left;
			py -= graphbounds.Top;

			if (logx)
			{
				for (int k=xminDecade; k<xmaxDecade; k++)
				{
					double expon;
					for (expon = Math.Pow(10,k); expon < Math.Pow(10,k+1);
						expon += Math.Pow(10,k))
					{
						x = (float)expon;
						int intx, inty;
						getPixelPosition(x,y, out intx, out inty);
						if (intx >= px)
						{
							k = xmaxDecade;
							break;
						}
					}
				}
			}
			else
			{
				x = gd.minX + px*(gd.maxX-gd.minX)/graphbounds.Width;
			}
			if (logy)
			{
				for (int l=yminDecade; l<ymaxDecade; l++)
				{
					double expon;
					for (expon = Math.Pow(10,l); expon < Math.Pow(10,l+1); expon += Math.Pow(10,l))
					{
						y = (float)expon;
						int intx,inty;
						getPixelPosition(x,y,out intx, out inty);
						// On the log y axis the first candidate whose row is at or above py wins,
						// since rows decrease as values grow.
						if (inty <= py )
						{
							l = ymaxDecade;
							break;
						}
					}
				}
			}
			else
			{
				y = gd.maxY - ((gd.maxY-gd.minY)/graphbounds.Height*py);
			}
			return true;
		}

		/// <summary>
		/// Replaces (ux, uy) with the point where the line through (x, y) and (ux, uy) meets the
		/// horizontal line y = lineY. Example: (2, 4) and (0, 0) with lineY 2 gives (1, 2). A
		/// horizontal segment never crosses, so it returns false and leaves both unchanged.
		/// </summary>
		private bool getCrossing(float x, float y, ref float ux, 
			ref float uy, float lineY)
		{
			if (Math.Abs(y-uy) < 0.00000001)
			{
				return false;
			}
			// A vertical segment keeps ux and only moves uy onto the line.
			if (Math.Abs(x-ux) < 0.00000001)
			{
				uy = lineY;
				return true;
			}
			// Slope D and intercept A of the line through both points, solved for the x where the
			// line reaches lineY.
			float D = (y-uy)/(x-ux);
			float A = y - D*x;
			uy = lineY;
			ux = (uy-A)/D;
			return true;
		}

		#endregion

		#region Plot

		/// <summary>
		/// Draws the grid and every series into a fresh transparent bitmap the size of the plot
		/// area, then copies it onto g at graphbounds. Points are read in stored order, and lines
		/// join consecutive drawn points. Points beyond the y range are cut at the top or bottom
		/// edge with getCrossing. A wait cursor is shown during drawing when updateCursor is set.
		/// </summary>
		private void Plot(Graphics g)
		{
			if (graphs == null || graphs.Count == 0 || graphbounds.Width <=0 ||
				graphbounds.Height <= 0)
			{
				return;
			}
			Cursor mouseCursor = Cursor.Current;
			if (updateCursor)
			{
				Cursor.Current = Cursors.WaitCursor;
			}
			// Stays 0 in this method, so adding it shifts nothing.
			int threedcorrection = 0;
			// A new 32-bit ARGB bitmap starts fully transparent, so the frame and zero line
			// already drawn on bm show through wherever Plot draws nothing.
			if (xbm != null)
			{
				xbm.Dispose();
			}
			xbm = new Bitmap(graphbounds.Width,graphbounds.Height,PixelFormat.Format32bppArgb);
			Graphics graphics = Graphics.FromImage(xbm);

			float tempz, tempx, tempy;
			tempz = tempx = tempy = 0;
			int intx, inty;
			intx = inty = 0;
			char pointtype ='\0';
			string graphlabel;
			DashStyle graph_type;
			Color graphcolor;
			int dotwidth;
			bool aspoints;
			int dotsize = 0;

			/* draw grid if turned on */
			if (showGrid)
			{
				// Grid steps are recomputed when they are still unset or when autoGrid is on.
				if (gridStepX == 0 || gridStepY == 0 || autoGrid)
				{
					gridDimensions();
				}
				drawingpen.Width = 1;  
				drawingpen.Color = gridcolor;
				drawingpen.DashStyle = DashStyle.Dot;

				// Decade lines are placed back from the right edge: for three decades on 300 px
				// they fall at 298, 199 and 99. Lines for 2 to 9 times each power of ten are
				// placed with getPixelPosition.
				if (logx && customXLabels.Count == 0)
				{
					for	(int i=xminDecade; i<xmaxDecade; i++)
					{
						intx = gd.xDivisions != 0 ? graphbounds.Width - (i-xminDecade)*graphbounds.Width/gd.xDivisions : 0;
						intx = (i == xminDecade) ? intx-2 : intx-1;
						graphics.DrawLine(drawingpen,intx+threedcorrection,
							threedcorrection,intx+threedcorrection,graphbounds.Height+threedcorrection);

						for (double j=Math.Pow(10,i) + Math.Pow(10,i); j < Math.Pow(10,i+1);
							j += Math.Pow(10,i))
						{
							tempx = (float)j;
							getPixelPosition(tempx, tempy, out intx, out inty);
							graphics.DrawLine(drawingpen, intx+threedcorrection,
								threedcorrection,intx+threedcorrection,graphbounds.Height+threedcorrection);
						}
					}
				}
				else if (customXLabels.Count == 0)
				{
					// Lines run upward from gridStartX. Any line within a third of a step of
					// either edge is skipped so none doubles the frame, which also drops float
					// sums such as 9.9999 standing for 10. The second loop walks downward and
					// covers starts that lie above minX.
					tempx = gridStartX;
					while (tempx < gd.maxX)
					{
						if (Math.Abs(tempx - gd.minX) > gridStepX/3 &&
							Math.Abs(tempx - gd.maxX) > gridStepX/3 &&
							getPixelPosition(tempx, gd.minY,out intx, out inty))
						{
							graphics.DrawLine(drawingpen, intx + threedcorrection,
								threedcorrection,intx+threedcorrection,graphbounds.Height+threedcorrection);
						}
						tempx += gridStepX;
					}
					if (gridStartX < gd.maxX)
					{
						tempx = gridStartX;
						while (tempx > gd.minX)
						{
							if (Math.Abs(tempx-gd.minX) > gridStepX/3 &&
								Math.Abs(tempx-gd.maxX) > gridStepX/3 &&
								getPixelPosition(tempx, gd.minY, out intx, out inty))
							{
								graphics.DrawLine(drawingpen, intx+threedcorrection,
									threedcorrection,intx+threedcorrection,graphbounds.Height+threedcorrection);
							}
							tempx -= gridStepX;
						}
					}
				}
				if (logy)
				{
					for (int i=yminDecade; i<ymaxDecade; i++)
					{
						// As on the x axis, decade rows are counted from the bottom edge, with the
						// lowest one 2 px up.
						inty = gd.yDivisions != 0 ? graphbounds.Height - (i-yminDecade)*graphbounds.Height/gd.yDivisions : 0;
						inty = (i == yminDecade) ? inty-2 : inty-1;
						graphics.DrawLine(drawingpen, threedcorrection, inty+threedcorrection,
							graphbounds.Width+threedcorrection,inty+threedcorrection);
						for(double j=Math.Pow(10,i) + Math.Pow(10,i); j < Math.Pow(10,i+1);
							j += Math.Pow(10,i))
						{
							tempy = (float)j;
							getPixelPosition(tempx, tempy, out intx, out inty);
							graphics.DrawLine(drawingpen, threedcorrection,
								inty+threedcorrection,graphbounds.Width+threedcorrection,inty+threedcorrection);
						}
					}
				}
				else
				{
					tempy = gridStartY;
					// The zero-step test keeps the loops from running forever.
					for (; (gridStepY != 0 && tempy < gd.maxY); tempy += gridStepY)
					{
						if (Math.Abs(tempy - gd.minY) > gridStepY/3 && 
							Math.Abs(tempy - gd.maxY) > gridStepY/3 &&
							getPixelPosition(gd.minX, tempy,out intx, out inty))
						{
							graphics.DrawLine(drawingpen,threedcorrection,
								inty+threedcorrection, graphbounds.Width+threedcorrection,inty+threedcorrection);
						}
					}
					if (gridStartY < gd.maxY)
					{
						tempy = gridStartY;
						while (gridStepY != 0 && tempy > gd.minY)
						{
							if (Math.Abs(tempy - gd.minY) > gridStepY/3 &&
								Math.Abs(tempy - gd.maxY) > gridStepY/3 &&
								getPixelPosition(gd.minX, tempy, out intx, out inty))
							{
								graphics.DrawLine(drawingpen,threedcorrection,
									inty+threedcorrection,graphbounds.Width+threedcorrection,inty+threedcorrection);
							}
							tempy -= gridStepY;
						}
					}
				}
				drawingpen.DashStyle = DashStyle.Solid;
			}

			// Start of the current line segment, in plot-area pixels.
			int lastx = 0, lasty = 0;
			for (int graph_number=0; graph_number<graphs.Count; graph_number++)
			{
				if (graphs[graph_number] != null) 
				{
					GraphSeries actGraph =(GraphSeries)graphs[graph_number];

					actGraph.GetDisplayInfo(out graphlabel, out graph_type,
						out graphcolor, out dotwidth, out aspoints);
					// An empty series returns false here, so its loop is not entered.
					if (actGraph.TryReadFirstPoint(out tempz, out tempx, out tempy, out pointtype, graphbounds.Width))
					{
						// Line series use dotwidth as the pen width; point series draw with a 1 px
						// pen and use dotwidth as the square size.
						dotwidth = xymultiplier * dotwidth;
						drawingpen.Color = graphcolor;
						drawingpen.Width = (aspoints) ? 1 : dotwidth;
						drawingpen.DashStyle = graph_type;

						bool firstpoint = true;
						int counter = 0;
						float outx=0f, outy=0f, prevx=0f, prevy=0f;
						do
						{
							// Points outside the x range are skipped entirely and do not update
							// lastx, so the next drawn point connects from the last point shown.
							if (tempx <= gd.maxX && tempx >= gd.minX)
							{
								Color pointcolor = Color.Black;
								// Flags 0 and 3 use the series color and 7 uses the grid color.
								// Flags 2 and 4 use the grid color only for point series. Any
								// other flag keeps black.
								switch ((int)pointtype)
								{
									case 0:	/* just another point */
									case 3:
										dotsize = dotwidth;
										pointcolor = graphcolor;
										break;
									case 2:	// label
									case 4:
										if(aspoints)  
										{
											dotsize = dotwidth;
											pointcolor = gridcolor;
										}
										else
										{
											dotsize = dotwidth;
											pointcolor = graphcolor;
										}
										break;
									case 7:	// label + line
										dotsize = dotwidth;
										pointcolor = gridcolor;
										break;
								}
								// On a line series this color also applies to the segment ending
								// at this point.
								drawingpen.Color = pointcolor;

								// counter counts consecutive points above or below the y range.
								// The first of them is moved onto the edge with getCrossing so the
								// line reaches it. Later ones, all points of point series, and a
								// series that starts outside get counter 2 and are not drawn.
								// Example: from (1, 0.5) to (2, 1.5) with maxY 1, the line ends at
								// (1.5, 1).
								if (tempy > gd.maxY || tempy < gd.minY)  /* outside plotting region */
								{
									outx = tempx;
									outy = tempy;
									counter = (aspoints) ? 2 : counter+1;
									if (counter == 1 && !firstpoint)
									{
										getCrossing(prevx,prevy,ref tempx,ref tempy,
											(tempy>gd.maxY)?gd.maxY:gd.minY);
									}
									else if (firstpoint)
									{
										counter = 2;
									}
								}
								else
								{				
									// Coming back into range, the line restarts where the segment
									// from the last outside point crosses the edge. From (3, 1.5)
									// to (4, 0.5) with maxY 1, it restarts at (3.5, 1).
									if (counter != 0 && !aspoints)
									{
										getCrossing(tempx,tempy,ref outx,ref outy,
											(outy>gd.maxY)?gd.maxY:gd.minY);
										getPixelPosition(outx,outy,out intx,out inty);
										lastx = intx;
										lasty = inty;
										firstpoint = false;
									}
									counter = 0;
								}
								// Only points inside the range, and the first edge crossing, are
								// drawn.
								if (counter <= 1)
								{
									// Flag 2 obeys visibleSpecial and every other flag obeys
									// visibleNormal.
									if ((pointtype != 2 && actGraph.visibleNormal) 
										|| (pointtype == 2 && actGraph.visibleSpecial))
									{
										if (tempx >= gd.minX && getPixelPosition(tempx,tempy, out intx, out inty))
										{
											// maxX and minY map to Width and Height, one past the bitmap, so
											// points there are drawn on the last column or row.
											intx = Math.Min(intx, graphbounds.Width - 1);
											inty = Math.Min(inty, graphbounds.Height - 1);
											intx += threedcorrection;
											inty += threedcorrection;

											// Dots under 2 px are written with SetPixel; larger
											// dots are squares drawn up and to the left of the
											// point.
											if (aspoints)
											{
												if (dotwidth < 2)
												{
													xbm.SetPixel(intx, inty,graphcolor);
												}
												else
												{
													graphics.DrawRectangle(drawingpen,new Rectangle(intx-dotsize+1,inty-dotsize+1,dotsize,dotsize));
												}
											
												// When coloredVertLines is set, point series also
												// join consecutive points with lines.
												if (coloredVertLines)
												{
													if (firstpoint)
													{
														lastx = intx;
														lasty = inty;
														firstpoint = false;
													}
													else
													{
														graphics.DrawLine(drawingpen,lastx,lasty,intx,inty);
													}
												}
											}
											else if (firstpoint)
											{
												lastx = intx;
												lasty = inty;
												firstpoint = false;
											}
											else
											{
												graphics.DrawLine(drawingpen,lastx,lasty,intx,inty);
												lastx = intx;
												lasty = inty;
											}
											prevx = tempx;
											prevy = tempy;
										}
									}
								}
								// A hidden flag-2 point breaks the line, so the next drawn point
								// starts a new segment.
								if (pointtype == 2 && !actGraph.visibleSpecial)
									firstpoint = true;
							}
						}
						// TryReadNextPoint moves to the next buffer when one is used up, so the
						// loop covers every stored point.
						while (actGraph.TryReadNextPoint(out tempz,out tempx,
							out tempy, out pointtype));                 
					}
				}
			}
			// drawingpen is shared with RedrawGraph and drawLegend, so its width and style are
			// reset here.
			drawingpen.Width = 1;
			drawingpen.DashStyle = DashStyle.Solid;
			g.DrawImage(xbm,graphbounds.Left,graphbounds.Top);
			graphics.Dispose();
			Cursor.Current = mouseCursor;
		}
		#endregion

		#region gridDimensions

		/// <summary>
		/// The grid starts at the lower limits. Its step is xstep or ystep when set, or else the
		/// range divided by the division count: 0 to 10 with 5 divisions gives a step of 2. If
		/// either division count is 0, the previous grid is kept.
		/// </summary>
		private void gridDimensions()
		{
			if (gd.xDivisions == 0 || gd.yDivisions == 0)
			{
				return;
			}

			gridStartX = gd.minX;
			gridStartY = gd.minY;

			if (xstep == 0)
			{
				gridStepX = (gd.maxX-gd.minX)/gd.xDivisions;
			}
			else
			{
				gridStepX = xstep;
			}

			if (ystep == 0)
			{
				gridStepY = (gd.maxY-gd.minY)/gd.yDivisions;
			}
			else
			{
				gridStepY = ystep;
			}
		}
		#endregion

		#region remapPointFlags, SetMinMax, GetMinMax, fRubberBand, zoom

		/// <summary>
		/// Rewrites point flags in every remaining series after a removal.
		/// </summary>
		private void remapPointFlags()
		{
			for (int i=0; i<graphs.Count; i++)
			{
				GraphSeries graph = (GraphSeries)graphs[i];
				if (graph != null)
				{
					graph.ReplaceFlag(3,0);
					graph.ReplaceFlag(4,2);
				}
			}
		}

		/// <summary>
		/// Set minimum and maximum axis values.
		/// </summary>
		public void SetMinMax(float x1, float x2, float y1, float y2)
		{
			// The limits go into dd. A maximum not above its minimum becomes the minimum plus 1,
			// so 5 and 5 give 5 to 6. The result is clamped for log axes, shown through gd, and
			// turns autoscale off, but no redraw is requested here.
			dd.minX = x1;
			dd.maxX = x2; 
			dd.minY = y1;
			dd.maxY = y2;
			dd.maxX = (dd.maxX <= dd.minX)? dd.minX + 1: dd.maxX;
			dd.maxY = (dd.maxY <= dd.minY)? dd.minY + 1: dd.maxY;

			panelrecalc(ref dd);
			gd = dd;
			fAuto = false;
			mXAutoScale.Checked = false;
		}
		/// <summary>
		/// Gets minumum and maximum axis values.
		/// </summary>
		public void GetMinMax(ref float x1, ref float x2, 
			ref float y1, ref float y2)
		{
			// Returns the autoscale or the manual limits depending on fAuto, not the zoomed view
			// that GetZoom reports.
			AxisSettings limits = (fAuto) ? ad : dd;
			x1 = limits.minX;
			x2 = limits.maxX; 
			y1 = limits.minY;
			y2 = limits.maxY;
		}

		/// <summary>
		/// Clamps x into igraphmin..igraphmax: minmax(5, 10, 20) is 10.
		/// </summary>
		private int minmax(int x, int igraphmin, int igraphmax)
		{
			x = (x > igraphmin) ? x : igraphmin;
			x = (x < igraphmax) ? x : igraphmax;
			return(x);
		}

		/// <summary>
		/// Normalizes the band to a positive size, rejects bands under 2 px on either side, clamps
		/// it into the plot area and draws it as an inverted dashed frame. Drawing a reversible
		/// frame twice restores the screen, so the previous frame in cbounds is drawn again first
		/// to erase it.
		/// </summary>
		private bool fRubberBand(Rectangle band)
		{
			Rectangle maxbox = default(Rectangle);
			if (band.Left > band.Right)
			{
				maxbox.X = band.Right;
			}else maxbox.X = band.Left;

			if (band.Top > band.Bottom)
			{
				maxbox.Y = band.Bottom;
			}else maxbox.Y = band.Top;

			maxbox.Width = Math.Abs(band.Width);
			maxbox.Height = Math.Abs(band.Height);

			if (maxbox.Width < 2 || maxbox.Height < 2)
			{
				return false;
			}

			// The left edge is clamped into the plot area and the width is shortened so the right
			// edge stays inside; the same is done vertically.
			maxbox.X = minmax(maxbox.Left, graphbounds.Left, graphbounds.Right);
			maxbox.Width = minmax(maxbox.Width, 0,(graphbounds.X+graphbounds.Width)-maxbox.X);
			maxbox.Y = minmax(maxbox.Top, graphbounds.Top, graphbounds.Bottom);
			maxbox.Height = minmax(maxbox.Height, 0, (graphbounds.Y+graphbounds.Height)-maxbox.Y);

			if (rubberband)
			{
				ControlPaint.DrawReversibleFrame(RectangleToScreen(cbounds),
					BackColor,FrameStyle.Dashed);
			}
			// RectangleToScreen is needed because reversible frames take screen coordinates.
			ControlPaint.DrawReversibleFrame(RectangleToScreen(maxbox),
				BackColor,FrameStyle.Dashed);
			cbounds = maxbox;
			rubberband = true;
			return true;
		}

		/// <summary>
		/// Returns gd to the autoscale or manual limits and clears ZoomedIn; nothing happens when
		/// the view is not zoomed. The caller redraws.
		/// </summary>
		private void zoomOut()
		{
			if (!ZoomedIn)
				return ;

			ZoomedIn = false;
			gd = fAuto ? ad : dd;
		}

		private void mXUndo_Click(object sender, System.EventArgs e)
		{
			zoomOut();
			DrawAll();
		}

		private void SetChartLabels(string title, string subtitle, string infofield,
			string xlabel, string ylabel)
		{
			ad.title = title;
			ad.subTitle = subtitle;
			ad.infoField = infofield;
			ad.xLabel = xlabel;
			ad.yLabel = ylabel;
		}

		/// <summary>
		/// Writes the zoom range straight into gd; ZoomedIn then stops RedrawGraph from replacing
		/// it with ad.
		/// </summary>
		private void zoomIn(float xmin, float xmax, float ymin, float ymax)
		{
			gd.minX = xmin;
			gd.maxX = xmax;
			gd.minY = ymin;
			gd.maxY = ymax;
			ZoomedIn = true;
			mXUndo.Enabled = true;
		}

		/// <summary>
		/// Zooms the x-axis to the given range.
		/// </summary>
		public void ZoomX(float vxmin, float vxmax)
		{
			// Log x needs a minimum of at least 1 and a maximum of at least 10, as panelrecalc
			// also enforces. The y range is left as shown.
			if (logx)
			{
				vxmin = vxmin < 1 ? 1 : vxmin;
				vxmax = vxmax < 10 ? 10 : vxmax;
			}
			gd.minX = vxmin;
			gd.maxX = vxmax;
			ZoomedIn = true;
			mXUndo.Enabled = true;
			DrawAll();
		}

		/// <summary>
		/// Gets the currently shown axis range.
		/// </summary>
		public void GetZoom(ref float vxmin, ref float vxmax, ref float vymin, ref float vymax)
		{
			vxmin = gd.minX;
			vxmax = gd.maxX;
			vymin = gd.minY;
			vymax = gd.maxY;
		}

		/// <summary>
		/// Returns whether this is a lite version.
		/// </summary>
		public bool IsLite()
		{
			return false;
		}

		#endregion

		#region Context menu handlers

		private void mXSave_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "Image files (*.bmp)|*.bmp|(*.jpg)|*.jpg|(*.gif)|*.gif|(*.png)|*.png|(*.tif)|*.tif";
			dialog.FilterIndex = 1;
			dialog.RestoreDirectory = true;
			// FilterIndex counts from 1, so formats[FilterIndex - 1] follows the filter order bmp,
			// jpg, gif, png, tif.
			ImageFormat[] formats = new ImageFormat[5];
			formats[0] = ImageFormat.Bmp;
			formats[1] = ImageFormat.Jpeg;
			formats[2] = ImageFormat.Gif;
			formats[3] = ImageFormat.Png;
			formats[4] = ImageFormat.Tiff;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// Saves bm, the last rendering at control size.
				bm.Save(dialog.FileName, formats[dialog.FilterIndex - 1]);
			}
		}

		private void mXPrint_Click(object sender, System.EventArgs e)
		{
			try
			{
				PrintDocument document = new PrintDocument();
				document.DocumentName = "Printing graph";
				document.PrintPage += new PrintPageEventHandler(this.printPage);
				// Printing starts at once with landscape pages, and any error from Print is shown
				// in a message box.
				document.DefaultPageSettings.Landscape = true;
				document.Print();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Scales im by the smaller of the width and height ratios so it fits the printable area
		/// without distortion, left-aligned and centred vertically. Example: an area of 1000 by 700
		/// and an image of 500 by 200 give ratios of 2 and 3.5, so the image is drawn at 1000 by
		/// 400, starting at y 150.
		/// </summary>
		private void printPage(object sender, PrintPageEventArgs e)
		{
			RectangleF bounds = e.Graphics.VisibleClipBounds;
			float imagewidth = im.Width;
			float imageheight = im.Height;
			float scalex = bounds.Width / imagewidth;
			float scaley = bounds.Height / imageheight;
			float scale = scalex < scaley ? scalex : scaley;
			e.Graphics.DrawImage(im, 0f, (bounds.Height - imageheight * scale) / 2f,
				imagewidth * scale, imageheight * scale);
		}

		private void mXCopy_Click(object sender, System.EventArgs e)
		{
			// Passing true keeps the image on the clipboard after the application exits.
			Clipboard.SetDataObject(im, true);
		}

		private void mXGrid_Click(object sender, System.EventArgs e)
		{
			// Going through the property keeps the menu check mark in step.
			XtraShowGrid = !showGrid;
			DrawAll();
		}

		private void mXShowLegend_Click(object sender, System.EventArgs e)
		{
			XtraShowLegend = !showLegend;
			DrawAll();
		}

		private void XYGraph_Load(object sender, System.EventArgs e)
		{
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();			
			System.Version version = assembly.GetName().Version;
			// Shows the major, minor and revision numbers.
			mXVersion.Text = "Version: "  +version.Major +"." +version.Minor+"."+version.Revision;

			LicenseChecker ld = new LicenseChecker();
			// Stored in valid, which decides whether AddGraph works and whether series are
			// plotted.
			valid = ld.Validate(DesignMode, "XYGraph");
		}

		#endregion

		#region DrawAll, OnPaint, RedrawGraph

		/// <summary>
		/// Redraws the whole graph.
		/// </summary>
		public void DrawAll()
		{
			// Only marks the image stale and invalidates; the rebuild happens in the next OnPaint.
			// Calls made while OnPaint runs are ignored.
			if (painting)
			{
				return;
			}
			bm = null;
			Invalidate();
		}

		/// <summary>
		/// Paints the graph.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			painting = true;
			// A non-null bm means nothing has changed since the last rebuild, so the cached image
			// is painted as it is.
			if (bm != null)
			{
				pe.Graphics.DrawImage(im, 0, 0);
				painting = false;
				return;
			}
			RedrawGraph(Width, Height);
			pe.Graphics.DrawImage(im, 0, 0);
			painting = false;
		}

		/// <summary>
		/// Renders the whole chart at width by height into a new bm and points im at it. The order
		/// is: choose limits, reserve margins, scale and label the y axis, draw the title and
		/// frame, scale and label the x axis, then draw the zero line, series, axis label, marker
		/// lines, notice and legend. Later steps paint over earlier ones. It also sets graphbounds
		/// and gd, which the mouse handlers and getPixelPosition use afterwards.
		/// </summary>
		private void RedrawGraph(int width, int height)
		{
			updated++;
			Rectangle outputrect = new Rectangle(0, 0, width, height);
			int fontheight = (int)Font.GetHeight();
			if (bm != null)
			{
				bm.Dispose();
			}
			bm = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			g = Graphics.FromImage(bm);
			g.FillRectangle(new SolidBrush(BackColor), new Rectangle(0, 0, width, height));

			// With autoscale on and no zoom, the data limits in ad are shown, but only once a
			// point has moved minY or maxY off the sentinels. Before that, gd keeps its last or
			// default limits.
			if (!ZoomedIn && fAuto)
			{
				if (ad.minY != 1e20f || ad.maxY != -1e20f)
				{
					gd = ad;
				}
			}
			panelrecalc(ref gd);
			// A zero-width range is widened by 1 on each side: a single point at x = 3 gives 2 to
			// 4.
			if (gd.maxX == gd.minX)
			{
				gd.minX = gd.minX - 1;
				gd.maxX = gd.maxX + 1;
			}
			if (gd.maxY == gd.minY)
			{
				gd.minY = gd.minY - 1;
				gd.maxY = gd.maxY + 1;
			}

			float xlabelstep, ylabelstep;
			xlabelstep = ylabelstep = 0;
			// A fixed step uses the digit count set in dd.
			if (xstep != 0)
			{
				xlabelstep = xstep;
				gd.xDigits = dd.xDigits;
			}
			if (ystep != 0)
			{
				ylabelstep = ystep;
				gd.yDigits = dd.yDigits;
			}

			xymultiplier = 1;
			// Classic labels need room below the plot for a line of tick labels and the axis
			// label; compact mode needs one line.
			int bottom = classiclabels ? bottommargin + fontheight*2 : bottommargin + fontheight;
			rightMargin = rightmargin;
			int top = outputrect.Top + xymultiplier*(extraTopMargin + 1);

			// The left margin fits the wider of the maxY and minY labels at the current digit
			// count. A 40 px label gives 60 px on a linear axis; classic labels add 1.5 font
			// heights, 18 px at a 12 px font, for 78 px.
			string labelstring = string.Format("{0:F" + gd.yDigits.ToString() + "}", gd.maxY);
			int labelwidth = (int)g.MeasureString(labelstring, Font).Width;
			labelstring = string.Format("{0:F" + gd.yDigits.ToString() + "}", gd.minY);
			int tempwidth = (int)g.MeasureString(labelstring, Font).Width;
			labelwidth = tempwidth > labelwidth ? tempwidth : labelwidth;
			leftMargin = logy ? (int)(1.5*fontheight + labelwidth) : (int)(1.5*labelwidth);
			leftMargin = classiclabels ? leftMargin + (int)(1.5*fontheight) : leftMargin;
			leftMargin = (minLeftMargin > 0 && leftMargin < minLeftMargin) ? minLeftMargin : leftMargin;

			// Provisional plot area used to scale the y axis before the title line is reserved.
			graphbounds = new Rectangle(outputrect.Left + leftMargin, top,
				outputrect.Width - (rightMargin + leftMargin), outputrect.Height - (bottom + top));
			int ypixstart = graphbounds.Bottom;
			int ypixend = graphbounds.Top;
			// Gradlog or Gradline rounds gd.minY and gd.maxY outward here and sets the decades or
			// digits.
			if (logy)
			{
				Gradlog(g, out yminDecade, out ymaxDecade, ref gd.minY, ref gd.maxY, ref ypixstart, ref ypixend, true);
				gd.yDivisions = ymaxDecade - yminDecade;
			}
			else
			{
				gd.yDivisions = Gradline(g, ref gd.minY, ref gd.maxY, ref ypixstart, ref ypixend, ref gd.yDigits, true);
				// A count of 0 from Gradline becomes 1, so later divisions by yDivisions are
				// defined.
				gd.yDivisions = gd.yDivisions == 0 ? 1 : gd.yDivisions;
				gd.yDigits = ystep != 0 ? dd.yDigits : gd.yDigits;
			}

			drawingpen.Color = ForeColor;
			drawingpen.Width = 1;
			drawingpen.DashStyle = DashStyle.Solid;
			if (showframe)
			{
				g.DrawRectangle(drawingpen, new Rectangle(outputrect.Left, outputrect.Top,
					outputrect.Width - 1, outputrect.Height - 1));
			}
			// The title is centred over the part right of the left margin. Then top moves down one
			// text line plus 2 px, which shrinks the plot area.
			doLine(g, outputrect.Left + leftMargin + (outputrect.Width - leftMargin)/2, top, ad.title, 'c');
			top += fontheight + xymultiplier*2;

			int maxsteps;
			if (logy)
			{
				// Called again on the already rounded limits to set the decades for the final
				// area.
				Gradlog(g, out yminDecade, out ymaxDecade, ref gd.minY, ref gd.maxY, ref ypixstart, ref ypixend, true);
				gd.yDivisions = ymaxDecade - yminDecade;
				// Final plot area; boundsbox sits one pixel outside it and is drawn as the frame.
				graphbounds = new Rectangle(outputrect.Left + leftMargin, top,
					outputrect.Width - (rightMargin + leftMargin), outputrect.Height - (bottom + top));
				boundsbox = new Rectangle(graphbounds.Left - 1, graphbounds.Top - 1,
					graphbounds.Width - 1, graphbounds.Height - 1);
				g.DrawRectangle(drawingpen, boundsbox);
				if (classiclabels)
				{
					doLineVert(g, fontheight/2, boundsbox.Top + boundsbox.Height/2, ad.yLabel, 'c');
				}
				else
				{
					doLine(g, boundsbox.Left, boundsbox.Top - (fontheight + xymultiplier), ad.yLabel, 'l');
				}
				// One tick pair and one label per decade, from the bottom up: on 200 px with
				// decades 0 to 2, the rows are 198, 99 and -1. The bottom label is raised 0.6 font
				// heights rather than half of one.
				for (int i = yminDecade; i <= ymaxDecade; i++)
				{
					int ypos = gd.yDivisions != 0 ? graphbounds.Height - (i - yminDecade)*graphbounds.Height/gd.yDivisions : 0;
					ypos = (i == yminDecade) ? ypos - 2 : ypos - 1;
					g.DrawLine(drawingpen, boundsbox.Left - 2*xymultiplier, ypos + graphbounds.Top,
						boundsbox.Left, ypos + graphbounds.Top);
					g.DrawLine(drawingpen, boundsbox.Right - 2*xymultiplier, ypos + graphbounds.Top,
						boundsbox.Right, ypos + graphbounds.Top);
					labelstring = string.Format("{0:F0}", Math.Pow(10, i));
					if (i == yminDecade)
					{
						doLine(g, boundsbox.Left - xymultiplier, (int)(ypos + graphbounds.Top - fontheight*0.6), labelstring, 'r');
					}
					else
					{
						doLine(g, boundsbox.Left - xymultiplier, ypos + graphbounds.Top - fontheight/2, labelstring, 'r');
					}
				}
			}
			else
			{
				graphbounds = new Rectangle(outputrect.Left + leftMargin, top,
					outputrect.Width - (rightMargin + leftMargin), outputrect.Height - (bottom + top));
				boundsbox = new Rectangle(graphbounds.Left - 1, graphbounds.Top - 1,
					graphbounds.Width - 1, graphbounds.Height - 1);
				g.DrawRectangle(drawingpen, boundsbox);
				if (classiclabels)
				{
					doLineVert(g, fontheight/2, boundsbox.Top + boundsbox.Height/2, ad.yLabel, 'c');
				}
				else
				{
					doLine(g, boundsbox.Left, boundsbox.Top - (fontheight + xymultiplier), ad.yLabel, 'l');
				}
				// Caps the label loop at 1000 steps.
				maxsteps = 1000;
				if (gd.yDivisions != 0)
				{
					if (ystep == 0)
					{
						ylabelstep = (gd.maxY - gd.minY)/gd.yDivisions;
					}
					// A tolerance of a tenth of a step lets the last label at maxY through when
					// repeated float additions overshoot it slightly.
					float ytolerance = (gd.maxY - gd.minY)/(10f*gd.yDivisions);
					float yvalue = gd.minY;
					while (maxsteps-- != 0 && yvalue <= gd.maxY + ytolerance)
					{
						int px, py;
						if (getPixelPosition(gd.minX, yvalue, out px, out py))
						{
							// No inner ticks are drawn at the limits, where the frame already
							// runs.
							if (yvalue != gd.minY && yvalue != gd.maxY)
							{
								g.DrawLine(drawingpen, boundsbox.Left - 2*xymultiplier, py + graphbounds.Top,
									boundsbox.Left, py + graphbounds.Top);
								g.DrawLine(drawingpen, boundsbox.Right - 2*xymultiplier, py + graphbounds.Top,
									boundsbox.Right, py + graphbounds.Top);
							}
							labelstring = string.Format("{0:F" + gd.yDigits.ToString() + "}", yvalue);
							if (yvalue == gd.minY)
							{
								doLine(g, boundsbox.Left - xymultiplier, (int)(py + graphbounds.Top - fontheight*0.6), labelstring, 'r');
							}
							else
							{
								doLine(g, boundsbox.Left - xymultiplier, py + graphbounds.Top - fontheight/2, labelstring, 'r');
							}
						}
						yvalue += ylabelstep;
					}
				}
			}

			int xpixstart = graphbounds.Left;
			int xpixend = graphbounds.Right;
			if (logx)
			{
				// Gradlog rounds gd.minX and gd.maxX to decades, and the division count is the
				// number of decades. Ticks sit at (i - xminDecade) * Width / xDivisions, with the
				// first moved 1 px left and the last 2 px left. On 300 px with three decades they
				// fall at -1, 100, 200 and 298.
				Gradlog(g, out xminDecade, out xmaxDecade, ref gd.minX, ref gd.maxX, ref xpixstart, ref xpixend, false);
				gd.xDivisions = xmaxDecade - xminDecade;
				for (int i = xminDecade; i <= xmaxDecade; i++)
				{
					int xpos = gd.xDivisions != 0 ? (i - xminDecade)*graphbounds.Width/gd.xDivisions : 0;
					xpos = (i == xminDecade) ? xpos - 1 : xpos;
					xpos = (i == xmaxDecade) ? xpos - 2 : xpos;
					g.DrawLine(drawingpen, xpos + graphbounds.Left, boundsbox.Bottom,
						xpos + graphbounds.Left, boundsbox.Bottom + 2*xymultiplier);
					g.DrawLine(drawingpen, xpos + graphbounds.Left, boundsbox.Top,
						xpos + graphbounds.Left, boundsbox.Top + 2*xymultiplier);
					labelstring = string.Format("{0:F0}", Math.Pow(10, i));
					doLine(g, xpos + graphbounds.Left, boundsbox.Bottom + fontheight/4, labelstring, 'c');
				}
			}
			else if (customXLabels.Count > 0)
			{
				// The division count becomes the number of labels drawn in range. If none is in
				// range it stays 0, and gridDimensions in Plot then keeps the previous grid. Grid
				// lines for these labels are drawn here because Plot skips its x grid while custom
				// labels exist.
				gd.xDivisions = 0;
				Pen gridpen = new Pen(gridcolor);
				gridpen.Width = 1;
				gridpen.DashStyle = DashStyle.Dot;
				foreach (CustomLabel customLabel in customXLabels)
				{
					int px, py;
					if (customLabel.xValue >= gd.minX && customLabel.xValue <= gd.maxX
						&& getPixelPosition(customLabel.xValue, gd.minY, out px, out py))
					{
						if (customLabel.xValue != gd.minX && customLabel.xValue != gd.maxX)
						{
							g.DrawLine(drawingpen, px + graphbounds.Left, boundsbox.Bottom,
								px + graphbounds.Left, boundsbox.Bottom + 2*xymultiplier);
							g.DrawLine(drawingpen, px + graphbounds.Left, boundsbox.Top,
								px + graphbounds.Left, boundsbox.Top + 2*xymultiplier);
							if (showGrid)
							{
								g.DrawLine(gridpen, px + graphbounds.Left, boundsbox.Top,
									px + graphbounds.Left, boundsbox.Bottom);
							}
						}
						doLine(g, px + graphbounds.Left, boundsbox.Bottom + fontheight/4, customLabel.label, 'c');
						gd.xDivisions++;
					}
				}
			}
			else
			{
				// Same scheme as the linear y axis, but measuring label text widths.
				gd.xDivisions = Gradline(g, ref gd.minX, ref gd.maxX, ref xpixstart, ref xpixend, ref gd.xDigits, false);
				gd.xDivisions = gd.xDivisions == 0 ? 1 : gd.xDivisions;
				gd.xDigits = xstep != 0 ? dd.xDigits : gd.xDigits;
				maxsteps = 1000;
				if (gd.xDivisions != 0)
				{
					if (xstep == 0)
					{
						xlabelstep = (gd.maxX - gd.minX)/gd.xDivisions;
					}
					float xtolerance = (gd.maxX - gd.minX)/(10f*gd.xDivisions);
					float xvalue = gd.minX;
					while (maxsteps-- != 0 && xvalue <= gd.maxX + xtolerance)
					{
						int px, py;
						if (getPixelPosition(xvalue, gd.minY, out px, out py))
						{
							if (xvalue != gd.minX && xvalue != gd.maxX)
							{
								g.DrawLine(drawingpen, px + graphbounds.Left, boundsbox.Bottom,
									px + graphbounds.Left, boundsbox.Bottom + 2*xymultiplier);
								g.DrawLine(drawingpen, px + graphbounds.Left, boundsbox.Top,
									px + graphbounds.Left, boundsbox.Top + 2*xymultiplier);
							}
							labelstring = string.Format("{0:F" + gd.xDigits.ToString() + "}", xvalue);
							doLine(g, px + graphbounds.Left, boundsbox.Bottom + fontheight/4, labelstring, 'c');
						}
						xvalue += xlabelstep;
					}
				}
			}

			int zerox, zeroy;
			// A dashed line marks y = 0 when the y range crosses zero. It is drawn before Plot, so
			// the series appear over it.
			if (gd.minY < 0 && gd.maxY > 0 && getPixelPosition(0f, 0f, out zerox, out zeroy))
			{
				drawingpen.Color = ForeColor;
				drawingpen.DashStyle = DashStyle.Dash;
				g.DrawLine(drawingpen, graphbounds.Left, zeroy + graphbounds.Top, graphbounds.Right, zeroy + graphbounds.Top);
				drawingpen.DashStyle = DashStyle.Solid;
			}
			if (valid)
			{
				Plot(g);
			}
			// The x label is centred below the tick labels in classic mode; otherwise it is
			// right-aligned just inside the bottom-right corner of the plot.
			if (classiclabels)
			{
				doLine(g, boundsbox.Left + boundsbox.Width/2, graphbounds.Bottom + fontheight + 5, ad.xLabel, 'c');
			}
			else
			{
				doLine(g, boundsbox.Right - 4, graphbounds.Bottom - fontheight - 2, ad.xLabel, 'r');
			}

			// Each marker line in range spans the full plot height, with its label in a filled,
			// framed box near the top, centred on the line.
			if (vertlines.Count > 0)
			{
				float position = 0f;
				string label = "";
				DashStyle style = DashStyle.Solid;
				Color color = Color.Black;
				int linewidth = 1;
				for (int i = 0; i < vertlines.Count; i++)
				{
					vertlines.GetItem(i, ref position, ref label, ref style, ref color, ref linewidth);
					int px, py;
					if (position >= gd.minX && position <= gd.maxX && getPixelPosition(position, gd.minY, out px, out py))
					{
						drawingpen.DashStyle = style;
						drawingpen.Width = linewidth;
						drawingpen.Color = color;
						g.DrawLine(drawingpen, px + graphbounds.Left, boundsbox.Bottom, px + graphbounds.Left, boundsbox.Top);
						int boxwidth = (int)g.MeasureString(label, Font).Width + linewidth;
						Rectangle labelbox = new Rectangle(px + graphbounds.Left - boxwidth/2,
							graphbounds.Top + fontheight/2, boxwidth, fontheight + linewidth);
						g.FillRectangle(new SolidBrush(BackColor), labelbox);
						g.DrawRectangle(drawingpen, labelbox);
						doLine(g, px + graphbounds.Left, graphbounds.Top + fontheight/2, label, 'c');
					}
				}
			}
			if (!valid)
			{
				doLine(g, boundsbox.Left + boundsbox.Width/2, graphbounds.Top + boundsbox.Height/2, "NO VALID LICENSE", 'c');
			}
			// The legend is drawn last, over everything else.
			if (showLegend)
			{
				drawLegend(g);
			}
			// g is disposed, and im now refers to the finished bitmap.
			g.Dispose();
			im = bm;
		}

		#endregion

		#region drawLegend

		/// <summary>
		/// First measures every title to size the box, then draws one row per series: a sample of
		/// its line or three point squares, followed by the title. The box is 10 px high plus one
		/// text line per series and sits 5 px inside the plot's top-right corner. Example: widest
		/// title 60 px, 3 series and a 13 px font give a box 100 px wide starting at Right - 105,
		/// 49 px high.
		/// </summary>
		private void drawLegend(Graphics g)
		{
			string labelstring;
			DashStyle graph_type;
			Color graphcolor;
			bool aspoints;
			int dotwidth;

			int stringhight = (int)Font.GetHeight();

			int legendheight = xymultiplier*10;
			int maxwidth = 0;
			for (int i=0; i<graphs.Count; i++)
			{
				if (graphs[i] != null)
				{
					((GraphSeries)graphs[i]).GetDisplayInfo(out labelstring, out graph_type,
						out graphcolor, out dotwidth, out aspoints);

					if ((int)g.MeasureString(labelstring,Font).Width > maxwidth)
					{
						maxwidth = (int)g.MeasureString(labelstring,Font).Width;
					}
					legendheight += stringhight;
				}
			}

			Rectangle legendbox = new Rectangle(graphbounds.Right - maxwidth - xymultiplier*45,
				graphbounds.Top + xymultiplier*5, maxwidth + xymultiplier*40, legendheight);
			drawingpen.Width = 1;
			drawingpen.Color = ForeColor;
			g.FillRectangle(new SolidBrush(BackColor),legendbox);
			g.DrawRectangle(drawingpen,legendbox);
			int xpos = graphbounds.Right - maxwidth - xymultiplier*10;
			int ypos = graphbounds.Top + xymultiplier*10;

			for (int i=0; i<graphs.Count; i++)
			{
				if (graphs[i] != null)
				{
					((GraphSeries)graphs[i]).GetDisplayInfo(out labelstring, out graph_type,
						out graphcolor, out dotwidth, out aspoints);

					drawingpen.Color = graphcolor;
					drawingpen.DashStyle = graph_type;
					drawingpen.Width = (aspoints) ? 1 : dotwidth;
				
					// Three squares at 27, 17 and 7 px left of the title; widths under 2 become 1.
					if (aspoints)
					{
						int x1,y1;
						x1 = xpos - xymultiplier*27;
						y1 = ypos + stringhight/2;
						dotwidth = dotwidth*xymultiplier;
						dotwidth = dotwidth < 2 ? 1 : dotwidth;
						g.DrawRectangle(drawingpen,x1-dotwidth+1,y1-dotwidth+1,dotwidth,dotwidth);

						x1 = xpos - xymultiplier*17;
						g.DrawRectangle(drawingpen,x1-dotwidth+1,y1-dotwidth+1,dotwidth,dotwidth);

						x1 = xpos - xymultiplier*7;
						g.DrawRectangle(drawingpen,x1-dotwidth+1,y1-dotwidth+1,dotwidth,dotwidth);
					}
					else
					{
						// Line series show a 25 px segment ending 5 px left of the title, in the
						// series dash style and width.
						g.DrawLine(drawingpen,xpos-30*xymultiplier,
							ypos+stringhight/2,xpos-5*xymultiplier,
							ypos+stringhight/2);
					}
					drawingpen.Color = ForeColor;
					doLine(g,xpos,ypos,labelstring,'l');
					ypos += stringhight;
				}
			}
		}

		#endregion

		#region panelrecalc

		/// <summary>
		/// Log axes cannot show zero or negative values, so the minimum is raised to at least 1 and
		/// the maximum to at least 10: 0 to 5 becomes 1 to 10.
		/// </summary>
		private void panelrecalc(ref AxisSettings graph)
		{
			if (logx)
			{
				graph.minX = graph.minX < 1 ? 1 : graph.minX;
				graph.maxX = graph.maxX < 10 ? 10 : graph.maxX;
			}
			if (logy)
			{
				graph.minY = graph.minY < 1 ? 1 : graph.minY;
				graph.maxY = graph.maxY < 10 ? 10 : graph.maxY;
			}
		}

		#endregion

		#region mXAutoScale_Click

		private void mXAutoScale_Click(object sender, System.EventArgs e)
		{
			// Goes through the property, which may prompt for manual limits.
			XtraAutoScale = !fAuto;
			DrawAll();
		}

		#endregion

		#region Vertical lines
		/// <summary>
		/// Adds a vertical line at the desired x-position. The label is shown on top of the line.
		/// <para>Vertical lines are not automatically deleted. To delete a specific vertical line 
		/// use DeleteVertLine; RemoveGraphs deletes all vertical lines.</para>
		/// </summary>
		/// <param name="x">x-position where the vertical line should be positioned</param>
		/// <param name="lbl">label for the vertical line which will be shown on top of the vertical line</param>
		/// <param name="s">line style of vertical line</param>
		/// <param name="c">color of vertical line</param>
		/// <param name="w">width of vertical line</param>
		/// <returns>index of vertical line</returns>
		public int AddVertLine(float x,string lbl, DashStyle s,
			Color c,int w)
		{
			// No redraw is requested; the line appears at the next rebuild.
			return vertlines.Add(x,lbl,s,c,w);
		}
		/// <summary>
		/// Deletes a specific vertical line.
		/// </summary>
		/// <param name="index">index of vertical line to delete</param>
		public void DeleteVertLine(int index)
		{
			vertlines.RemoveAt(index);
		}

		#endregion

		#region getImage, saveImage, saveImage with new width and height

		/// <summary>
		/// Gets the current graph as an Image object. Useful when copying
		/// an image of the graph to other image container controls.
		/// </summary>
		/// <returns>the graph as an Image object</returns>
		public Image GetImage()
		{
			// Null until the first rebuild; each rebuild makes a new bitmap and points im at it.
			return im;
		}
		/// <summary>
		/// Saves the graph as a specific image format.
		/// </summary>
		/// <param name="fileName">fully qualified path, including file name and extension</param>
		/// <param name="format">image format of file, i.e System.Drawing.Imaging.ImageFormat.BMP</param>
		public void SaveImage(string fileName, ImageFormat format)
		{
			// Before the first paint, or after a change that has not been painted yet, there is no
			// current image, so it is rendered at the control's size first.
			if (bm == null)
			{
				RedrawGraph(Width, Height);
			}
			bm.Save(fileName,format);
		}
		/// <summary>
		/// Saves the graph as a specific image format with a specific width and height. Useful if
		/// the graph need to be saved in a specific size for reports.
		/// </summary>
		/// <param name="fileName">fully qualified path, including file name and extension</param>
		/// <param name="format">image format of file, i.e System.Drawing.Imaging.ImageFormat.BMP</param>
		/// <param name="height">height of the graph</param>
		/// <param name="width">width of the graph</param>
		public void SaveImage(string fileName, ImageFormat format, int height, int width)
		{
			// Parameters come height first. The control's own image and plot area are rendered
			// again afterwards, so paint, GetImage and zooming keep the control's size.
			RedrawGraph(width, height);
			bm.Save(fileName,format);
			RedrawGraph(Width, Height);
		}
		#endregion

		#region XtraTitle, XtraLabelX, XtraLabelY, XtraShowGrid, XtraShowLegend, XtraAutoScale, XtraXmin, XtraLogX, ... XtraMinLeftMargin,
		/// <summary>
		/// Gets or sets the chart title. This is the title in the center of the top of the graph.
		/// WARNING: Do not use \n characters in the strings or too big strings.
		/// </summary>
		[Description("Gets or sets the chart title.")]
		public string XtraTitle
		{
			get { return ad.title; }
			set { ad.title = value; DrawAll(); }
		}

		/// <summary>
		/// Gets or sets the x-axis label on the graph. 
		/// WARNING: Do not use \n characters in the strings or too big strings.
		/// </summary>
		[Description("Gets or sets the x-axis label on the graph.")]
		public string XtraLabelX
		{
			get { return ad.xLabel; }
			set { ad.xLabel = value; DrawAll();}
		}

		/// <summary>
		/// Gets or sets the y-axis label on the graph. 
		/// WARNING: Do not use \n characters in the strings or too big strings.
		/// </summary>
		[Description("Gets or sets the y-axis label on the graph.")]
		public string XtraLabelY
		{
			get { return ad.yLabel; }
			set { ad.yLabel = value; DrawAll();}
		}

		/// <summary>
		/// Specifies if grid lines are drawn.
		/// </summary>
		[Description("Specifies if grid lines are drawn at value pair locations.")]
		public bool XtraShowGrid
		{
			get { return showGrid; }
			// Also updates the menu check mark, so the menu and the property agree.
			set { showGrid = value; mXShowGrid.Checked = value; DrawAll();}
		}
		/// <summary>
		/// Show legend. A legend displays symbols and descriptions for the
		/// graphs defined.
		/// </summary>
		[Description("Show legend. A legend displays symbols and descriptions for the graphs defined.")]
		public bool XtraShowLegend
		{
			get { return showLegend; }
			set { showLegend = value; mXShowLegend.Checked = value; DrawAll();}
		}

		/// <summary>
		/// Turns axis autoscale on and off. When autoscale is turned off you may
		/// set minimum and maximum axis values via XtraXmin ... XtraYmax. When autoscale
		/// is turned off from the context menu after the graph has been drawn, the user is
		/// asked for the axis limits.
		/// </summary>
		[Description("Turns axis autoscale on and off.")]
		public bool XtraAutoScale
		{
			get { return fAuto; }
			set
			{
				fAuto = value;
				mXAutoScale.Checked = value;
				// Prompts only at run time and after at least one rebuild, so setting the property
				// in the designer or before the first paint asks for nothing.
				if (!fAuto && !DesignMode && updated > 0)
				{
					// An answer that is not a number ends the prompts and keeps the shown limits.
					float xmin, xmax, ymin, ymax;
					if (float.TryParse(InputBox.ShowInputBox ("Input X-min", gd.minX.ToString()), out xmin)
						&& float.TryParse(InputBox.ShowInputBox ("Input X-max", gd.maxX.ToString()), out xmax)
						&& float.TryParse(InputBox.ShowInputBox ("Input Y-min", gd.minY.ToString()), out ymin)
						&& float.TryParse(InputBox.ShowInputBox ("Input Y-max", gd.maxY.ToString()), out ymax))
					{
						SetMinMax(xmin,xmax,ymin,ymax);
					}
				}
				DrawAll();
			}
		}

		/// <summary>
		/// Set/Get Xmin for x-axis. Only used when Autoscale false.
		/// </summary>
		[Description("Set/Get Xmin for x-axis. Only used when Autoscale false.")]
		public float XtraXmin
		{
			get { return dd.minX; }
			// Writes dd and replaces gd with dd even while autoscale is on. In that case the next
			// rebuild copies ad back over gd, once ad holds data and no zoom is active. ZoomedIn
			// is left unchanged.
			set { dd.minX = value; panelrecalc(ref dd); gd = dd; DrawAll();}
		}

		/// <summary>
		/// Set/Get Xmax for x-axis. Only used when Autoscale false.
		/// </summary>
		[Description("Set/Get Xmax for x-axis. Only used when Autoscale false.")]
		public float XtraXmax
		{
			get { return dd.maxX; }
			set { dd.maxX = value; panelrecalc(ref dd); gd = dd; DrawAll();}
		}
		/// <summary>
		/// Set/Get Ymin for y-axis. Only used when Autoscale false.
		/// </summary>
		[Description("Set/Get Ymin for y-axis. Only used when Autoscale false.")]
		public float XtraYmin
		{
			get { return dd.minY; }
			set { dd.minY = value; panelrecalc(ref dd); gd = dd; DrawAll(); }
		}
		/// <summary>
		/// Set/Get Ymax for y-axis. Only used when Autoscale false.
		/// </summary>
		[Description("Set/Get Ymax for y-axis. Only used when Autoscale false.")]
		public float XtraYmax
		{
			get { return dd.maxY; }
			set { dd.maxY = value; panelrecalc(ref dd); gd = dd; DrawAll();}
		}
		/// <summary>
		/// Set/Get step factor for x-axis. 0 means automatic.
		/// </summary>
		[Description("Set/Get step factor for y-axis. Only used when Autoscale false.")]
		public float XtraXstep
		{
			get { return xstep; }
			// A nonzero step fixes both the label spacing and the grid spacing on x, and makes the
			// labels use XtraXdigits.
			set { xstep = value; DrawAll();}
		}
		/// <summary>
		/// Set/Get step factor for y-axis. 0 means automatic.
		/// </summary>
		[Description("Set/Get step factor for y-axis. Only used when Autoscale false.")]
		public float XtraYstep
		{
			get { return ystep; }
			set { ystep = value; DrawAll();}
		}
		/// <summary>
		/// Set/Get # digits for values on x-axis. Only used if XtraXstep not 0.
		/// </summary>
		[Description("Set/Get # digits for values on x-axis. Only used if XtraXstep not 0.")]
		public int XtraXdigits
		{
			get { return dd.xDigits; }
			set { dd.xDigits = value; DrawAll();}
		}

		/// <summary>
		/// Set/Get # digits for values on y-axis. Only used if XtraYstep not 0.
		/// </summary>
		[Description("Set/Get # digits for values on y-axis. Only used if XtraYstep not 0.")]
		public int XtraYdigits
		{
			get { return dd.yDigits; }
			set { dd.yDigits = value; DrawAll();}
		}
		/// <summary>
		/// Set/Get x-axis as logarithmic.
		/// </summary>
		[Description("Set/Get x-axis as logarithmic.")]
		public bool XtraLogX
		{
			get { return logx; }
			// The limits are clamped for the log axis through panelrecalc at the next rebuild.
			set { logx = value; DrawAll();}
		}
		/// <summary>
		/// Set/Get y-axis as logarithmic.
		/// </summary>
		[Description("Set/Get y-axis as logarithmic.")]
		public bool XtraLogY
		{
			get { return logy; }
			set { logy = value; DrawAll();}
		}
		/// <summary>
		/// Set/Get classic label style. To minimize space usage (waste) set to false.
		/// </summary>
		[Description("Set/Get classic label style. To minimize space usage (waste) set to false.")]
		public bool XtraClassicLabels
		{
			get { return classiclabels; }
			set { classiclabels = value; DrawAll(); }
		}
		/// <summary>
		/// Set/Get XtraMinLeftMargin.
		/// </summary>
		[Description("Set/Get XtraMinLeftMargin.")]
		public int XtraMinLeftMargin
		{
			get { return minLeftMargin; }
			// No redraw is requested.
			set { minLeftMargin = value;}
		}
		/// <summary>
		/// Set/Get the point selection setting.
		/// </summary>
		[Description("If true will the nearest point be selected on mouse up and SelectEvent called.")]
		public bool XtraSelectPoint
		{
			get { return selectPoint; }
			set { selectPoint = value; }
		}

		/// <summary>
		/// Set/Get whether or not to show wait cursor on update.
		/// </summary>
		[Description("Set/Get whether or not to show wait cursor on update.")]
		public bool XtraUpdateCursor
		{
			get { return updateCursor; }
			set { updateCursor = value; }
		}
		/// <summary>
		/// Set/Get whether or not to draw a frame around the graph.
		/// </summary>
		[Description("Set/Get whether or not to draw a frame around the graph..")]
		public bool XtraFrame
		{
			get { return showframe; }
			set { showframe =  value; }
		}
		/// <summary>
		/// Adds a custom label on the x-axis at the given value.
		/// </summary>
		public void AddCustomLabelX(float value, string label, bool reset)
		{
			// reset clears earlier labels first; without it, labels accumulate. No redraw is
			// requested.
			if (reset)
			{
				customXLabels.Clear();
			}
			CustomLabel customLabel = default(CustomLabel);
			customLabel.xValue = value;
			customLabel.label = label;
			customXLabels.Add(customLabel);
		}
		#endregion

		#region PointBuffer

		/// <summary>
		/// Fixed-capacity store of up to MAXCOUNT points in parallel arrays. count is how many have
		/// been written, and readIndex is the cursor used by TryReadFirst and TryReadNext.
		/// </summary>
		private class PointBuffer
		{
			private int count;
			private int readIndex;
			private float[] tvalues = new float[MAXCOUNT];
			private float[] xvalues = new float[MAXCOUNT];
			private float[] yvalues = new float[MAXCOUNT];
			/// <summary>
			/// Public so GraphSeries.ReplaceFlag can edit flags in place.
			/// </summary>
			public char[] pointFlags = new char[MAXCOUNT];

			public PointBuffer()
			{
				count = 0;
			}

			public int Count()
			{
				return count;
			}

			public void ResetReadIndex()
			{
				readIndex = 0;
			}

			/// <summary>
			/// Returns false without storing anything when full, which tells GraphSeries to start a
			/// new buffer.
			/// </summary>
			public bool Add(float t, float x, float y, char flag)
			{
				if (count == MAXCOUNT)
				{
					return false;
				}
				tvalues[count] = t;
				xvalues[count] = x;
				yvalues[count] = y;
				pointFlags[count++] = flag;
				return true;
			}

			/// <summary>
			/// Rewinds the cursor and returns the first point, or false when the buffer is empty.
			/// </summary>
			public bool TryReadFirst(out float t, out float x, out float y, out char flag)
			{
				t = x = y = 0f;
				flag = '\0';
				if (count == 0)
				{
					return false;
				}
				readIndex = 0;
				t = tvalues[readIndex];
				x = xvalues[readIndex];
				y = yvalues[readIndex];
				flag = pointFlags[readIndex++];
				return true;
			}

			/// <summary>
			/// Returns the point at the cursor and advances, or false once all count points have
			/// been read.
			/// </summary>
			public bool TryReadNext(out float t, out float x, out float y, out char flag)
			{
				t = x = y = 0f;
				flag = '\0';
				if (readIndex >= count)
				{
					return false;
				}
				t = tvalues[readIndex];
				x = xvalues[readIndex];
				y = yvalues[readIndex];
				flag = pointFlags[readIndex++];
				return true;
			}
		}

		#endregion

		#region GraphSeries

		/// <summary>
		/// A series and its drawing settings. Points live in a list of PointBuffers: writeBuffer is
		/// the last one and receives new points, while readBuffer and readBufferIndex form a read
		/// cursor across the list. bufferCount tracks buffers.Count.
		/// </summary>
		private class GraphSeries
		{
			private ArrayList buffers;
			private int bufferCount;
			private int readBufferIndex;
			private PointBuffer writeBuffer;
			private PointBuffer readBuffer;
			public string title;
			public DashStyle dashStyle;
			public Color color;
			public int lineWidth;
			public bool asPoints;
			public bool visibleNormal;
			public bool visibleSpecial;

			/// <summary>
			/// The first buffer is added here, so writeBuffer and readBuffer are set from the
			/// start.
			/// </summary>
			public GraphSeries(int gn, string t, DashStyle s, Color c, int size, bool aspoints, bool dyn)
			{
				buffers = new ArrayList();
				bufferCount = 0;
				writeBuffer = null;
				readBuffer = null;
				readBufferIndex = 0;
				visibleNormal = true;
				visibleSpecial = true;
				title = t;
				dashStyle = s;
				lineWidth = size;
				asPoints = aspoints;
				color = c;
				AddBuffer(0f);
			}

			~GraphSeries()
			{
				Clear();
				buffers = null;
			}

			/// <summary>
			/// Leaves no buffers. AddBuffer must follow before the series is read or written, as
			/// ClearGraph and ClearGraphs do, because ResetToFirstBuffer reads buffers[0].
			/// </summary>
			public void Clear()
			{
				buffers.Clear();
				bufferCount = 0;
			}

			/// <summary>
			/// When the write buffer is full, a new one is started and the point is added there.
			/// </summary>
			public bool AddPoint(float t, float x, float y, char flag, float newBufferValue)
			{
				if (!writeBuffer.Add(t, x, y, flag))
				{
					AddBuffer(newBufferValue);
					return writeBuffer.Add(t, x, y, flag);
				}
				return true;
			}

			/// <summary>
			/// Counts every buffer but the last as full: two buffers with 300 points in the last
			/// give 1300.
			/// </summary>
			public int GetCount()
			{
				if (writeBuffer != null)
				{
					return (bufferCount - 1) * MAXCOUNT + writeBuffer.Count();
				}
				return 0;
			}

			public void GetDisplayInfo(out string t, out DashStyle s, out Color c, out int size, out bool points)
			{
				t = title;
				s = dashStyle;
				c = color;
				size = lineWidth;
				points = asPoints;
			}

			/// <summary>
			/// Rewinds to the first buffer before reading, so each call starts the series over.
			/// </summary>
			public bool TryReadFirstPoint(out float t, out float x, out float y, out char flag, int scale)
			{
				t = x = y = 0f;
				flag = '\0';
				if (GetCount() == 0)
				{
					return false;
				}
				ResetToFirstBuffer();
				return readBuffer.TryReadFirst(out t, out x, out y, out flag);
			}

			/// <summary>
			/// When the current buffer is used up, it moves to the next one and reads from its
			/// start. At the last buffer both reads fail and the series is done.
			/// </summary>
			public bool TryReadNextPoint(out float t, out float x, out float y, out char flag)
			{
				bool result = true;
				if (!readBuffer.TryReadNext(out t, out x, out y, out flag))
				{
					AdvanceBuffer();
					result = readBuffer.TryReadNext(out t, out x, out y, out flag);
				}
				return result;
			}

			/// <summary>
			/// Walks every buffer from the first, leaves the read cursor on the last one, and
			/// returns how many flags changed.
			/// </summary>
			public int ReplaceFlag(int from, int to)
			{
				ResetToFirstBuffer();
				int replaced = 0;
				do
				{
					for (int i = 0; i < readBuffer.Count(); i++)
					{
						if (readBuffer.pointFlags[i] == from)
						{
							readBuffer.pointFlags[i] = (char)to;
							replaced++;
						}
					}
				}
				while (AdvanceBuffer());
				return replaced;
			}

			/// <summary>
			/// New points go to the new buffer; the read cursor is set only when there was none.
			/// Returns the new buffer's index.
			/// </summary>
			public int AddBuffer(float t)
			{
				writeBuffer = new PointBuffer();
				buffers.Add(writeBuffer);
				if (readBuffer == null)
				{
					readBuffer = writeBuffer;
				}
				return bufferCount++;
			}

			public bool ResetToFirstBuffer()
			{
				readBufferIndex = 0;
				readBuffer = (PointBuffer)buffers[0];
				return true;
			}

			/// <summary>
			/// Moves the read cursor to the next buffer and rewinds it; returns false at the last
			/// buffer.
			/// </summary>
			public bool AdvanceBuffer()
			{
				if (readBufferIndex + 1 < bufferCount)
				{
					readBuffer = (PointBuffer)buffers[++readBufferIndex];
					readBuffer.ResetReadIndex();
					return true;
				}
				return false;
			}
		}

		#endregion

		#region Data structures

		private struct CustomLabel
		{
			public float xValue;
			public string label;
		}

		/// <summary>
		/// Limits, digits, division counts and texts for one view of the chart. dataMinX and
		/// dataMaxX follow the data's x range in ad.
		/// </summary>
		private struct AxisSettings
		{
			public string title;
			public string subTitle;
			public string infoField;
			public float minX;
			public float maxX;
			public float minY;
			public float maxY;
			public float dataMinX;
			public float dataMaxX;
			public string xLabel;
			public string yLabel;
			public int xDigits;
			public int yDigits;
			public int xDivisions;
			public int yDivisions;
		}

		#endregion
	}
}
