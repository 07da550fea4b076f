namespace melneNor
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Modal prompt for one value: the prompt as a label, a text box holding the default value,
	/// and OK (Enter) and Cancel (Esc) buttons.
	/// </summary>
	internal class InputBox : Form
	{
		private TextBox textBox;

		private InputBox(string prompt, string defaultValue)
		{
			Label label = new Label();
			label.Text = prompt;
			label.SetBounds(10, 10, 260, 20);
			textBox = new TextBox();
			textBox.Text = defaultValue;
			textBox.SetBounds(10, 35, 260, 20);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(114, 65, 75, 23);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(195, 65, 75, 23);

			Text = "XYGraph";
			ClientSize = new Size(280, 100);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Controls.AddRange(new Control[] { label, textBox, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Shows the prompt and returns the text entered on OK, or defaultValue on Cancel.
		/// </summary>
		public static string ShowInputBox(string prompt, string defaultValue)
		{
			using (InputBox box = new InputBox(prompt, defaultValue))
			{
				return box.ShowDialog() == DialogResult.OK ? box.textBox.Text : defaultValue;
			}
		}
	}
}
