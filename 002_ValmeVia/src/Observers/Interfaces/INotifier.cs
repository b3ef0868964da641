namespace Observers.Interfaces
{
	/// <summary>
	/// Sends notifications by name, with an optional body and type.
	/// </summary>
	public interface INotifier
	{
		void SendNotification ( string notificationName );

		void SendNotification ( string notificationName, object body );

		void SendNotification ( string notificationName, object body, string type );
	}
}
