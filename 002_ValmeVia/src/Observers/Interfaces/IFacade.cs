namespace Observers.Interfaces
{
	/// <summary>
	/// The single entry point that notifications are sent through.
	/// </summary>
	public interface IFacade : INotifier
	{
	}
}
