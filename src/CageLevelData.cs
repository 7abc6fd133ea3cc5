/// <summary>
/// Plain holder for a cage's id, level, experience and nest count.
/// </summary>
public class CageLevelData
{
    public int id;
    public int level;
    public int exp;
    public int nestCount;
    public CageLevelData()
    {
    }
}
