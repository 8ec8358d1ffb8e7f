/// <summary>
/// Pairs a long serial with an int port, both set by the constructor.
/// </summary>
internal struct PortId
{
    public long Serial;
    public int Port;

    public PortId(long serial, int port)
    {
        Serial = serial;
        Port   = port;
    }
}
