using Microsoft.SmallBasic.Library;
using Microsoft.SmallBasic.Library.Internal;

/// <summary>
/// Arcade ball game on one grid b, where cell values mean 0 empty, 1 block, 2 jump pad and 3 coin.
/// Each fall below y 1000 builds a new floor, and falling past the last floor ends the program.
/// </summary>
internal sealed class _SmallBasicProgram
{
	/// <summary>
	/// Booleans are stored as the text "false" and "true", so key states are compared against these
	/// two values rather than C# bools.
	/// </summary>
	private static Primitive @false;
	private static Primitive @true;
	/// <summary>
	/// Coins add (100 - floors) each, so they are worth more as floors counts down. At 19 floors a
	/// coin adds 81.
	/// </summary>
	private static Primitive scores;
	/// <summary>
	/// Floors left. Starts at 20 and mapreset lowers it by one per fall; the fall that happens with
	/// 1 floor left ends the game.
	/// </summary>
	private static Primitive floors;
	private static Primitive keydowns;
	private static Primitive keye;
	/// <summary>
	/// Grid cells per side, set to 100 by mapreset, so rows and columns run 0 to 101.
	/// </summary>
	private static Primitive size;
	/// <summary>
	/// Pixel width of one grid cell, set to 30 by mapreset.
	/// </summary>
	private static Primitive drawdistance;
	/// <summary>
	/// Pixel offset of the grid's top-left corner.
	/// </summary>
	private static Primitive map;
	/// <summary>
	/// Row counter while a floor is built and drawn.
	/// </summary>
	private static Primitive a;
	/// <summary>
	/// Grid of cell values, indexed row then column, b[row][col].
	/// </summary>
	private static Primitive b;
	/// <summary>
	/// Column counter while a floor is built and drawn.
	/// </summary>
	private static Primitive c;
	/// <summary>
	/// Busy-wait iterations per game step. One step runs each time fpstick reaches 20000, so game
	/// speed depends on how fast the loop spins.
	/// </summary>
	private static Primitive fps;
	private static Primitive fpstick;
	/// <summary>
	/// Unused.
	/// </summary>
	private static Primitive ddy;
	/// <summary>
	/// Counts game steps.
	/// </summary>
	private static Primitive deley;
	/// <summary>
	/// Counts game steps and rolls over into seconds every 60 steps.
	/// </summary>
	private static Primitive miliseconds;
	private static Primitive seconds;
	private static Primitive player;
	/// <summary>
	/// Pixel size of the whole grid (size * drawdistance). Dividing a pixel coordinate by mwh and
	/// multiplying by size gives a cell index: x 300 with 30-pixel cells gives floor(0.5 + 10) =
	/// cell 10.
	/// </summary>
	private static Primitive mwh;
	
	/// <summary>
	/// Game loop. fpstick resets to 0 inside the step, so the outer while never exits on its own;
	/// the game ends only through Program.End in mapreset.
	/// </summary>
	internal static void _Main()
	{
		// The order of steps inside the loop matters. Input, then gravity capped just below the
		// ball height (to stop it skipping a cell), then cell checks, then movement. A pad (2) or
		// block (1) under the ball bounces it up, a block above pushes it down, and a side block
		// reverses xspeed with a 0.2 loss. A coin (3) is cleared from b and painted over so it
		// scores only once.
		SmallBasicApplication.BeginProgram();
		// false에 false 텍스트 입력.
		@false = "false";
		// true에 true 텍스트 입력.
		@true = "true";
		// Keyboard에서 Key Down이 움직일 시 실행 하는 명령.
		GraphicsWindow.KeyDown += keydownevent;
		// Keyboard에서 Key Up이 움직일 시 실행 하는 명령.
		GraphicsWindow.KeyUp += keyupevent;
		// keydowns[enbled]에 true 값 입력.
		keydowns[("enbled")] = @true;
		// keye에 텍스트 입력.
		keye = "";
		// floors에 변수 입력.
		floors = 20;
		// fps에 변수 입력.
		fps = 20000;
		// fpstick에 변수 입력.
		fpstick = 0;
		// ddy에 변수 입력.
		ddy = 2;
		// deley에 변수 입력.
		deley = 0;
		// true에 true 텍스트 입력.
		@true = "true";
		// false에 false 텍스트 입력.
		@false = "false";
		// GraphicsWindow에서 위치 Top값에 기본 값 입력.
		GraphicsWindow.Top = 0;
		// GraphicsWindow에서 위치 Left값에 기본 값 입력.
		GraphicsWindow.Left = 0;
		// GraphicsWindow에서 크기 Width값에 Desktop의 크기에서 Width값 입력.
		GraphicsWindow.Width = Desktop.Width;
		// GraphicsWindow에서 크기 Height값에 deskTop의 크기에 Height값 입력.
		GraphicsWindow.Height = Desktop.Height;
		// GraphicsWindow의 폰 글꼴을 맑은 고딕 글꼴로 변경.
		GraphicsWindow.FontName = "맑은 고딕";
		// GraphicsWindow의 폰트 크기을 기본 크기 16으로 변경.
		GraphicsWindow.FontSize = 16;
		// GraphicsWindow의 글꼴 굵기 false값 변경.
		GraphicsWindow.FontBold = @false;
		// miliseconds에 기본 값을 입력.
		miliseconds = 0;
		// seconds에 기본 값을 입력.
		seconds = 0;
		// player[x]에 300을 입력.
		player[("x")] = 300;
		// player[y]에 10을 입력.
		player[("y")] = 10;
		// player[width]에 20을 입력.
		player[("width")] = 20;
		// player[height]에 20을 입력.
		player[("height")] = 20;
		// player[rotation]에 기본 값인 0을 입력.
		player[("rotation")] = 0;
		// player[xspeed]에 기본 값인 0을 입력.
		player[("xspeed")] = 0;
		// player[yspeed]에 기본 값인 0을 입력.
		player[("yspeed")] = 0;
		// brushcolor에 RGB 색상 코드 #0099ff을 입력(파란색).
		GraphicsWindow.BrushColor = ("#0099FF");
		// player[Object]에 player의 width, height 크기의 원 입력.
		player[("Object")] = Shapes.AddEllipse(player[("width")], player[("height")]);
		
		// FPSTICK이 FPS보다 작은 동안 반복.
		while ((fpstick < fps)) {
			// fpstick의 값에 1을 더함.
			fpstick += 1;
			// If FPSTICK이 FPS보다 크거나 같다면.
			if ((fpstick >= fps)) {
				// FPSTICK에 변수 0을 입력.
				fpstick = 0;
				// DELEY의 값 1을 더함.
				deley += 1;
				// MILISECONDS의 값 1을 더함.
				miliseconds += 1;
				// If MILISECONDS가 60보다 크거나 같다.
				if ((miliseconds >= 60)) {
					// SECONDS의 값에 1을 더함.
					seconds += 1;
					// MILISECONDS에 0을 입력.
					miliseconds = 0;
				}
				// if문에 and 사용. keydowns값과 xspeed의 값이 둘 다 만족 한다면.
				if (((keydowns[("Left")] == @true) && (player[("xspeed")] > -3))) {
					// player xspeed의 값에 0.2을 뺌.
					player[("xspeed")] = (player[("xspeed")] - 0.2);
				} else if (((keydowns[("Right")] == @true) && (player[("xspeed")] < 3))) {
					// player xspeed의 값에 0.2를 더함.
					player[("xspeed")] = (player[("xspeed")] + 0.2);
				}
				// Player yspeed의 값에 0.4를 더함.
				player[("yspeed")] = (player[("yspeed")] + 0.4);
				// If player yspeed의 값이 Player height의 값보다 크거나 같다면.
				if ((player[("yspeed")] >= player[("height")])) {
					// player yspeed에 player height의 값에서 1을 뺀 값을 입력.
					player[("yspeed")] = (player[("height")] - 1);
				}
				// MWH에 SIZE의 값과 drawdistance의 값을 곱한 값을 입력.
				mwh = (size * drawdistance);
				// Title에 텍스트 Score : 와 scores의 인수 값을 종합.
				GraphicsWindow.Title = ("Score : " + scores);
				
				// If player 아래쪽 칸의 b 값이 2와 같다면.
				if ((b[Math.Floor(0.5 + (player[("y")] + (player[("width")] / 2)) / mwh * size)][Math.Floor(0.5 + player[("x")] / mwh * size)] == 2)) {
					// player yspeed에 -12를 입력.
					player[("yspeed")] = -12;
				}
				// If player가 있는 칸의 b 값이 3과 같다면.
				if ((b[Math.Floor(0.5 + player[("y")] / mwh * size)][Math.Floor(0.5 + player[("x")] / mwh * size)] == 3)) {
					// 출력을 흰색으로 지정.
					GraphicsWindow.BrushColor = "white";
					// scores의 값에 100에서 floors의 값을 뺀 값을 더함.
					scores += (1 * (100 - floors));
					// b에서 player가 있는 칸의 값에 0을 입력.
					b[Math.Floor(0.5 + player[("y")] / mwh * size)] = Primitive.SetArrayValue(0, b[Math.Floor(0.5 + player[("y")] / mwh * size)], Math.Floor(0.5 + player[("x")] / mwh * size));
					// player가 있는 칸을 흰색 사각형으로 채움.
					GraphicsWindow.FillRectangle((Math.Floor(0.5 + player[("x")] / mwh * size) * drawdistance), (Math.Floor(0.5 + player[("y")] / mwh * size) * drawdistance), drawdistance, drawdistance);
				}
				// If player 아래쪽 칸의 b 값이 1과 같다면.
				if ((b[Math.Floor(0.5 + (player[("y")] + (player[("width")] / 2)) / mwh * size)][Math.Floor(0.5 + player[("x")] / mwh * size)] == 1)) {
					// player yspeed에 -8을 입력.
					player[("yspeed")] = -8;
				}
				// If player 위쪽 칸의 b 값이 1과 같다면.
				if ((b[Math.Floor(0.5 + (player[("y")] - (player[("width")] / 2)) / mwh * size)][Math.Floor(0.5 + player[("x")] / mwh * size)] == 1)) {
					// player yspeed에 4로 입력.
					player[("yspeed")] = 4;
				}
				// If player 오른쪽 칸의 b 값이 1과 같다면.
				if ((b[Math.Floor(0.5 + player[("y")] / mwh * size)][Math.Floor(0.5 + (player[("x")] + (player[("width")] / 2)) / mwh * size)] == 1)) {
					// player의 x에 player가 있는 칸의 x 위치(칸 번호와 drawdistance를 곱한 값)를 입력.
					player[("x")] = (Math.Floor(0.5 + player[("x")] / mwh * size) * drawdistance);
					// player xspeed에 xspeed 절댓값의 음수에 0.2를 더한 값을 입력.
					player[("xspeed")] = (-Math.Abs(player[("xspeed")]) + 0.2);
				}
				// If player 왼쪽 칸의 b 값이 1과 같다면.
				if ((b[Math.Floor(0.5 + player[("y")] / mwh * size)][Math.Floor(0.5 + (player[("x")] - (player[("width")] / 2)) / mwh * size)] == 1)) {
					// player의 x에 player가 있는 칸의 x 위치(칸 번호와 drawdistance를 곱한 값)를 입력.
					player[("x")] = (Math.Floor(0.5 + player[("x")] / mwh * size) * drawdistance);
					// player xspeed에 xspeed 절댓값에서 0.2를 뺀 값을 입력.
					player[("xspeed")] = (Math.Abs(player[("xspeed")]) - 0.2);
				}
				// player의 x 값에 player xspeed의 값을 더함.
				player[("x")] = (player[("x")] + player[("xspeed")]);
				// player의 y 값에 player yspeed의 값을 더함.
				player[("y")] = (player[("y")] + player[("yspeed")]);
				// if문 시작. Player의 y값이 1000보다 크다면.
				if ((player[("y")] > 1000)) {
					// Player y speed에 기본값인 0 입력.
					player[("yspeed")] = 0;
					// Player의 y에 기본값인 0 입력.
					player[("y")] = 0;
					// Mapreset.
					mapreset();
				}
				// Move, player의 Object의 값, Player의 x값, player의 y값 입력.
				Shapes.Move(player[("Object")], player[("x")], player[("y")]);
				// Player object값 의 값을 player rotation에 값으로 Rotate.
				Shapes.Rotate(player[("Object")], player[("rotation")]);
			}
		}
		// TextWindow가 보이면 일시 중지.
		TextWindow.PauseIfVisible();
		SmallBasicApplication.EndProgram();
	}
	
	
	/// <summary>
	/// Marks the last pressed key as held.
	/// </summary>
	internal static void keydownevent()
	{
		// keye에 GraphicsWindow에서 마지막으로 누른 키 입력.
		keye = GraphicsWindow.LastKey;
		// keydowns[keye]에 true 입력.
		keydowns[keye] = @true;
	}
	
	/// <summary>
	/// Clears the held flag for the released key. GraphicsWindow.LastKey is read here as the
	/// released key.
	/// </summary>
	internal static void keyupevent()
	{
		// keye에 GraphicsWindow에서 마지막으로 누른 키 입력.
		keye = GraphicsWindow.LastKey;
		// keydowns[keye]에 false 입력.
		keydowns[keye] = @false;
	}
	
	/// <summary>
	/// With floors left, it lowers the count, shows the score, paints the old grid white and builds
	/// a new random floor. Each cell is a block or pad with chance 1 in (15 + floors/4), a pad in 1
	/// of 5 of those. A coin (chance 1 in 30) then overwrites whatever the cell held. Rows are
	/// filled 1 to 101 because a is raised before use. With no floors left, it shows the final
	/// score and ends the program.
	/// </summary>
	internal static void mapreset()
	{
		// If문 시작. floor의 값이 1보다 크다면.
		if ((floors > 1)) {
			// keydowns의 Left값 false로 입력.
			keydowns[("Left")] = @false;
			// keydowns의 Right값 false로 입력.
			keydowns[("Right")] = @false;
			// floors의 값에서 1을 뺌.
			floors = (floors - 1);
			// 메시지 창을 띄우고, floors값과 텍스트 " 층 째, Score : " 과 scores의 값을 종합하여 대화 창을 띄움.
			GraphicsWindow.ShowMessage(((floors + " 층 째, Score : ") + scores), "");
			// BrushColor에 색상 white을 입력. (흰색)
			GraphicsWindow.BrushColor = "white";
			// 사각형 채우기에 인수 값인 1. 0, 2. 0, 3. size와 drawdistance을 곱한 값 4. size와 drawdistance을 곱한 값을 입력.
			GraphicsWindow.FillRectangle(0, 0, (size * drawdistance), (size * drawdistance));
			// size 값에 100 값 입력.
			size = 100;
			// drawdistance의 값을 30으로 입력.
			drawdistance = 30;
			// map의 x에 기본값인 0을 입력.
			map[("x")] = 0;
			// map의 y에 기본값 0을 입력.
			map[("y")] = 0;
			// a에 기본값인 0을 입력.
			a = 0;
			// b에 기본값인 0을 입력.
			b = 0;
			// c에 기본값인 0을 입력.
			c = 0;
			
			// a의 값이 size의 값보다 작거나 같다면.
			while ((a <= size)) {
				// a의 값에 1을 더함.
				a += 1;
				// c의 값에 0을 입력.
				c = 0;
				
				// C의 값이 Size의 값보다 작거나 같은 동안 반복.
				while ((c <= size)) {
					// If 15에 floors를 4로 나눈 값을 더한 범위의 난수가 1이라면.
					if ((Math.GetRandomNumber(15 + (floors / 4)) == 1)) {
						// If 5 범위의 난수가 1이라면.
						if ((Math.GetRandomNumber(5) == 1)) {
							// b에서 a, c값을 왼쪽 값 [a][c]에 2 값 입력.
							b[a] = Primitive.SetArrayValue(2, b[a], c);
						} else {
							// b에서 a의 c의 값을 왼쪽 [a] , [c]에 1값 입력.
							b[a] = Primitive.SetArrayValue(1, b[a], c);
						}
					}
					// 만약 30 범위의 난수가 1이라면.
					if ((Math.GetRandomNumber(30) == 1)) {
						// b에서 a, c값을 [a][c]에 3값 입력.
						b[a] = Primitive.SetArrayValue(3, b[a], c);
					}
					// c의 값에 1을 더함.
					c += 1;
				}
			}
			// a의 값을 기본 값 0 값 설정.
			a = 0;
			// a의 값이 Size값보다 작가나 같았을 때.
			while ((a <= size)) {
				// a의 값에 1을 더함.
				a += 1;
				// c의 값을 기본 값 0으로 함.
				c = 0;
				
				// C의 값이 size의 값보다 작거나 같을 루프 실행.
				while ((c <= size)) {
					// If문 시작 b의 왼쪽[a] , [c]의 값이 1이라면.
					if ((b[a][c] == 1)) {
						// BrushColor에 색상코드 #C3C3C3을 입력.
						GraphicsWindow.BrushColor = "#C3C3C3";
						// FillRectangle 에 Map의 x, c 에 drawdistance의 곱한 값, map의 y, a값을 곱한 값, drawdistance, drawdistance 값.
						GraphicsWindow.FillRectangle((map[("x")] + (c * drawdistance)), (map[("y")] + (a * drawdistance)), drawdistance, drawdistance);
					}
					// If문 시작 b 의 왼쪽[a],[c]의 값이 2이라면 사실.
					if ((b[a][c] == 2)) {
						// 색상 코드 #79BCFF을 BrushColor에 입력.
						GraphicsWindow.BrushColor = "#79BCFF";
						// 직사각형에 Map의 x[c], drawdistance를 곱한 값, map의 y, a의 값을 곱한 값, drawdistance, drawdistance 값 인수 변수.
						GraphicsWindow.FillRectangle((map[("x")] + (c * drawdistance)), (map[("y")] + (a * drawdistance)), drawdistance, drawdistance);
					}
					// If문 시작 b의 [a],[c] 왼쪽 값이 3과 같다면 실행.
					if ((b[a][c] == 3)) {
						// #F9CE3C를 BrushColor에 색상 코드 입력.
						GraphicsWindow.BrushColor = "#F9CE3C";
						// FillEllipse에 map의 x, c, drawdistance를 곱한 값, map의 y, a값 곱한 값, drawdistance, drawdistance값 입력.
						GraphicsWindow.FillEllipse((map[("x")] + (c * drawdistance)), (map[("y")] + (a * drawdistance)), drawdistance, drawdistance);
					}
					// C의 값에 1씩 더함.
					c += 1;
				}
			}
			// Else문 시작.
		} else {
			// 대화창을 화면에 띄우고, 텍스트 "플레이 해 주셔서 감사합니다! Score : "와 scores의 값을 종합함.
			GraphicsWindow.ShowMessage("플레이 해 주셔서 감사합니다! Score : " + scores, "THANK YOU FOR PLAYING!");
			// 프로그램 종료.
			Program.End();
		}
	}
}
