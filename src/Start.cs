/// <summary>
/// Hands the process entry point straight on to _SmallBasicProgram._Main.
/// </summary>
internal static class Start
{
	private static void Main() => _SmallBasicProgram._Main();
}
