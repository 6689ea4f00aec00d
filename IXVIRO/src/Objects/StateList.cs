using System;
using System.Collections.Generic;

namespace IXVIRO.Objects
{
	/// <summary>
	/// A node of a classroom's, session's or user's state tree. The root has the empty name;
	/// every other node has its full path ("Poll/Answers/x").
	/// </summary>
	[Serializable]
	internal class StateList : IStateList
	{
		private string m_strName;
		private object m_Value;
		private bool m_bHasValue;
		private User m_Creator;
		private bool m_bVisibleToAll;
		private List<StateList> m_Children = new List<StateList>();

		internal StateList(string a_strName)
		{
			m_strName = a_strName;
		}

		public object Value
		{
			get { return m_Value; }
		}

		public IUser Creator
		{
			get { return m_Creator; }
		}

		public int Count
		{
			get { return m_Children.Count; }
		}

		public IStateList GetStateListInterface(int a_iIndex)
		{
			return m_Children[a_iIndex];
		}

		public object GetProperty(string a_strName)
		{
			StateList node = Find(a_strName, false);
			return node == null ? null : node.m_Value;
		}

		public IStateList GetStateInterface(string a_strName)
		{
			return Find(a_strName, false);
		}

		internal string Name
		{
			get { return m_strName; }
		}

		internal bool VisibleToAll
		{
			get { return m_bVisibleToAll; }
		}

		/// <summary>Finds a node by its path below this node, creating the missing nodes if asked.</summary>
		private StateList Find(string a_strName, bool a_bCreate)
		{
			StateList node = this;
			foreach (string part in a_strName.Split(Names.Separator))
			{
				string name = node.m_strName.Length == 0 ? part : node.m_strName + Names.Separator + part;
				StateList child = node.m_Children.Find(delegate(StateList c) { return c.m_strName == name; });
				if (child == null)
				{
					if (!a_bCreate)
						return null;
					child = new StateList(name);
					node.m_Children.Add(child);
				}
				node = child;
			}
			return node;
		}

		internal StateList Set(string a_strName, object a_Value, User a_Creator, bool a_bVisibleToAll)
		{
			StateList node = Find(a_strName, true);
			node.m_Value = a_Value;
			node.m_bHasValue = true;
			node.m_Creator = a_Creator;
			node.m_bVisibleToAll = a_bVisibleToAll;
			return node;
		}

		/// <summary>Removes a node with all the nodes below it; hands back those that held a value.</summary>
		internal List<StateList> Remove(string a_strName)
		{
			List<StateList> removed = new List<StateList>();
			int last = a_strName.LastIndexOf(Names.Separator);
			StateList parent = last < 0 ? this : Find(a_strName.Substring(0, last), false);
			StateList node = parent == null ? null : parent.Find(a_strName.Substring(last + 1), false);
			if (node != null)
			{
				parent.m_Children.Remove(node);
				node.Collect(removed);
			}
			return removed;
		}

		private void Collect(List<StateList> a_List)
		{
			if (m_bHasValue)
				a_List.Add(this);
			foreach (StateList child in m_Children)
				child.Collect(a_List);
		}
	}
}
