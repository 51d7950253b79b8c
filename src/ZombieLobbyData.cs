/// <summary>
/// One zombie the user owns: its ID, its serial (never reused), and whether it is locked or away
/// on a dispatch.
/// </summary>
public class ZombieLobbyData
{
    public int ID;
    public long Serial;
    public bool IsLock;
    public bool IsDispatched;

    public ZombieLobbyData(int id, long serial) : this(id, serial, false, false) { }

    public ZombieLobbyData(int id, long serial, bool isLock, bool isDispatched)
    {
        ID = id;
        Serial = serial;
        IsLock = isLock;
        IsDispatched = isDispatched;
    }
}
