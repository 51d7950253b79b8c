/// <summary>
/// Holds an account's experience, gold and gem totals as plain public fields.
/// </summary>
public class AccountDB
{
    public double EXP;

    public long Gold;

    public int Gem;
}
