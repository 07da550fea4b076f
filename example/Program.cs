namespace melneNor.Example
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// Shows one XYGraph with two series: a sine drawn as a line and a cosine drawn as dots.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			Form form = new Form();
			form.Text = "XYGraph example";
			form.ClientSize = new Size(640, 480);
			XYGraph graph = new XYGraph();
			graph.Dock = DockStyle.Fill;
			form.Controls.Add(graph);
			form.Load += delegate
			{
				int line = graph.AddGraph("sin(x)", DashStyle.Solid, Color.Blue, 1, false);
				int dots = graph.AddGraph("cos(x)", DashStyle.Solid, Color.Red, 2, true);
				for (int i = 0; i < 40; i++)
				{
					float x = i*0.25f;
					graph.AddValue(line, x, (float)Math.Sin(x));
					graph.AddValue(dots, x, (float)Math.Cos(x));
				}
				graph.XtraTitle = "Sine and cosine";
				graph.XtraLabelX = "x";
				graph.XtraLabelY = "y";
				graph.DrawAll();
			};
			Application.Run(form);
		}
	}
}
