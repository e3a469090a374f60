/// <summary>
/// Values of Player.rateMode (1, the default, asks again; no name is needed for it).
/// </summary>
public static class RateMode {

	// Already rated, don't ask again
	public const int Rated = 0;
	// Ask again later
	public const int Remind = 2;
}
