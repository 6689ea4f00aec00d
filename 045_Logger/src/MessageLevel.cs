/*
 * Severity stored under key 7; a missing member reads as Undefined.
 */
namespace Logger
{
  public enum MessageLevel : byte
  {
		Undefined = 0,
	  Error = 1,
	  Warning = 2,
	  Information = 3
  }
}
