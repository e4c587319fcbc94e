namespace DordaTix
{
    /// <summary>
    /// The serial port subsystem; nothing calls a member of it.
    /// </summary>
    public interface ISerialPort
    {
    }
}
