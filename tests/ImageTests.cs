namespace melneNor.Tests
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.IO;
	using Xunit;

	public class ImageTests
	{
		private static Chart Plotted()
		{
			Chart chart = new Chart();
			int g = chart.Graph.AddGraph("line", DashStyle.Solid, Color.Red, 2, false);
			chart.Graph.AddValue(g, 1f, 1f);
			chart.Graph.AddValue(g, 9f, 9f);
			chart.Render();
			return chart;
		}

		[Fact]
		public void SaveImageWritesTheChartAndLeavesTheControlAtItsOwnSize()
		{
			string file = Path.GetTempFileName();
			using (Chart chart = Plotted())
			{
				chart.Graph.SaveImage(file, ImageFormat.Png);
				using (Bitmap saved = new Bitmap(file))
				{
					Assert.Equal(new Size(400, 300), saved.Size);
					Assert.NotEmpty(Chart.Find(saved, Color.Red));
				}
				chart.Graph.SaveImage(file, ImageFormat.Png, 600, 800);
				using (Bitmap saved = new Bitmap(file))
				{
					Assert.Equal(new Size(800, 600), saved.Size);
					Assert.NotEmpty(Chart.Find(saved, Color.Red));
				}
				chart.Graph.Refresh();
				Assert.Equal(new Size(400, 300), chart.Graph.GetImage().Size);
			}
			File.Delete(file);
		}
	}
}
