/// <summary>
/// Process-wide state shared by the scenes and dialogs: the reference screen size, the current
/// scale ratios and the input lock.
/// </summary>
public static class GlobalState {

	// Set once by AppDirector.Awake from the first screen orientation
	public static bool CheckedAspectRatio = false;
	public static bool IsVertical = true;
	public static float OriginalWidth = 1242.0f;
	public static float OriginalHeight = 2208.0f;

	// Screen size over the reference size, refreshed by AppDirector.UpdateSize
	public static float WidthRatio = 1.0f;
	public static float HeightRatio = 1.0f;
	public static float MinRatio = 1.0f;
	public static float MaxRatio = 1.0f;

	// Drawn once at start and added to picture addresses; negative means not drawn yet
	public static int randomPreventCache = -1;

	// False while a dialog moves in or the win screen plays
	public static bool allowUserInput = true;
}
