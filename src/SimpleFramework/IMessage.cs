/// <summary>
/// What a command or a view receives: the message's name, its payload and an optional type.
/// </summary>
public interface IMessage
{
    string Name { get; }
    object Body { get; set; }
    string Type { get; set; }
}

public class Message : IMessage
{
    public Message(string name, object body = null, string type = null)
    {
        Name = name;
        Body = body;
        Type = type;
    }

    public string Name { get; private set; }
    public object Body { get; set; }
    public string Type { get; set; }
}
