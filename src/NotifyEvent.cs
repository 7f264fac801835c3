/// <summary>
/// Event record holding a type, a sender and an optional args array; Clone shares that same array,
/// and ToString prints args by its array type, not its contents.
/// </summary>
public class NotifyEvent
{
    public NotifyType type;
    public object[] args;
    public object sender;

    public override string ToString()
    {
        return string.Format("{0}[{1}:{2}]", type, sender, args);
    }

    public NotifyEvent Clone()
    {
        return new NotifyEvent(type, args, sender);
    }

    /// <summary>
    /// args stays null with this constructor.
    /// </summary>
    public NotifyEvent(NotifyType type, object sender)
    {
        this.type = type;
        this.sender = sender;
    }

    public NotifyEvent(NotifyType type, object[] args, object sender)
    {
        this.type = type;
        this.args = args;
        this.sender = sender;
    }
}
