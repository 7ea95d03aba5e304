/// <summary>
/// Pairs a log text with one integer of data.
/// </summary>
public struct LogMessage
{
    public string Message;
    public int Data;
}
