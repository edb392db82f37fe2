namespace ProductCheck
{
    internal static partial class FarmProductChecker
    {
        /// <summary>
        /// Where the product runs: SharePoint Online, or a farm with SharePoint installed.
        /// </summary>
        public enum ProductLevel
        {
            Online,
            OnPremises
        }
    }
}
