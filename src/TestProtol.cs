/// <summary>
/// Holds one static LuaStringBuffer field, which is null until assigned.
/// </summary>
public static class TestProtol
{
    public static LuaInterface.LuaStringBuffer data = null;
}
