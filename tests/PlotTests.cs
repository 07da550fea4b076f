/*
 * Checks how series and marker lines reach the image: long line and dot series, clipping at the
 * plot edges, clearing, removing and recoloring series, vertical lines, custom X labels, manual
 * tick steps and layout settings. Each test finds pixels by exact color in Chart.Render, mostly
 * with the legend off so that only plotted colors remain.
 */
namespace melneNor.Tests
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Linq;
	using Xunit;

	public class PlotTests
	{
		[Fact]
		public void LineAndDotSeriesAreDrawnPastTheFirstPointBuffer()
		{
			using (Chart chart = new Chart())
			{
				chart.Graph.XtraShowLegend = false;
				int line = chart.Graph.AddGraph("line", DashStyle.Solid, Color.Red, 1, false);
				int dots = chart.Graph.AddGraph("dots", DashStyle.Solid, Color.Blue, 2, true);
				// 1500 line points, and 50 dots spaced 30 apart, both span x from 0 to about 1500.
				for (int i = 0; i < 1500; i++)
				{
					chart.Graph.AddValue(line, i, (float)Math.Sin(i/100.0));
				}
				for (int i = 0; i < 50; i++)
				{
					chart.Graph.AddValue(dots, i*30, (float)Math.Cos(i/5.0));
				}
				// Index 7 names no series, and the test expects the call to be ignored.
				chart.Graph.AddValue(7, 10f, 0f);
				Bitmap image = chart.Render();
				// x = 1000 lies at about two thirds of the width; the line reaches the right edge.
				Assert.True(Chart.Find(image, Color.Red).Max(p => p.X) > 0.8*image.Width);
				Assert.NotEmpty(Chart.Find(image, Color.Blue));
			}
		}

		[Fact]
		public void ValuesOutsideTheYRangeAreClippedAtThePlotEdge()
		{
			using (Chart chart = new Chart())
			{
				chart.Graph.XtraShowLegend = false;
				int g = chart.Graph.AddGraph("peak", DashStyle.Solid, Color.Red, 1, false);
				chart.Graph.AddValue(g, 1f, 5f);
				// From (1, 5) to (5, 50), y rises 11.25 per unit of x, so it reaches the top of 10
				// at x = 1 + 5/11.25.
				chart.Graph.AddValue(g, 5f, 50f);
				chart.Graph.AddValue(g, 9f, 5f);
				chart.Graph.SetMinMax(0f, 10f, 0f, 10f);
				var red = Chart.Find(chart.Render(), Color.Red);
				// The line leaves the top edge near x = 1.44 and comes back near x = 8.56, so
				// nothing is drawn in the middle, where the peak would be.
				int middle = (red.Min(p => p.X) + red.Max(p => p.X))/2;
				// The red pixels run from x = 1 to x = 9, so the middle column is at x = 5, and 80
				// pixels either side cover the clipped peak.
				Assert.DoesNotContain(red, p => Math.Abs(p.X - middle) < 80);
			}
		}

		[Fact]
		public void PointsOnTheRightAndBottomEdgesAreDrawnOnTheLastColumnAndRow()
		{
			using (Chart chart = new Chart())
			{
				chart.Graph.XtraShowLegend = false;
				// The dots are drawn last, over the line's ends.
				int line = chart.Graph.AddGraph("line", DashStyle.Solid, Color.Red, 1, false);
				int dots = chart.Graph.AddGraph("dots", DashStyle.Solid, Color.Blue, 1, true);
				chart.Graph.AddValue(dots, 0f, 0f);
				chart.Graph.AddValue(dots, 5f, 5f);
				chart.Graph.AddValue(dots, 10f, 10f);
				chart.Graph.AddValue(line, 0f, 0f);
				chart.Graph.AddValue(line, 2f, 8f);
				chart.Graph.AddValue(line, 10f, 2f);
				Bitmap image = chart.Render();
				// The dots span exactly 0 to 10 on both axes, and the test expects autoscale to
				// show that range unwidened.
				Assert.Equal(new[] { 0f, 10f, 0f, 10f }, chart.Zoom());
				var blue = Chart.Find(image, Color.Blue);
				// The leftmost and rightmost blue pixels are the dots at (0, 0) and (10, 10). The
				// Contains check doubles each coordinate to find the middle dot without halving
				// integers.
				Point low = blue.OrderBy(p => p.X).First(), high = blue.OrderBy(p => p.X).Last();
				Assert.True(high.X - low.X > image.Width/2 && low.Y - high.Y > image.Height/2);
				Assert.Contains(blue, p => Math.Abs(2*p.X - low.X - high.X) <= 2 && Math.Abs(2*p.Y - low.Y - high.Y) <= 2);
				// The line runs from the bottom-left corner up to (2, 8) and down to the right edge.
				var red = Chart.Find(image, Color.Red);
				// The red line must reach within one pixel of the corner dots' columns and bottom
				// row, and not pass them.
				Assert.InRange(red.Min(p => p.X), low.X, low.X + 1);
				Assert.InRange(red.Max(p => p.X), high.X - 1, high.X);
				Assert.InRange(red.Max(p => p.Y), low.Y - 1, low.Y);

				// Leaving through the bottom edge, the line ends on the last row, where the dot
				// at (0, 0) is.
				chart.Graph.ClearGraph(line);
				// From (2, 5) to (4, -50), y falls 27.5 per unit of x, so it crosses 0 at x = 2 +
				// 5/27.5, inside the plot.
				chart.Graph.AddValue(line, 2f, 5f);
				chart.Graph.AddValue(line, 4f, -50f);
				// Manual limits keep the -50 from stretching the Y range.
				chart.Graph.SetMinMax(0f, 10f, 0f, 10f);
				image = chart.Render();
				low = Chart.Find(image, Color.Blue).OrderBy(p => p.X).First();
				Assert.Equal(low.Y, Chart.Find(image, Color.Red).Max(p => p.Y));
			}
		}

		[Fact]
		public void SeriesAreClearedRemovedAndRecolored()
		{
			using (Chart chart = new Chart())
			{
				chart.Graph.XtraShowLegend = false;
				// Fixed limits keep the drawing area the same through the clears and removals
				// below.
				chart.Graph.SetMinMax(0f, 10f, 0f, 10f);
				int red = chart.Graph.AddGraph("red", DashStyle.Solid, Color.Red, 1, false);
				int blue = chart.Graph.AddGraph("blue", DashStyle.Solid, Color.Blue, 1, false);
				Action fill = delegate
				{
					chart.Graph.AddValue(red, 1f, 1f);
					chart.Graph.AddValue(red, 9f, 9f);
					chart.Graph.AddValue(blue, 1f, 9f);
					chart.Graph.AddValue(blue, 9f, 1f);
				};
				fill();
				// ClearGraph empties one series but keeps it and its index, so fill can add to red
				// again later.
				chart.Graph.ClearGraph(red);
				Bitmap image = chart.Render();
				Assert.Empty(Chart.Find(image, Color.Red));
				Assert.NotEmpty(Chart.Find(image, Color.Blue));

				// ClearGraphs empties every series but keeps them, which the second fill relies
				// on.
				chart.Graph.ClearGraphs();
				Assert.Empty(Chart.Find(chart.Render(), Color.Blue));

				fill();
				// Index 5 names no series, and the test expects nothing to change.
				chart.Graph.RemoveGraph(5);
				chart.Graph.RemoveGraph(red);
				// The blue series moves down to index 0.
				chart.Graph.SetGraphColor(0, Color.Lime);
				image = chart.Render();
				Assert.Empty(Chart.Find(image, Color.Red));
				Assert.Empty(Chart.Find(image, Color.Blue));
				Assert.NotEmpty(Chart.Find(image, Color.Lime));

				// RemoveGraphs drops every series, so index 0 no longer exists and the value sent
				// to it is not drawn.
				chart.Graph.RemoveGraphs();
				chart.Graph.AddValue(0, 5f, 5f);
				Assert.Empty(Chart.Find(chart.Render(), Color.Lime));
			}
		}

		[Fact]
		public void VerticalLinesAreDrawnAtTheirValueAndDeletedOneByOneOrAll()
		{
			using (Chart chart = new Chart())
			{
				chart.Graph.SetMinMax(0f, 10f, 0f, 10f);
				// The lines at 2.5 and 7.5 bracket the one at 5, whose column must sit halfway
				// between theirs. Index 1 is returned because it is the second line added.
				chart.Graph.AddVertLine(2.5f, "", DashStyle.Solid, Color.Lime, 1);
				Assert.Equal(1, chart.Graph.AddVertLine(5f, "five", DashStyle.Solid, Color.Magenta, 1));
				chart.Graph.AddVertLine(7.5f, "", DashStyle.Solid, Color.Orange, 1);
				Bitmap image = chart.Render();
				int left = Chart.LineColumns(image, Color.Lime).Single();
				int right = Chart.LineColumns(image, Color.Orange).Single();
				Assert.InRange(Chart.LineColumns(image, Color.Magenta).Single(), (left + right)/2 - 1, (left + right)/2 + 1);

				// Deleting index 1 removes the magenta line.
				chart.Graph.DeleteVertLine(1);
				image = chart.Render();
				Assert.Empty(Chart.Find(image, Color.Magenta));
				Assert.NotEmpty(Chart.Find(image, Color.Orange));
				// The orange line moved down to index 1.
				chart.Graph.DeleteVertLine(1);
				image = chart.Render();
				Assert.Empty(Chart.Find(image, Color.Orange));
				Assert.NotEmpty(Chart.Find(image, Color.Lime));

				chart.Graph.AddVertLine(5f, "five", DashStyle.Solid, Color.Magenta, 1);
				// The test expects RemoveGraphs to drop the vertical lines as well.
				chart.Graph.RemoveGraphs();
				image = chart.Render();
				Assert.Empty(Chart.Find(image, Color.Lime));
				Assert.Empty(Chart.Find(image, Color.Magenta));
			}
		}

		[Fact]
		public void CustomLabelsReplaceTheAutomaticGridAndTicks()
		{
			using (Chart chart = new Chart())
			{
				chart.Graph.SetMinMax(0f, 10f, 0f, 10f);
				// The grid is drawn with the series, so one is needed.
				chart.Graph.AddGraph("empty", DashStyle.Solid, Color.Red, 1, false);
				// With the range 0 to 10, the automatic grid draws more than two full-height gray
				// columns.
				Assert.True(Chart.LineColumns(chart.Render(), Color.Gray).Length > 2);
				chart.Graph.AddCustomLabelX(3f, "three", false);
				chart.Graph.AddCustomLabelX(7f, "seven", false);
				// Once custom X labels exist, only their two positions get grid columns.
				int[] custom = Chart.LineColumns(chart.Render(), Color.Gray);
				Assert.Equal(2, custom.Length);

				// After a label added with true, the test finds one gray column at 5, halfway
				// between those of 3 and 7, so the earlier labels are gone.
				chart.Graph.AddCustomLabelX(5f, "five", true);
				int five = Chart.LineColumns(chart.Render(), Color.Gray).Single();
				Assert.InRange(five, (custom[0] + custom[1])/2 - 1, (custom[0] + custom[1])/2 + 1);
			}
		}

		[Fact]
		public void ManualStepsAndLayoutSettingsChangeTheDrawing()
		{
			using (Chart chart = new Chart())
			{
				chart.Graph.SetMinMax(0f, 10f, 0f, 10f);
				chart.Graph.AddGraph("empty", DashStyle.Solid, Color.Red, 1, false);
				// With step 2.5 across 0 to 10, the test expects three full-height gray columns.
				chart.Graph.XtraXstep = 2.5f;
				chart.Graph.XtraXdigits = 1;
				Bitmap image = chart.Render();
				Assert.Equal(3, Chart.LineColumns(image, Color.Gray).Length);
				// Without a frame, the top-left pixel keeps the white background.
				Assert.Equal(Color.White.ToArgb(), image.GetPixel(0, 0).ToArgb());

				// With step 5, the test expects a single full-width gray row. With the frame on,
				// the corner pixel takes ForeColor.
				chart.Graph.XtraYstep = 5f;
				chart.Graph.XtraFrame = true;
				// A lime line at x = 0 marks the plot's left edge, so its column measures the left
				// margin.
				chart.Graph.AddVertLine(0f, "", DashStyle.Solid, Color.Lime, 1);
				image = chart.Render();
				int rows = Chart.Find(image, Color.Gray).GroupBy(p => p.Y).Count(r => r.Count() > image.Width/6);
				Assert.Equal(1, rows);
				Assert.Equal(chart.Graph.ForeColor.ToArgb(), image.GetPixel(0, 0).ToArgb());

				int classic = Chart.LineColumns(image, Color.Lime).Single();
				// Turning off classic labels moves the left edge left, and a minimum margin of 150
				// puts it at about column 150.
				chart.Graph.XtraClassicLabels = false;
				int compact = Chart.LineColumns(chart.Render(), Color.Lime).Single();
				Assert.True(compact < classic);
				chart.Graph.XtraMinLeftMargin = 150;
				Assert.InRange(Chart.LineColumns(chart.Render(), Color.Lime).Single(), 148, 152);
			}
		}
	}
}
