/// <summary>
/// Shared scaling constants, one integer and one float, both 100000.
/// </summary>
public class EDTConst
{
    public const int SCOPE_INT = 100000;
    public const float SCOPE_FLOAT = 100000f;
}
