/// <summary>
/// Unit selector for TransferSpeed.GetRate; Nanoseconds has no case of its own there and falls to
/// the default branch.
/// </summary>
public enum TimeFormat
{
	Milliseconds = 0,
	Nanoseconds = 1,
	Seconds = 2,
}
