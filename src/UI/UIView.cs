/*
 * Base view storing data of type T; SafeSetData runs its callback only for a non-null component.
 */
using System;
using UnityEngine;

namespace UI
{
	public abstract class UIView<T> :MonoBehaviour
	{
		protected T m_data;

		public virtual void SetData(T data)
		{
			m_data = data;
		}

		protected void SafeSetData<C>(C uiComponent, Action<C> safeCallback)
		{
			if (uiComponent != null)
			{
				safeCallback(uiComponent);
			}
		}
	}
}
