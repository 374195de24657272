// Stands in for Microsoft Small Basic's library (Microsoft.SmallBasic.Library), which no registry serves here.
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.SmallBasic.Library
{
	/// <summary>
	/// A Small Basic value: text, where numbers are text too, or an array of values by text key.
	/// </summary>
	public struct Primitive
	{
		/// <summary>
		/// A string, or a dictionary that is never changed once made: arrays behave as values, and
		/// a set replaces this one reference, so a reader on another thread never sees it change.
		/// </summary>
		private readonly object data;

		private Primitive(object data)
		{
			this.data = data;
		}

		public static implicit operator Primitive(string text) => new Primitive(text);
		public static implicit operator Primitive(int number) => new Primitive(number.ToString(CultureInfo.InvariantCulture));
		public static implicit operator Primitive(double number) => new Primitive(number.ToString(CultureInfo.InvariantCulture));

		/// <summary>
		/// Empty text for a missing index or a non-array; a set turns a non-array into an array.
		/// </summary>
		public Primitive this[Primitive index]
		{
			get => data is Dictionary<string, Primitive> items && items.TryGetValue(index.ToString(), out var item) ? item : default(Primitive);
			set => this = SetArrayValue(value, this, index);
		}

		public static Primitive SetArrayValue(Primitive value, Primitive array, Primitive index)
		{
			var items = array.data is Dictionary<string, Primitive> old ? new Dictionary<string, Primitive>(old) : new Dictionary<string, Primitive>();
			items[index.ToString()] = value;
			return new Primitive(items);
		}

		/// <summary>
		/// Empty text counts as 0.
		/// </summary>
		private bool IsNumber(out double number)
		{
			number = 0;
			var text = ToString();
			return text.Length == 0 || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}

		internal double Number
		{
			get
			{
				IsNumber(out var number);
				return number;
			}
		}

		public override string ToString() => data as string ?? "";

		/// <summary>
		/// Adds numbers, and joins text when a side is not a number.
		/// </summary>
		public static Primitive operator +(Primitive left, Primitive right) =>
			left.IsNumber(out var x) && right.IsNumber(out var y) ? x + y : (Primitive)(left.ToString() + right.ToString());
		public static Primitive operator -(Primitive left, Primitive right) => left.Number - right.Number;
		public static Primitive operator *(Primitive left, Primitive right) => left.Number * right.Number;
		public static Primitive operator /(Primitive left, Primitive right) => right.Number == 0 ? 0 : left.Number / right.Number;
		public static Primitive operator -(Primitive operand) => -operand.Number;

		/// <summary>
		/// Compares numbers as numbers, else as text.
		/// </summary>
		private static int Compare(Primitive left, Primitive right) =>
			left.IsNumber(out var x) && right.IsNumber(out var y) ? x.CompareTo(y) : string.CompareOrdinal(left.ToString(), right.ToString());
		public static bool operator ==(Primitive left, Primitive right) => Compare(left, right) == 0;
		public static bool operator !=(Primitive left, Primitive right) => Compare(left, right) != 0;
		public static bool operator <(Primitive left, Primitive right) => Compare(left, right) < 0;
		public static bool operator >(Primitive left, Primitive right) => Compare(left, right) > 0;
		public static bool operator <=(Primitive left, Primitive right) => Compare(left, right) <= 0;
		public static bool operator >=(Primitive left, Primitive right) => Compare(left, right) >= 0;
	}
}
