/// <summary>
/// Command contract that executes against an IMessage.
/// </summary>
public interface ICommand
{
	void Execute(IMessage message);
}
