/*
 * Runs a chart whose private valid flag is left unset, so the control acts as refused: AddGraph
 * returns -1, and values sent to index 0 draw nothing red.
 */
namespace melneNor.Tests
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using Xunit;

	public class LicenceTests
	{
		[Fact]
		public void RefusedLicenceAddsNoSeriesAndDrawsNoSeriesColor()
		{
			using (Chart chart = new Chart(false))
			{
				Assert.Equal(-1, chart.Graph.AddGraph("refused", DashStyle.Solid, Color.Red, 3, false));
				chart.Graph.AddValue(0, 0f, 0f);
				chart.Graph.AddValue(0, 10f, 5f);
				Bitmap image = chart.Render();
				Assert.Equal(new Size(400, 300), image.Size);
				Assert.Empty(Chart.Find(image, Color.Red));
			}
		}
	}
}
