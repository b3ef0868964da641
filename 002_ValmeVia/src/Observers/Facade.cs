using System;
using System.Collections.Generic;
using Observers.Interfaces;

namespace Observers
{
	/// <summary>
	/// Delivers each notification to the observers registered under its name, in the order they
	/// were registered. A name nobody registered is dropped.
	/// </summary>
	public class Facade : IFacade
	{
		private static Facade m_instance;

		private Dictionary<string, List<Func<INotification, bool>>> m_observers = new Dictionary<string, List<Func<INotification, bool>>>();

		public static Facade Instance
		{
			get
			{
				if (m_instance == null)
					m_instance = new Facade();
				return m_instance;
			}
		}

		public void RegisterObserver ( string notificationName, Func<INotification, bool> observer )
		{
			List<Func<INotification, bool>> list;
			if (!m_observers.TryGetValue(notificationName, out list))
			{
				list = new List<Func<INotification, bool>>();
				m_observers[notificationName] = list;
			}
			list.Add(observer);
		}

		public void SendNotification ( string notificationName )
		{
			SendNotification(notificationName, null, null);
		}

		public void SendNotification ( string notificationName, object body )
		{
			SendNotification(notificationName, body, null);
		}

		public void SendNotification ( string notificationName, object body, string type )
		{
			List<Func<INotification, bool>> list;
			if (!m_observers.TryGetValue(notificationName, out list))
				return;

			// A copy, so an observer may register another one while this runs.
			INotification note = new Notification(notificationName, body, type);
			foreach (Func<INotification, bool> observer in list.ToArray())
				observer(note);
		}
	}
}
