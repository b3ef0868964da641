using Observers.Interfaces;

namespace Observers
{
	public class Notifier : INotifier
	{
		/// <summary>
		/// Facade.Instance is read once when the Notifier is created, and every SendNotification
		/// overload forwards to that same facade unchanged.
		/// </summary>
		private IFacade m_facade = Observers.Facade.Instance;
		
		/// <summary>
		/// Creates and broadcasts a <c>Notification</c>.
		/// </summary>
		/// <remarks>
		/// A <c>Notification</c> is sent to interested listeners.
		/// </remarks>
		/// <param name="notificationName">The name of the notification to send.</param>
		public virtual void SendNotification ( string notificationName )
		{
			// This overload leaves the body and type out, and the two longer ones add them in
			// order.
			m_facade.SendNotification(notificationName);
		}
		
		
		/// <summary>
		/// Creates and broadcasts a <c>Notification</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// A <c>Notification</c> is sent to interested listeners.
		/// </para>
		/// </remarks>
		/// <param name="notificationName">The name of the notification to send.</param>
		/// <param name="body">The body of the notification (optional).</param>
		public virtual void SendNotification ( string notificationName, object body )
		{
			m_facade.SendNotification(notificationName, body);
		}
		
		
		/// <summary>
		/// Creates and broadcasts a <c>Notification</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// A <c>Notification</c> is sent to interested listeners.
		/// </para>
		/// </remarks>
		/// <param name="notificationName">The name of the notification to send.</param>
		/// <param name="body">The body of the notification (optional).</param>
		/// <param name="type">The type of the notification (optional).</param>
		public virtual void SendNotification ( string notificationName, object body, string type )
		{
			m_facade.SendNotification( notificationName, body, type );
		}
		
		
		/// The Facade.
		private IFacade Facade
		{
			get { return m_facade; }
		}
	}
}
