/// <summary>
/// Holds a candy shop entry's goods count and bonus goods count.
/// </summary>
public class CandyShopDB
{
    public int GoodsCount;
    public int GoodsBonusCount;
}
