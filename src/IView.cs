/// <summary>
/// View contract that receives IMessage instances.
/// </summary>
public interface IView
{
	void OnMessage(IMessage message);
}
