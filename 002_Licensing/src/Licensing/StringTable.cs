namespace Licensing
{
    /// <summary>
    /// Marks this assembly: used only as typeof(StringTable).Assembly.
    /// </summary>
    internal class StringTable
    {
    }
}
