using System.Collections.Generic;
using IXVIRO.Enums;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;

namespace IXVIRO
{
	/// <summary>
	/// The audio operations: the multimedia client's audio utility (003) on the user's machine sets the properties
	/// of the session's audio, whose address is the session's id.
	/// </summary>
	internal class AudioOperations : IAudioOperations
	{
		private StateManager m_Manager;

		internal AudioOperations(StateManager a_Manager)
		{
			m_Manager = a_Manager;
		}

		public bool SetProperties(IClassRoom a_pClassRoom, IUser a_pUser, ISession a_pSession, IPropertyBag a_pProperties, UtilPropertySetType a_SetType)
		{
			bool set = true;
			foreach (KeyValuePair<string, object> property in ((PropertyBag)a_pProperties).Properties)
				set &= m_Manager.Call(a_pClassRoom, a_pUser, "SetAudioProperty", a_pSession.SessionId, property.Key, property.Value);
			return set;
		}
	}
}
