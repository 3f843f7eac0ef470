/*
 * Generic multicast event wrapper. m_action starts as an empty delegate, so Invoke can be called
 * with no listeners and without a null check.
 */
using System;

using UI.Extensions;

namespace Utils
{
	/// <summary>
	/// owner will remove delegate from this class via call RemoveListener
	/// </summary>
	/// <typeparam name="TProc">T proc.</typeparam>
	public class Event<TProc>
	{
		Action<TProc> m_action = delegate {};

		public System.Action<TProc> Invoke{get{return m_action;}}

		public void AddListener(Action<TProc> proc)
		{
			m_action += proc;
		}

		public void RemoveListener(Action<TProc> proc)
		{
			m_action -= proc;
		}
	}
}
