// Stands in for Microsoft Small Basic's library (Microsoft.SmallBasic.Library), which no registry serves here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.SmallBasic.Library
{
	/// <summary>
	/// One Windows Forms window on a thread of its own, opened by the first use. Each member runs
	/// on that thread; paint goes onto a canvas that stays, and shapes are drawn above it.
	/// </summary>
	public static class GraphicsWindow
	{
		private static WindowForm window;
		internal static Color Brush = Color.Black;

		public static event SmallBasicCallback KeyDown;
		public static event SmallBasicCallback KeyUp;
		public static Primitive LastKey { get; private set; }

		internal static Thread Thread { get; private set; }

		/// <summary>
		/// The real Small Basic library builds this window with WPF; this stub uses a Windows Forms
		/// form on an STA thread of its own instead.
		/// </summary>
		private static WindowForm Window
		{
			get
			{
				if (window == null)
				{
					var ready = new ManualResetEvent(false);
					Thread = new Thread(() =>
					{
						window = new WindowForm();
						_ = window.Handle;
						ready.Set();
						Application.Run(window);
					}) { IsBackground = true };
					Thread.SetApartmentState(ApartmentState.STA);
					Thread.Start();
					ready.WaitOne();
				}
				return window;
			}
		}

		internal static void Run(Action<WindowForm> action) => Window.Invoke(action, Window);

		public static Primitive Top { set => Run(form => form.Top = (int)value.Number); }
		public static Primitive Left { set => Run(form => form.Left = (int)value.Number); }
		public static Primitive Width { set => Run(form => form.Width = (int)value.Number); }
		public static Primitive Height { set => Run(form => form.Height = (int)value.Number); }
		public static Primitive Title { set => Run(form => form.Text = value.ToString()); }
		public static Primitive FontName { set => Run(form => form.Font = new Font(value.ToString(), form.Font.Size, form.Font.Style)); }
		public static Primitive FontSize { set => Run(form => form.Font = new Font(form.Font.FontFamily, (float)value.Number, form.Font.Style)); }
		public static Primitive FontBold { set => Run(form => form.Font = new Font(form.Font, value == "true" ? FontStyle.Bold : FontStyle.Regular)); }

		/// <summary>
		/// Takes #RRGGBB or a colour name.
		/// </summary>
		public static Primitive BrushColor { set => Brush = ColorTranslator.FromHtml(value.ToString()); }

		public static void FillRectangle(Primitive x, Primitive y, Primitive width, Primitive height) =>
			Paint((graphics, brush) => graphics.FillRectangle(brush, (float)x.Number, (float)y.Number, (float)width.Number, (float)height.Number));

		public static void FillEllipse(Primitive x, Primitive y, Primitive width, Primitive height) =>
			Paint((graphics, brush) => graphics.FillEllipse(brush, (float)x.Number, (float)y.Number, (float)width.Number, (float)height.Number));

		private static void Paint(Action<Graphics, Brush> draw) => Run(form =>
		{
			using (var graphics = Graphics.FromImage(form.Canvas))
			using (var brush = new SolidBrush(Brush))
			{
				draw(graphics, brush);
			}
			form.Invalidate();
		});

		/// <summary>
		/// Shows a modal message over the window and returns when it is dismissed (Enter or OK).
		/// </summary>
		public static void ShowMessage(Primitive text, Primitive title) => Run(form =>
		{
			using (var box = new Form { Text = title.ToString(), StartPosition = FormStartPosition.CenterParent })
			{
				var label = new Label { Text = text.ToString(), AutoSize = true, Padding = new Padding(20) };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
				box.Controls.Add(label);
				box.Controls.Add(ok);
				box.ClientSize = new Size(label.PreferredWidth, label.PreferredHeight + ok.Height);
				box.AcceptButton = ok;
				box.ShowDialog(form);
				form.Focus(); // gives the keys back to the window
			}
		});

		internal sealed class WindowForm : Form
		{
			internal readonly Bitmap Canvas = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
			internal readonly Dictionary<string, Shape> Shapes = new Dictionary<string, Shape>();

			public WindowForm()
			{
				DoubleBuffered = true;
				StartPosition = FormStartPosition.Manual;
				using (var graphics = Graphics.FromImage(Canvas))
				{
					graphics.Clear(Color.White);
				}
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				e.Graphics.DrawImage(Canvas, 0, 0);
				foreach (var shape in Shapes.Values)
				{
					e.Graphics.TranslateTransform(shape.X + shape.Width / 2, shape.Y + shape.Height / 2);
					e.Graphics.RotateTransform(shape.Angle);
					using (var brush = new SolidBrush(shape.Color))
					{
						e.Graphics.FillEllipse(brush, -shape.Width / 2, -shape.Height / 2, shape.Width, shape.Height);
					}
					e.Graphics.ResetTransform();
				}
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				LastKey = e.KeyCode.ToString();
				GraphicsWindow.KeyDown?.Invoke();
			}

			protected override void OnKeyUp(KeyEventArgs e)
			{
				LastKey = e.KeyCode.ToString();
				GraphicsWindow.KeyUp?.Invoke();
			}

			/// <summary>
			/// Closing the window ends the program.
			/// </summary>
			protected override void OnFormClosed(FormClosedEventArgs e) => Environment.Exit(0);
		}

		/// <summary>
		/// Shapes here are always painted as filled ellipses with no outline, whereas real Small
		/// Basic also outlines its ellipses in the pen colour.
		/// </summary>
		internal sealed class Shape
		{
			internal Color Color;
			internal float X, Y, Width, Height, Angle;
		}
	}
}
