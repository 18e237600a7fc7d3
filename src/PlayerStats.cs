/// <summary>
/// Holds a key count, starting at one, with no behaviour.
/// </summary>
public class PlayerStats
{
    public int keys = 1;
}
