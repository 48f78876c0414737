/// <summary>
/// Contract with one Register method for a Lua wrapper.
/// </summary>
public interface ILuaWrap
{
	void Register();
}
