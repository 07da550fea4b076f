/*
 * Checks the control's output off screen: saving the chart to a file at its own or a given size,
 * and printing it onto a page through the private print handler. Plotted gives both tests a shown
 * chart with one red diagonal already drawn.
 */
namespace melneNor.Tests
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Printing;
	using System.IO;
	using System.Reflection;
	using Xunit;

	public class ImageTests
	{
		private static Chart Plotted()
		{
			Chart chart = new Chart();
			int g = chart.Graph.AddGraph("line", DashStyle.Solid, Color.Red, 2, false);
			chart.Graph.AddValue(g, 1f, 1f);
			chart.Graph.AddValue(g, 9f, 9f);
			// Drawing and painting once puts the red line into the image before it is saved or
			// printed.
			chart.Render();
			return chart;
		}

		[Fact]
		public void SaveImageWritesTheChartAndLeavesTheControlAtItsOwnSize()
		{
			string file = Path.GetTempFileName();
			using (Chart chart = Plotted())
			{
				// The change is not painted yet when the image is saved.
				chart.Graph.XtraTitle = "saved";
				// Without a size argument, the file gets the control's own 400x300 size.
				chart.Graph.SaveImage(file, ImageFormat.Png);
				using (Bitmap saved = new Bitmap(file))
				{
					Assert.Equal(new Size(400, 300), saved.Size);
					Assert.NotEmpty(Chart.Find(saved, Color.Red));
				}
				// The test expects the third argument as height and the fourth as width, so 600,
				// 800 gives an 800x600 file.
				chart.Graph.SaveImage(file, ImageFormat.Png, 600, 800);
				using (Bitmap saved = new Bitmap(file))
				{
					Assert.Equal(new Size(800, 600), saved.Size);
					Assert.NotEmpty(Chart.Find(saved, Color.Red));
				}
				// After a repaint, the image the control hands out is 400x300 again, so a sized
				// save leaves the control's own image at its size.
				chart.Graph.Refresh();
				Assert.Equal(new Size(400, 300), chart.Graph.GetImage().Size);
			}
			File.Delete(file);
		}

		[Fact]
		public void PrintPageDrawsTheChartScaledToThePageKeepingItsAspectRatio()
		{
			using (Chart chart = Plotted())
			using (Bitmap page = new Bitmap(1000, 1000))
			using (Graphics graphics = Graphics.FromImage(page))
			{
				graphics.Clear(Color.Black);
				PrintPageEventArgs args = new PrintPageEventArgs(graphics, new Rectangle(0, 0, 1000, 1000),
					new Rectangle(0, 0, 1000, 1000), null);
				// printPage is private, so it is invoked by reflection with a null sender and a
				// 1000x1000 page.
				typeof(XYGraph).GetMethod("printPage", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(chart.Graph, new object[] { null, args });
				// 400x300 scaled by 2.5 is 1000x750, centered vertically from row 125 to 875.
				int black = Color.Black.ToArgb(), white = Color.White.ToArgb();
				// Pixels a few rows either side of rows 125 and 875 separate the black page from
				// the white chart background.
				Assert.Equal(black, page.GetPixel(2, 120).ToArgb());
				Assert.Equal(white, page.GetPixel(2, 130).ToArgb());
				Assert.Equal(white, page.GetPixel(997, 870).ToArgb());
				Assert.Equal(black, page.GetPixel(997, 880).ToArgb());
				Assert.NotEmpty(Chart.Find(page, Color.Red));
			}
		}
	}
}
