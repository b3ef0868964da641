namespace Observers.Interfaces
{
	/// <summary>
	/// A named message with an optional body and type.
	/// </summary>
	public interface INotification
	{
		string Name { get; }

		object Body { get; set; }

		string Type { get; set; }
	}
}
