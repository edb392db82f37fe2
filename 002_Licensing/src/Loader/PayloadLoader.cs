// Stands in for the hidden payload of this assembly's strings, which is not in these sources: it decodes nothing.
namespace Loader
{
    internal static class PayloadLoader
    {
        /// <summary>
        /// A placeholder made from the id alone: distinct for each id and free of braces.
        /// </summary>
        internal static string ReadDataString(int id)
        {
            return "hidden-" + id;
        }
    }
}
