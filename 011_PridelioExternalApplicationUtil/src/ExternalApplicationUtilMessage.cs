using System;
using System.Data;

namespace Pridelio.ExternalApplicationUtil
{
	/// <summary>
	/// Message sent between the SYNEVEL side and the external application side
	/// </summary>
	[Serializable()]
	public class ExternalApplicationUtilMessage
	{

        #region Variables

        private byte[] payload;
        private object classroom;
        private object destination;
        private int messageId;
        private int utilId;
        private int fromUtilId;
        [NonSerialized]
        public byte[] originalData;

        #endregion // Variables

        /// <summary>
		/// Class constructor
		/// </summary>
        public ExternalApplicationUtilMessage()
		{}

		#region Properties

        #region Get/Set methods

        /// <summary>
        /// Payload array
        /// </summary>
        public byte[] Payload
        {
            get { return payload; }
            set { payload = value; }
        }

        /// <summary>
        /// Payload length
        /// </summary>
        public int PayloadLength
        {
            get 
            { 
                if (payload == null)
                    return 0;

                return payload.Length; 
            }
        }

        /// <summary>
        /// source object for the data sent from SYNEVEL to AppSide
        /// </summary>
        public object Classroom
        {
            get { return classroom; }
            set { classroom = value; }
        }

        /// <summary>
        /// destination object for the data sent from SYNEVEL to AppSide
        /// </summary>
        public object Destination
        {
            get { return destination; }
            set { destination = value; }
        }

        /// <summary>
        /// Id of the message
        /// </summary>
        public int MessageId
        {
            get { return messageId; }
            set { messageId = value; }
        }

        /// <summary>
        /// Id of the util type owning this command
        /// </summary>
        public int UtilId
        {
            get { return utilId; }
            set { utilId = value; }
        }

        /// <summary>
        /// From util type id
        /// </summary>
        public int FromUtilId
        {
            get { return fromUtilId; }
            set { fromUtilId = value; }
        }

		#endregion // Get/Set methods
		
        #endregion // Properties

        #region Methods

        /// <summary>
        /// Serialize message
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            byte[] returnStr = null;
            try
            {
                System.IO.MemoryStream mem = new System.IO.MemoryStream();
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                serializer.Serialize(mem, this);
                returnStr = mem.GetBuffer();
                if (mem.Position < returnStr.Length)
                {
                    byte[] tmpBytes = new byte[mem.Position];
                    Array.Copy(returnStr, 0, tmpBytes, 0, mem.Position);
                    returnStr = tmpBytes;
                }
            }
            catch (System.InvalidOperationException e)
            {
                throw new ApplicationException("Message serialization failed.", e);
            }
            catch (System.Exception e)
            {
                throw new ApplicationException("Message serialization failed.", e);
            }
            originalData = returnStr;


            return returnStr;
        }

        /// <summary>
        /// Deserialize message
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static ExternalApplicationUtilMessage ParseMessage(ref byte[] bytes)
        {
            ExternalApplicationUtilMessage returnMessage = null;
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            serializer.Binder = new MessageBinder(typeof(ExternalApplicationUtilMessage), typeof(string));
            System.IO.MemoryStream mem = new System.IO.MemoryStream(bytes);

            try
            {
                mem.Position = 0;
                returnMessage = (ExternalApplicationUtilMessage)serializer.Deserialize(mem);
            }
            catch (System.InvalidOperationException e)
            {
                throw new ApplicationException("Message serialization failed.", e);
            }
            catch (System.Exception e)
            {
                throw new ApplicationException("Message serialization failed.", e);
            }

            returnMessage.originalData = bytes;

            return returnMessage;
        }

        /// <summary>
        /// Adds ExternalApplicationUtilMessage header
        /// </summary>
        /// <param name="data"></param>
        /// <param name="datalen"></param>
        /// <returns></returns>
        public static byte[] AddHeader(byte[] data, int datalen)
        {
            int byteTotal = datalen + 5; //5 = 1 byte for "#" and four bytes for length field
            byte[] msgWithHeader = new byte[byteTotal];
            msgWithHeader[0] = (byte)'#';
            Array.Copy(System.BitConverter.GetBytes(datalen), 0, msgWithHeader, 1, 4);
            if (datalen > 0)
            {
                Array.Copy(data, 0, msgWithHeader, 5, datalen);
            }

            return msgWithHeader;
        }

        /// <summary>
        /// Admits only the types given: for a message, the message itself and the strings that
        /// both sides put in Classroom and Destination
        /// </summary>
        public sealed class MessageBinder : System.Runtime.Serialization.SerializationBinder
        {
            private readonly Type[] types;

            public MessageBinder(params Type[] types)
            {
                this.types = types;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in types)
                {
                    if (type.FullName == typeName && type.Assembly.GetName().Name == new System.Reflection.AssemblyName(assemblyName).Name)
                    {
                        return type;
                    }
                }

                throw new System.Runtime.Serialization.SerializationException("Unexpected type in message: " + typeName);
            }
        }

        #endregion // Methods
	}
}
