namespace NDxsPlay
{
	/// <summary>
	/// A buffer of streamed audio for a pipe. Audio (here) and CDxShHelper (033, which uses NDxsPlay) hand their
	/// stream data to it.
	/// </summary>
	public delegate void dataIn(byte[] aData, int pipeId);
}
