/// <summary>
/// A long kept in memory mixed with a random key, so the plain amount is not held as is.
/// </summary>
public class SimpleLongEncrypt
{
    readonly long key = new System.Random().Next() | 1L;
    long hidden;

    public SimpleLongEncrypt()
    {
        hidden = key;
    }

    public long Value
    {
        get { return hidden ^ key; }
        set { hidden = value ^ key; }
    }
}
