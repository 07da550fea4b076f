/*
 * Drives the Grid, Legend and AutoScale context menu items and checks their check marks, the
 * matching properties and the drawing. After SetMinMax, an AutoScale click turns autoscaling back
 * on. After a plain draw, it instead asks for four limits through InputBox and keeps them as
 * manual limits.
 */
namespace melneNor.Tests
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using Xunit;

	public class MenuTests
	{
		[Fact]
		public void GridAndLegendToggleOnTheFirstClickAndByProperty()
		{
			using (Chart chart = new Chart())
			{
				// A series with no values shows its color in the legend alone.
				chart.Graph.AddGraph("empty", DashStyle.Solid, Color.Red, 2, false);
				Bitmap image = chart.Render();
				// Gray is taken as the grid color, and red as the series color shown in the
				// legend.
				Assert.NotEmpty(Chart.Find(image, Color.Gray));
				Assert.NotEmpty(Chart.Find(image, Color.Red));
				Assert.True(chart.Item("Grid").Checked);
				Assert.True(chart.Item("Legend").Checked);

				// One click each turns both off, which is why both items must start checked.
				chart.Click("Grid");
				chart.Click("Legend");
				image = chart.Render();
				Assert.False(chart.Graph.XtraShowGrid || chart.Item("Grid").Checked);
				Assert.False(chart.Graph.XtraShowLegend || chart.Item("Legend").Checked);
				Assert.Empty(Chart.Find(image, Color.Gray));
				Assert.Empty(Chart.Find(image, Color.Red));

				chart.Graph.XtraShowGrid = true;
				chart.Graph.XtraShowLegend = true;
				image = chart.Render();
				Assert.NotEmpty(Chart.Find(image, Color.Gray));
				Assert.NotEmpty(Chart.Find(image, Color.Red));
			}
		}

		[Fact]
		public void AutoScaleClickAfterSetMinMaxTurnsAutoscaleBackOnWithoutPrompts()
		{
			using (Chart chart = new Chart())
			{
				int g = chart.Graph.AddGraph("line", DashStyle.Solid, Color.Red, 1, false);
				chart.Graph.AddValue(g, 0f, 0f);
				chart.Graph.AddValue(g, 50f, 20f);
				Assert.True(chart.Item("AutoScale").Checked);
				// SetMinMax switches autoscaling off, which also unchecks the menu item.
				chart.Graph.SetMinMax(0f, 10f, 0f, 10f);
				Assert.False(chart.Item("AutoScale").Checked);
				chart.Render();
				// Answer with no answers would cancel any prompt, so an empty Prompts list shows
				// that none opened.
				chart.Answer();
				chart.Click("AutoScale");
				Assert.Empty(chart.Prompts);
				Assert.True(chart.Graph.XtraAutoScale && chart.Item("AutoScale").Checked);
				// The limits come back as the data's, 0 to 50 and 0 to 20, rather than the manual
				// 0 to 10.
				Assert.Equal(new[] { 0f, 50f, 0f, 20f }, chart.MinMax());
			}
		}

		[Fact]
		public void AutoScaleClickAfterDrawingAsksForTheLimits()
		{
			using (Chart chart = new Chart())
			{
				chart.Render();
				// The answers go to X-min, X-max, Y-min and Y-max in that order. The Y-max of 0 is
				// below the Y-min of 2.
				chart.Answer("1", "9", "2", "0");
				chart.Click("AutoScale");
				Assert.Equal(new[] { "Input X-min", "Input X-max", "Input Y-min", "Input Y-max" }, chart.Prompts);
				Assert.False(chart.Graph.XtraAutoScale);
				// A Y-max below the Y-min is forced to Y-min + 1.
				Assert.Equal(new[] { 1f, 9f, 2f, 3f }, chart.MinMax());
			}
		}

		[Fact]
		public void AutoScaleClickWithAnAnswerThatIsNotANumberKeepsTheShownLimits()
		{
			using (Chart chart = new Chart())
			{
				chart.Render();
				float[] shown = chart.Zoom();
				// "nine" is not a number, so the questions stop after X-max, and the limits shown
				// before the click stay.
				chart.Answer("1", "nine");
				chart.Click("AutoScale");
				Assert.Equal(new[] { "Input X-min", "Input X-max" }, chart.Prompts);
				Assert.False(chart.Graph.XtraAutoScale);
				Assert.Equal(shown, chart.Zoom());
			}
		}
	}
}
