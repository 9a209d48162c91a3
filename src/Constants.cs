/// <summary>
/// Holds compile-time settings; DoUpdateLoop is a constant fixed at true.
/// </summary>
static class Constants {
	public const bool DoUpdateLoop = true;
}
