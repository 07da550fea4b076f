[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace melneNor.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// An XYGraph on a shown Form, after its Load, used through its public members, its
	/// context menu and its mouse events.
	/// </summary>
	internal sealed class Chart : IDisposable
	{
		public readonly XYGraph Graph = new XYGraph();
		public readonly List<string> Prompts = new List<string>();
		private readonly Form form = new Form();
		private readonly Timer answerer = new Timer();

		/// <summary>
		/// With licensed set, the test starts behind the licence check: it sets the control's
		/// private field valid after Load.
		/// </summary>
		public Chart(bool licensed = true)
		{
			Graph.Size = new Size(400, 300);
			form.ClientSize = new Size(420, 320);
			form.Controls.Add(Graph);
			form.Show();
			Application.DoEvents();
			if (licensed)
			{
				typeof(XYGraph).GetField("valid", BindingFlags.NonPublic | BindingFlags.Instance)
					.SetValue(Graph, true);
			}
		}

		/// <summary>
		/// Redraws and paints the control and returns a copy of the image it hands out.
		/// </summary>
		public Bitmap Render()
		{
			Graph.DrawAll();
			Graph.Refresh();
			return new Bitmap(Graph.GetImage());
		}

		/// <summary>
		/// The pixels of the image that have exactly the given color.
		/// </summary>
		public static List<Point> Find(Bitmap image, Color color)
		{
			List<Point> found = new List<Point>();
			for (int x = 0; x < image.Width; x++)
			{
				for (int y = 0; y < image.Height; y++)
				{
					if (image.GetPixel(x, y).ToArgb() == color.ToArgb())
					{
						found.Add(new Point(x, y));
					}
				}
			}
			return found;
		}

		/// <summary>
		/// The columns with more pixels of the given color than a sixth of the image height: the
		/// vertical lines of that color, dotted or solid.
		/// </summary>
		public static int[] LineColumns(Bitmap image, Color color)
		{
			return Find(image, color).GroupBy(p => p.X).Where(c => c.Count() > image.Height/6)
				.Select(c => c.Key).ToArray();
		}

		public MenuItem Item(string menuText)
		{
			return Graph.ContextMenu.MenuItems.Cast<MenuItem>().First(m => m.Text == menuText);
		}

		public void Click(string menuText)
		{
			Item(menuText).PerformClick();
		}

		/// <summary>
		/// Raises OnMouseDown, OnMouseMove or OnMouseUp with the left button at (x, y).
		/// </summary>
		public void Mouse(string name, int x, int y)
		{
			typeof(Control).GetMethod("OnMouse" + name, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(Graph, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		public float[] MinMax()
		{
			float x1 = 0, x2 = 0, y1 = 0, y2 = 0;
			Graph.GetMinMax(ref x1, ref x2, ref y1, ref y2);
			return new[] { x1, x2, y1, y2 };
		}

		public float[] Zoom()
		{
			float x1 = 0, x2 = 0, y1 = 0, y2 = 0;
			Graph.GetZoom(ref x1, ref x2, ref y1, ref y2);
			return new[] { x1, x2, y1, y2 };
		}

		/// <summary>
		/// Answers each prompt that opens, noting its text: the given answers in turn with OK,
		/// then Cancel.
		/// </summary>
		public void Answer(params string[] answers)
		{
			answerer.Interval = 50;
			answerer.Tick += delegate
			{
				Form prompt = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "InputBox");
				if (prompt == null)
				{
					return;
				}
				Prompts.Add(prompt.Controls.OfType<Label>().First().Text);
				List<Button> buttons = prompt.Controls.OfType<Button>().ToList();
				if (Prompts.Count <= answers.Length)
				{
					prompt.Controls.OfType<TextBox>().First().Text = answers[Prompts.Count - 1];
					buttons.First(b => b.DialogResult == DialogResult.OK).PerformClick();
				}
				else
				{
					buttons.First(b => b.DialogResult == DialogResult.Cancel).PerformClick();
				}
			};
			answerer.Start();
		}

		public void Dispose()
		{
			answerer.Dispose();
			form.Dispose();
		}
	}
}
