/// <summary>
/// Status code that the Japan SDK callbacks use to mean success: zero.
/// </summary>
public class JapanStatusCode
{
    public const int SUCCESS = 0;
}
