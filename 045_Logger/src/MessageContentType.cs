/*
 * Content kind, stored as a single byte under key 8.
 */
namespace Logger
{
	public enum MessageContentType : byte
	{
		Unspecified = 0,
		Text = 1
	}
}
