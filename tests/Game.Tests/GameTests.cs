/*
 * Drives the game end to end: a static constructor starts _SmallBasicProgram._Main once on a
 * background thread, and the tests then read and write the game's private static fields through
 * reflection while the stub's window runs on its own thread. ByName makes xUnit run the tests in
 * name order, because each starts from the state the last one left. Step lets the loop run until
 * deley changes and catches any message shown meanwhile. Place, Fall and Key set up a step, and
 * Picture checks what was drawn.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SmallBasic.Library;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Game.Tests
{
	/// <summary>
	/// Runs the tests in the order of their names, since they share the one game of this process.
	/// </summary>
	public sealed class ByName : ITestCaseOrderer
	{
		/// <summary>
		/// Plain string order of the method name, so Test1 to Test6 run in turn; a Test10 would
		/// sort between Test1 and Test2.
		/// </summary>
		public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase =>
			testCases.OrderBy(testCase => testCase.TestMethod.Method.Name);
	}

	/// <summary>
	/// Plays the game through _Main on the stand-in's real window. Once the first test has
	/// seen the start, fps is raised so far that the loop only steps when a test lets it.
	/// </summary>
	[TestCaseOrderer("Game.Tests.ByName", "Game.Tests")]
	public sealed class GameTests
	{
		/// <summary>
		/// Stored in fps by Test1; Step plants fpstick one below it.
		/// </summary>
		private const double Paused = 1e12;

		static GameTests()
		{
			// Runs once per test process; as a background thread it cannot keep the process alive
			// after the tests end.
			new Thread(_SmallBasicProgram._Main) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Taken to be the first form opened; Message treats any later form as the message box.
		/// </summary>
		private static Form Window => Application.OpenForms[0];

		/// <summary>
		/// A name with no such non-public static field gives null here, so Get and Set then throw.
		/// </summary>
		private static FieldInfo Field(string name) => typeof(_SmallBasicProgram).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
		private static Primitive Get(string name) => (Primitive)Field(name).GetValue(null);
		private static void Set(string name, Primitive value) => Field(name).SetValue(null, value);
		/// <summary>
		/// Reads like Primitive does: text that does not parse, empty text included, counts as 0.
		/// </summary>
		private static double Number(Primitive value) => double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0;
		/// <summary>
		/// Control.Invoke runs read on the thread that owns the forms and returns its result.
		/// </summary>
		private static T OnWindow<T>(Func<T> read) => (T)Window.Invoke(read);

		/// <summary>
		/// Polls every millisecond and fails the test once a minute passes without done returning
		/// true.
		/// </summary>
		private static void Until(Func<bool> done)
		{
			var clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed < TimeSpan.FromMinutes(1), "timed out");
				Thread.Sleep(1);
			}
		}

		/// <summary>
		/// The open message's text and title, or null; closed when asked.
		/// </summary>
		private static string[] Message(bool close) => OnWindow(() =>
		{
			// Skips the game window; Controls[0] is the label because ShowMessage adds it before
			// the OK button.
			var box = Application.OpenForms.Cast<Form>().Skip(1).FirstOrDefault();
			var message = box == null ? null : new[] { box.Controls[0].Text, box.Text };
			if (close)
			{
				box?.Close();
			}
			return message;
		});

		/// <summary>
		/// Lets the paused loop run one step, and returns the message that the step showed.
		/// </summary>
		private static string[] Step(bool closeMessage = true)
		{
			// deley's text before the step; the wait below ends only once it differs.
			var steps = Get("deley").ToString();
			string[] message = null;
			Set("fpstick", Paused - 1);
			Until(() =>
			{
				// ShowMessage blocks its caller until the box closes, so closing it here lets the
				// loop go on.
				message = message ?? Message(closeMessage);
				// A box left open keeps ShowMessage's caller blocked, so the wait ends as soon as
				// the message is seen.
				if (message != null && !closeMessage)
				{
					return true;
				}
				var tick = Get("fpstick");
				// Keeps waiting while fpstick is 0 or has not dropped below the planted value.
				if (tick == 0 || tick >= Paused - 1)
				{
					return false;
				}
				if (Get("deley").ToString() != steps)
				{
					return true;
				}
				Set("fpstick", Paused - 1); // the loop's own += overwrote it
				return false;
			});
			return message;
		}

		private static void Place(double x, double y, double xspeed, double yspeed)
		{
			// player is a Primitive struct and each index set builds a fresh dictionary, so the
			// game sees none of these changes until Set stores the whole value back.
			var player = Get("player");
			player["x"] = x;
			player["y"] = y;
			player["xspeed"] = xspeed;
			player["yspeed"] = yspeed;
			Set("player", player);
		}

		private static string[] Fall(bool closeMessage = true)
		{
			// y 5000 lies below the last grid row Test3 reads, which ends at y 3090.
			Place(300, 5000, 0, 0);
			return Step(closeMessage);
		}

		/// <summary>
		/// Calls the protected Control.OnKeyDown or OnKeyUp on the window thread, so the stub's
		/// overrides run as for a real key press.
		/// </summary>
		private static void Key(string raise, Keys key) => OnWindow(() =>
			typeof(Control).GetMethod(raise, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Window, new object[] { new KeyEventArgs(key) }));

		/// <summary>
		/// The window as shown, each pixel as 0xRRGGBB.
		/// </summary>
		private static Func<double, double, int> Picture()
		{
			var bitmap = OnWindow(() =>
			{
				var shown = new Bitmap(Window.Width, Window.Height);
				Window.DrawToBitmap(shown, new Rectangle(0, 0, shown.Width, shown.Height));
				return shown;
			});
			// Masks off alpha; the returned function reads the snapshot, so later steps do not
			// change it.
			return (x, y) => bitmap.GetPixel((int)x, (int)y).ToArgb() & 0xFFFFFF;
		}

		[Fact]
		public void Test1_StartDropsTheBlueBall()
		{
			// Waits for the ball's shape to exist before pausing the loop.
			Until(() => Get("player")["Object"] != "");
			Set("fps", Paused);
			Step();
			var steps = Number(Get("deley"));
			Assert.Equal("300", Get("player")["x"].ToString());
			var y = Number(Get("player")["y"]);
			// Ten plus 0.4 times the triangle number of steps: after 3 steps, 10 + 0.4 × 6 = 12.4.
			Assert.Equal(10 + 0.4 * steps * (steps + 1) / 2, y, 6);
			var shown = Picture();
			Assert.Equal(0x0099FF, shown(310, y + 10));
			Assert.Equal(0xFFFFFF, shown(310, y + 25));
			double speed;
			do
			{
				var before = Number(Get("player")["yspeed"]);
				Step();
				speed = Number(Get("player")["yspeed"]);
				// Each step adds 0.4 until the sum would reach 20, where 19 is expected instead,
				// e.g. a sum of 20.2 expects 19.
				Assert.Equal(before + 0.4 >= 20 ? 19 : before + 0.4, speed, 6);
			}
			while (speed != 19);
			Assert.Equal("Score : ", OnWindow(() => Window.Text));
		}

		[Fact]
		public void Test2_ArrowKeysSteerTheBall()
		{
			Place(300, 10, 0, 0);
			foreach (var (key, sign) in new[] { (Keys.Left, -1), (Keys.Right, 1) })
			{
				Key("OnKeyDown", key);
				Assert.Equal("true", Get("keydowns")[key.ToString()].ToString());
				// Each held step moves xspeed 0.2 toward the key's side and x by the new xspeed;
				// from 0, Left needs about 15 steps to reach -3, and Right about 30 back up to 3.
				while (Number(Get("player")["xspeed"]) * sign < 3)
				{
					var before = Get("player");
					Step();
					var after = Get("player");
					Assert.Equal(Number(before["xspeed"]) + sign * 0.2, Number(after["xspeed"]), 6);
					Assert.Equal(Number(before["x"]) + Number(after["xspeed"]), Number(after["x"]), 6);
				}
				// One more held step shows xspeed stays at 3.
				Step();
				Assert.Equal(sign * 3, Number(Get("player")["xspeed"]), 6);
				Key("OnKeyUp", key);
				Assert.Equal("false", Get("keydowns")[key.ToString()].ToString());
			}
			// With both keys released, xspeed keeps its 3 rather than slowing.
			Step();
			Assert.Equal(3, Number(Get("player")["xspeed"]), 6);
		}

		[Fact]
		public void Test3_AFallPastTheBottomBuildsANewFloor()
		{
			var colours = new Dictionary<string, int> { [""] = 0xFFFFFF, ["1"] = 0xC3C3C3, ["2"] = 0x79BCFF, ["3"] = 0xF9CE3C };
			foreach (var floors in new[] { "19", "18" })
			{
				// The text leads with the floor count and the title is empty; Fall closes the box.
				Assert.Equal(new[] { floors + " 층 째, Score : ", "" }, Fall());
				Assert.Equal(floors, Get("floors").ToString());
				Assert.Equal("0", Get("player")["y"].ToString());
				var b = Get("b");
				var shown = Picture();
				var held = new HashSet<string>();
				var rows = new HashSet<int>();
				for (var a = 0; a <= 102; a++)
				{
					for (var c = 0; c <= 101; c++)
					{
						var cell = b[a][c].ToString();
						held.Add(cell);
						if (cell != "")
						{
							rows.Add(a);
						}
						// Row 0 is skipped, and only cells wholly inside the client area are
						// sampled, at their centres.
						if (a > 0 && (a + 1) * 30 <= Window.ClientSize.Height && (c + 1) * 30 <= Window.ClientSize.Width)
						{
							Assert.Equal(colours[cell], shown(c * 30 + 15, a * 30 + 15));
						}
					}
				}
				// All four cell values must occur in rows 0 to 102.
				Assert.Equal(colours.Keys.OrderBy(value => value), held.OrderBy(value => value));
				// Filled cells must span exactly rows 1 to 101.
				Assert.Equal((1, 101), (rows.Min(), rows.Max()));
			}
		}

		[Fact]
		public void Test4_BlocksAndPadsBounceTheBall()
		{
			// Restored in finally, since Test5 looks for a coin in the real grid.
			var floor = Get("b");
			// Cell 1 below gives yspeed -8, cell 2 below gives -12, cell 1 above gives 4, and a
			// side hit turns xspeed 2 into -1.8, so x ends at 300 - 1.8 = 298.2.
			var cases = new[]
			{
				(x: 300, y: 305, xspeed: 0, row: 11, column: 10, cell: 1, speed: "yspeed", result: "-8", at: 300),
				(x: 300, y: 305, xspeed: 0, row: 11, column: 10, cell: 2, speed: "yspeed", result: "-12", at: 300),
				(x: 300, y: 294, xspeed: 0, row: 9, column: 10, cell: 1, speed: "yspeed", result: "4", at: 300),
				(x: 305, y: 300, xspeed: 2, row: 10, column: 11, cell: 1, speed: "xspeed", result: "-1.8", at: 298.2),
				(x: 294, y: 300, xspeed: -2, row: 10, column: 9, cell: 1, speed: "xspeed", result: "1.8", at: 301.8),
			};
			try
			{
				foreach (var bounce in cases)
				{
					// A number, not an array: indexing it gives empty text, so SetArrayValue makes
					// a fresh row holding one cell.
					Primitive b = 0;
					b[bounce.row] = Primitive.SetArrayValue(bounce.cell, b[bounce.row], bounce.column);
					Set("b", b);
					Place(bounce.x, bounce.y, bounce.xspeed, 0);
					Step();
					Assert.Equal(bounce.result, Get("player")[bounce.speed].ToString());
					Assert.Equal(bounce.at, Number(Get("player")["x"]), 6);
				}
			}
			finally
			{
				Set("b", floor);
			}
		}

		[Fact]
		public void Test5_ACoinScoresOnce()
		{
			var b = Get("b");
			// First cell holding 3, scanned row by row over rows 1 to 20 and columns 0 to 29;
			// First throws if there is none.
			var (row, column) = Enumerable.Range(1, 20).SelectMany(a => Enumerable.Range(0, 30).Select(c => (a, c))).First(cell => b[cell.a][cell.c] == 3);
			// The coin adds 100 minus the floor count, e.g. 82 at floor 18.
			var scores = Number(Get("scores")) + 100 - Number(Get("floors"));
			Assert.Equal(0xF9CE3C, Picture()(column * 30 + 25, row * 30 + 25));
			Place(column * 30, row * 30, 0, -0.4);
			Step();
			Assert.Equal(scores, Number(Get("scores")));
			Assert.Equal("0", Get("b")[row][column].ToString());
			Assert.Equal(0xFFFFFF, Picture()(column * 30 + 25, row * 30 + 25));
			// A second step must not score again.
			Step();
			Assert.Equal(scores, Number(Get("scores")));
			Assert.Equal("Score : " + scores, OnWindow(() => Window.Text));
		}

		[Fact]
		public void Test6_TheLastFallThanksThePlayer()
		{
			// One floor left, so the next fall is the last.
			Set("floors", 1);
			// The message stays open, so Step returns once it is seen, not when deley changes.
			Assert.Equal(new[] { "플레이 해 주셔서 감사합니다! Score : " + Get("scores").ToString(), "THANK YOU FOR PLAYING!" }, Fall(closeMessage: false));
		}
	}
}
