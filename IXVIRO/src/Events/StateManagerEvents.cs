using System;
using System.Collections.Generic;
using IXVIRO.Enums;
using IXVIRO.Objects;
using Logger;

namespace IXVIRO.Events
{
	internal class StateManagerEvents : IStateManagerEvents
	{
		private List<KeyValuePair<string, Delegate>> m_Hooks = new List<KeyValuePair<string, Delegate>>();

		public event IXVIROClassRoomSessionChanged eventClassRoomSessionChanged;
		public event IXVIROSessionUserChanged eventSessionUserChanged;
		public event IXVIRODisconnected eventDisconnected;

		public void HookProperty(string a_strName, IXVIROUserPropertyChanged a_Handler)
		{
			Hook(a_strName, a_Handler);
		}

		public void HookProperty(string a_strName, IXVIROSessionPropertyChanged a_Handler)
		{
			Hook(a_strName, a_Handler);
		}

		public void UnhookProperty(string a_strName, IXVIROUserPropertyChanged a_Handler)
		{
			Unhook(a_strName, a_Handler);
		}

		public void UnhookProperty(string a_strName, IXVIROSessionPropertyChanged a_Handler)
		{
			Unhook(a_strName, a_Handler);
		}

		private void Hook(string a_strName, Delegate a_Handler)
		{
			lock (m_Hooks)
				m_Hooks.Add(new KeyValuePair<string, Delegate>(a_strName, a_Handler));
		}

		private void Unhook(string a_strName, Delegate a_Handler)
		{
			lock (m_Hooks)
			{
				int index = m_Hooks.FindIndex(delegate(KeyValuePair<string, Delegate> h) { return h.Key == a_strName && h.Value.Equals(a_Handler); });
				if (index != -1)
					m_Hooks.RemoveAt(index);
			}
		}

		internal void RaiseUserProperty(IClassRoom a_pClassRoom, IUser a_pUser, IStateList a_pValue, string a_strName, StateOperation a_Operation)
		{
			RaiseProperty(typeof(IXVIROUserPropertyChanged), a_strName, a_pClassRoom, a_pUser, a_strName, a_pValue, a_Operation);
		}

		internal void RaiseSessionProperty(IClassRoom a_pClassRoom, ISession a_pSession, IStateList a_pValue, string a_strName, StateOperation a_Operation)
		{
			RaiseProperty(typeof(IXVIROSessionPropertyChanged), a_strName, a_pClassRoom, a_pSession, a_strName, a_pValue, a_Operation);
		}

		private void RaiseProperty(Type a_HandlerType, string a_strName, params object[] a_Args)
		{
			KeyValuePair<string, Delegate>[] hooks;
			lock (m_Hooks)
				hooks = m_Hooks.ToArray();
			foreach (KeyValuePair<string, Delegate> hook in hooks)
			{
				if (a_HandlerType.IsInstanceOfType(hook.Value) && Names.Match(hook.Key, a_strName))
					Raise(hook.Value, a_Args);
			}
		}

		internal void RaiseClassRoomSessionChanged(IClassRoom a_pClassRoom, ISession a_pSession, StateOperation a_Operation)
		{
			Raise(eventClassRoomSessionChanged, a_pClassRoom, a_pSession, a_Operation);
		}

		internal void RaiseSessionUserChanged(IClassRoom a_pClassRoom, ISession a_pSession, IUser a_pUser, StateOperation a_Operation)
		{
			Raise(eventSessionUserChanged, a_pClassRoom, a_pSession, a_pUser, a_Operation);
		}

		internal void RaiseDisconnected()
		{
			Raise(eventDisconnected);
		}

		/// <summary>Calls each handler; one handler's exception doesn't keep the others from their event.</summary>
		internal static void Raise(Delegate a_Handlers, params object[] a_Args)
		{
			if (a_Handlers == null)
				return;
			foreach (Delegate handler in a_Handlers.GetInvocationList())
			{
				try
				{
					handler.DynamicInvoke(a_Args);
				}
				catch (Exception e)
				{
					LoggerClient.Log.LogError("IXVIRO", "Event handler failed: " + e.ToString());
				}
			}
		}
	}

	internal class CommonEvents : ICommonEvents
	{
		public event IXVIROSessionObjectReceived eventSessionObjectReceived;
		public event IXVIROUserObjectReceived eventUserObjectReceived;

		internal void RaiseObjectReceived(IUser a_pFrom, IClassRoom a_pClassRoom, ISession a_pSession, object a_pObject)
		{
			if (a_pSession != null)
				StateManagerEvents.Raise(eventSessionObjectReceived, a_pFrom, a_pClassRoom, a_pSession, a_pObject);
			else
				StateManagerEvents.Raise(eventUserObjectReceived, a_pFrom, a_pClassRoom, a_pObject);
		}
	}
}
