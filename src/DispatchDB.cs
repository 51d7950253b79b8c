/// <summary>
/// Holds one dispatch option: zombie ID limit, minutes and allowed count.
/// </summary>
public class DispatchDB
{
    public int MaxAllowZombieID;
    public int Minutes;
    public int AllowCount;
}
