namespace DordaTix
{
    /// <summary>
    /// The digital stream subsystem; nothing calls a member of it.
    /// </summary>
    public interface IDigitalStream
    {
    }
}
