namespace UpdateProtocol
{
	/// <summary>
	/// Update Property Types, local private to module implementation
	/// </summary>
	internal enum PacketField: int
	{
		  QueryUpdate		= 0x00,
	    UpdatePath		= 0x01,
	    UpdateFile		= 0x02
	}
}
