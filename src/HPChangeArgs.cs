/// <summary>
/// Fills and returns one shared static instance, so every Make call overwrites what any earlier
/// returned reference sees.
/// </summary>
public class HPChangeArgs
{
    public HPChangeEffect effect;
    public HPChangeValueType type;
    public float value;

    private static HPChangeArgs _args = new HPChangeArgs();
    public static HPChangeArgs Make(HPChangeEffect effect, HPChangeValueType type, float value)
    {
        _args.effect = effect;
        _args.type = type;
        _args.value = value;

        return _args;
    }
}
