/*
 * Names the three jobs a queued streamer request can ask for.
 */
namespace RequestKinds
{
	internal enum RequestKind
	{
		NewLocal = 0,
		SettingsForm = 1,
		Command = 2
	}
}
