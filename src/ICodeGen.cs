namespace DordaTix
{
    /// <summary>
    /// Marks the subsystem classes; nothing calls a member of it.
    /// </summary>
    public interface ICodeGen
    {
    }
}
