[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace melneNor.Tests
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using Xunit;

	public class LicenceTests
	{
		[Fact]
		public void RefusedLicenceDrawsNoSeries()
		{
			using (Form form = new Form())
			{
				XYGraph graph = new XYGraph();
				graph.Size = new Size(400, 300);
				form.Controls.Add(graph);
				form.Show();
				Application.DoEvents();
				Assert.Equal(-1, graph.AddGraph("refused", DashStyle.Solid, Color.Red, 3, false));
				graph.AddValue(0, 0f, 0f);
				graph.AddValue(0, 10f, 5f);
				graph.DrawAll();
				graph.Refresh();
				Bitmap image = (Bitmap)graph.GetImage();
				Assert.Equal(new Size(400, 300), image.Size);
				for (int x = 0; x < image.Width; x++)
				{
					for (int y = 0; y < image.Height; y++)
					{
						Assert.NotEqual(Color.Red.ToArgb(), image.GetPixel(x, y).ToArgb());
					}
				}
			}
		}
	}
}
