/// <summary>
/// Listener contract with a single reset notification.
/// </summary>
public interface ICharactertListener
{
    void OnReset();
}
