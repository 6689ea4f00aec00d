/*
 * Two result codes: NO_ERROR is zero and SERVICE_NOT_AVAIL is one.
 */
namespace EvbeVel
{
	public enum ErrorCode
	{NO_ERROR=0,SERVICE_NOT_AVAIL};
}
