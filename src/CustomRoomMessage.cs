/*
 * Holds one custom room message read from a Lua table; From overwrites all three fields.
 */
using LuaInterface;

public class CustomRoomMessage
{
    public int sender;
    public string type;
    public string message;

    public CustomRoomMessage()
    {

    }

    public void From(LuaTable data)
    {
        this.sender = data.GetIntLoosely("sender");
        this.type = data.GetStringLoosely("type");
        this.message = data.GetStringLoosely("message");
    }
}
