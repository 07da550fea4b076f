/*
 * Checks how the X and Y limits are chosen: MinMax gives the limits set by data or by hand, and
 * Zoom gives the range actually drawn. Autoscale widens the data limits to round steps, and empty
 * or reversed manual limits are corrected. Rubber-band zoom and Zoom Out change the drawn range,
 * and log axes raise limits below one.
 */
namespace melneNor.Tests
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Linq;
	using Xunit;

	public class ScaleTests
	{
		/// <summary>
		/// Adds a red two-point series from (x0, y0) to (x1, y1) and returns its index.
		/// </summary>
		private static int Line(Chart chart, float x0, float y0, float x1, float y1)
		{
			int g = chart.Graph.AddGraph("line", DashStyle.Solid, Color.Red, 1, false);
			chart.Graph.AddValue(g, x0, y0);
			chart.Graph.AddValue(g, x1, y1);
			return g;
		}

		[Fact]
		public void AutoscaleTakesTheDataLimitsAndDrawsThemWidenedToRoundSteps()
		{
			using (Chart chart = new Chart())
			{
				Line(chart, 0.3f, -2.2f, 8.7f, 7.9f);
				chart.Render();
				// MinMax keeps the exact data extremes while Zoom rounds them outward: 0.3 to 8.7
				// becomes 0 to 10, and -2.2 to 7.9 becomes -2.5 to 10.
				Assert.Equal(new[] { 0.3f, 8.7f, -2.2f, 7.9f }, chart.MinMax());
				Assert.Equal(new[] { 0f, 10f, -2.5f, 10f }, chart.Zoom());
			}
		}

		[Theory]
		[InlineData(0f, 1500f, 0f, 1500f)]
		[InlineData(0f, 1f, 0f, 1f)]
		[InlineData(-3f, 250f, -50f, 250f)]
		public void TickStepsAreRoundAndEncloseTheData(float min, float max, float shownMin, float shownMax)
		{
			using (Chart chart = new Chart())
			{
				// Each case draws one diagonal, so both axes share a data range and must round to
				// the same shown range. For example, -3 to 250 widens down to -50.
				Line(chart, min, min, max, max);
				chart.Render();
				float[] zoom = chart.Zoom();
				Assert.Equal(new[] { shownMin, shownMax, shownMin, shownMax }, zoom);
			}
		}

		[Fact]
		public void ClearGraphsLetsTheNextValuesSetTheLimitsAfresh()
		{
			using (Chart chart = new Chart())
			{
				int g = Line(chart, 0f, 0f, 100f, 100f);
				chart.Render();
				// After ClearGraphs, the new values 40 to 60 and 45 to 55 set the limits alone
				// instead of merging with the earlier 0 to 100.
				chart.Graph.ClearGraphs();
				chart.Graph.AddValue(g, 40f, 45f);
				chart.Graph.AddValue(g, 60f, 55f);
				Assert.Equal(new[] { 40f, 60f, 45f, 55f }, chart.MinMax());
			}
		}

		[Fact]
		public void ManualLimitsComeBackAndValuesOutsideTheXRangeAreNotDrawn()
		{
			using (Chart chart = new Chart())
			{
				chart.Graph.XtraShowLegend = false;
				// Equal X limits become X-min to X-min + 1, and the reversed Y limits become Y-min
				// to Y-min + 1, giving 5 to 6 and 0 to 1.
				chart.Graph.SetMinMax(5f, 5f, 0f, -1f);
				Assert.False(chart.Graph.XtraAutoScale);
				Assert.Equal(new[] { 5f, 6f, 0f, 1f }, chart.MinMax());
				// Each property replaces one limit, and together they give 0 to 10 on both axes.
				chart.Graph.XtraXmin = 0f;
				chart.Graph.XtraXmax = 10f;
				chart.Graph.XtraYmin = 0f;
				chart.Graph.XtraYmax = 10f;
				Assert.Equal(new[] { 0f, 10f, 0f, 10f }, chart.MinMax());

				Line(chart, 1f, 1f, 9f, 9f);
				int outside = chart.Graph.AddGraph("outside", DashStyle.Solid, Color.Blue, 1, false);
				// The blue series lies wholly at x 20 to 30, past the X-max of 10, so no blue
				// pixel shows.
				chart.Graph.AddValue(outside, 20f, 5f);
				chart.Graph.AddValue(outside, 30f, 6f);
				Bitmap image = chart.Render();
				Assert.NotEmpty(Chart.Find(image, Color.Red));
				Assert.Empty(Chart.Find(image, Color.Blue));
			}
		}

		[Fact]
		public void RubberBandZoomsIntoTheBoxZoomOutRestoresAndZoomXSetsTheXRange()
		{
			using (Chart chart = new Chart())
			{
				Line(chart, 0f, 0f, 100f, 100f);
				// Lines at both x limits mark the plot area: from the left edge to the right one,
				// and from the top of the frame to its bottom.
				chart.Graph.AddVertLine(0f, "", DashStyle.Solid, Color.Lime, 1);
				chart.Graph.AddVertLine(100f, "", DashStyle.Solid, Color.Orange, 1);
				Bitmap image = chart.Render();
				Assert.Equal(new[] { 0f, 100f, 0f, 100f }, chart.Zoom());
				var left = Chart.Find(image, Color.Lime);
				// The lime and orange columns give the plot's left and right edges, and the lime
				// line's top and bottom rows give its height.
				int x0 = left[0].X, width = Chart.Find(image, Color.Orange)[0].X - x0;
				int y0 = left.Min(p => p.Y), height = left.Max(p => p.Y) - y0;

				// The box covers a quarter to three quarters of the plot on both axes, which is 25
				// to 75 in data. The ranges allow the drawn limits to widen to round steps.
				chart.Mouse("Down", x0 + width/4, y0 + height/4);
				chart.Mouse("Move", x0 + width/2, y0 + height/2);
				chart.Mouse("Move", x0 + 3*width/4, y0 + 3*height/4);
				chart.Mouse("Up", x0 + 3*width/4, y0 + 3*height/4);
				chart.Render();
				float[] zoom = chart.Zoom();
				Assert.InRange(zoom[0], 15f, 25.5f);
				Assert.InRange(zoom[1], 74.5f, 85f);
				Assert.InRange(zoom[2], 15f, 25.5f);
				Assert.InRange(zoom[3], 74.5f, 85f);

				// Zoom Out returns to the autoscaled range of 0 to 100.
				chart.Click("Zoom Out");
				chart.Render();
				Assert.Equal(new[] { 0f, 100f, 0f, 100f }, chart.Zoom());

				// ZoomX sets only the X range drawn. The Y range is not checked.
				chart.Graph.ZoomX(20f, 60f);
				chart.Render();
				Assert.Equal(new[] { 20f, 60f }, chart.Zoom().Take(2));
			}
		}

		[Fact]
		public void LogAxesRaiseLimitsBelowOneAndPlotDecades()
		{
			using (Chart chart = new Chart())
			{
				chart.Graph.XtraShowLegend = false;
				chart.Graph.XtraLogX = true;
				chart.Graph.XtraLogY = true;
				// On log axes, limits below one are raised, so 0.1 to 0.5 and 0 to 0.5 both become
				// 1 to 10.
				chart.Graph.SetMinMax(0.1f, 0.5f, 0f, 0.5f);
				Assert.Equal(new[] { 1f, 10f, 1f, 10f }, chart.MinMax());

				// With autoscale back on, x grows by a factor of 1.5 from 1 to about 985, and the
				// test expects the decade limits 1 to 1000.
				chart.Graph.XtraAutoScale = true;
				int g = chart.Graph.AddGraph("decades", DashStyle.Solid, Color.Red, 1, false);
				for (float x = 1f; x <= 1000f; x *= 1.5f)
				{
					chart.Graph.AddValue(g, x, x);
				}
				Bitmap image = chart.Render();
				Assert.Equal(new[] { 1f, 1000f, 1f, 1000f }, chart.Zoom());
				// More than 100 red pixels shows a drawn line rather than a few isolated points.
				Assert.True(Chart.Find(image, Color.Red).Count > 100);
			}
		}
	}
}
