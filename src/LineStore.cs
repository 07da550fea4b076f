/*
 * Keeps vertical marker lines in five parallel arrays of one fixed capacity, all indexed together
 * below a running count. Add fills the next free slot and returns its index. RemoveAt shifts every
 * later entry down one, so indices stay dense. GetItem reads one slot back through ref parameters.
 */
namespace melneNor
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// Fixed block of vertical marker lines in parallel arrays that share one index. When it is
	/// full, Add returns -1. Removing a line moves the later lines down one index.
	/// </summary>
	internal class LineStore
	{
		/// <summary>
		/// Number of slots in use. Slots at or past it are ignored, even though they may still hold
		/// old values.
		/// </summary>
		private int count;
		private float[] positions;
		private string[] labels;
		private DashStyle[] styles;
		private Color[] colors;
		private int[] widths;

		public LineStore(int capacity)
		{
			count = 0;
			positions = new float[capacity];
			labels = new string[capacity];
			styles = new DashStyle[capacity];
			colors = new Color[capacity];
			widths = new int[capacity];
		}

		public int Count
		{
			get { return count; }
		}

		public int Add(float position, string label, DashStyle style, Color color, int width)
		{
			// Capacity is positions.Length. With capacity 3 and three lines stored, a fourth Add
			// returns -1 and stores nothing.
			if (count == positions.Length)
			{
				return -1;
			}
			positions[count] = position;
			labels[count] = label;
			styles[count] = style;
			colors[count] = color;
			widths[count] = width;
			// Post-increment returns the slot just written, for example 0 for the first line, and
			// only then raises count to 1.
			return count++;
		}

		public void RemoveAt(int index)
		{
			if (index < 0 || index >= count)
			{
				return;
			}
			// With count 3 and index 1, one entry (index 2) moves to index 1. Removing the last
			// index moves none.
			int moved = count - index - 1;
			Array.Copy(positions, index + 1, positions, index, moved);
			Array.Copy(labels, index + 1, labels, index, moved);
			Array.Copy(styles, index + 1, styles, index, moved);
			Array.Copy(colors, index + 1, colors, index, moved);
			Array.Copy(widths, index + 1, widths, index, moved);
			count--;
		}

		public void Clear()
		{
			// Resets only the count. The next Adds overwrite the old entries.
			count = 0;
		}

		public void GetItem(int index, ref float position, ref string label, ref DashStyle style,
			ref Color color, ref int width)
		{
			// Callers must pass an index below Count.
			position = positions[index];
			label = labels[index];
			style = styles[index];
			color = colors[index];
			width = widths[index];
		}
	}
}
