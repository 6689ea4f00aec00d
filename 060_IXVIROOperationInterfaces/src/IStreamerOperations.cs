/*
 * Declares streamer control for a classroom destination: joining, starting and stopping streams,
 * with server and stream descriptions passed as untyped Hashtables. It also manages the server
 * list and configures a local streamer by id and config file path.
 */
using System.Collections;


namespace IXVIRO.OperationInterfaces
{
	public interface IStreamerOperations
	{
        IXVIRO.Events.IStreamerEvents	Events			{ get; }

		void						Join(	IXVIRO.Objects.IClassRoom	a_pClassRoom, 
										IXVIRO.Objects.IItem			a_pDestination,
										Hashtable					a_pServer,
										Hashtable					a_StreamInfo);
		
		void						Start(	IXVIRO.Objects.IClassRoom	a_pClassRoom,
										IXVIRO.Objects.IItem			a_pDestination,
										Hashtable					a_pServer,
										Hashtable					a_StreamInfo);
		
		/// <summary>
		/// Stop has two forms: this one identifies the stream by server and stream Hashtables, and
		/// the next by classroom and destination.
		/// </summary>
		void						Stop(	Hashtable					a_pServer,
											Hashtable					a_pStream);
		
		void						Stop(	IXVIRO.Objects.IClassRoom a_pClassRoom, 
											IXVIRO.Objects.IItem a_pDestination);
		
        void						GetServers();
		
		void						ConfigureLocalStreamer(int a_iStreamerId);

		void						SetLocalStreamerConfigFilePath(string	a_Path);

		void						AddServer(Hashtable	a_Server);

		void						RemoveServer(string	a_Server);
	}
}
