// Stands in for Microsoft Small Basic's library (Microsoft.SmallBasic.Library), which no registry serves here.
using System;
using System.Windows.Forms;

namespace Microsoft.SmallBasic.Library
{
	public delegate void SmallBasicCallback();

	public static class Math
	{
		private static readonly Random random = new Random();

		public static Primitive Floor(Primitive number) => System.Math.Floor(number.Number);
		public static Primitive Abs(Primitive number) => System.Math.Abs(number.Number);

		/// <summary>
		/// A whole number from 1 to maxNumber.
		/// </summary>
		public static Primitive GetRandomNumber(Primitive maxNumber) => random.Next(1, System.Math.Max(1, (int)maxNumber.Number) + 1);
	}

	public static class Desktop
	{
		public static Primitive Width => Screen.PrimaryScreen.Bounds.Width;
		public static Primitive Height => Screen.PrimaryScreen.Bounds.Height;
	}

	public static class Shapes
	{
		/// <summary>
		/// Adds an ellipse filled with the current brush above the canvas at (0, 0).
		/// </summary>
		public static Primitive AddEllipse(Primitive width, Primitive height)
		{
			Primitive name = "";
			GraphicsWindow.Run(form =>
			{
				name = "Ellipse" + (form.Shapes.Count + 1);
				form.Shapes[name.ToString()] = new GraphicsWindow.Shape { Color = GraphicsWindow.Brush, Width = (float)width.Number, Height = (float)height.Number };
				form.Invalidate();
			});
			return name;
		}

		/// <summary>
		/// Places the shape's top-left corner.
		/// </summary>
		public static void Move(Primitive shapeName, Primitive x, Primitive y) => GraphicsWindow.Run(form =>
		{
			var shape = form.Shapes[shapeName.ToString()];
			shape.X = (float)x.Number;
			shape.Y = (float)y.Number;
			form.Invalidate();
		});

		/// <summary>
		/// Turns the shape about its centre.
		/// </summary>
		public static void Rotate(Primitive shapeName, Primitive angle) => GraphicsWindow.Run(form =>
		{
			form.Shapes[shapeName.ToString()].Angle = (float)angle.Number;
			form.Invalidate();
		});
	}

	public static class Program
	{
		public static void End() => Environment.Exit(0);
	}

	public static class TextWindow
	{
		/// <summary>
		/// No text window is ever shown by this program, so it returns.
		/// </summary>
		public static void PauseIfVisible()
		{
		}
	}
}

namespace Microsoft.SmallBasic.Library.Internal
{
	using System.Windows.Forms;
	using Microsoft.SmallBasic.Library;

	public static class SmallBasicApplication
	{
		public static void BeginProgram() => Application.EnableVisualStyles();

		/// <summary>
		/// The program lasts until the window is closed.
		/// </summary>
		public static void EndProgram() => GraphicsWindow.Thread?.Join();
	}
}
