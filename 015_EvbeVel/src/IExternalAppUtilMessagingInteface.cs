/*
 * Declares one callback that receives a byte message with its length, id, classroom and
 * destination.
 */
using System;

namespace EvbeVel
{
	public interface IExternalAppUtilMessagingInteface
	{
		void ReceiveMessage ( System.Byte[] msg,Int32 length, Int32 msgid, Object classroom, Object destination);


		
	}
}
