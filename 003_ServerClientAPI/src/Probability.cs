/// <summary>
/// 確率
/// </summary>
public class Probability
{
    public string rarity_7;
    public string rarity_6;
    public string rarity_5;
    public string rarity_4;
    public string rarity_3;
    public string rarity_2;
    public string rarity_1;

    /// <summary>
    /// The index is zero-based: 0 gives rarity_1 and 6 gives rarity_7, and any value outside 0–6
    /// returns null.
    /// </summary>
    public string GetItem(int index)
    {
        switch (index)
        {
            case 0: return rarity_1;
            case 1: return rarity_2;
            case 2: return rarity_3;
            case 3: return rarity_4;
            case 4: return rarity_5;
            case 5: return rarity_6;
            case 6: return rarity_7;
            default: return null;
        }
    }
}
