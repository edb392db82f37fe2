// Stands in for the vendor's licence server, which is not here: it always refuses.
namespace Licensing
{
    internal class LicenseDecryptor
    {
        private readonly string server;

        public LicenseDecryptor(string server)
        {
            this.server = server;
        }

        /// <summary>
        /// Refuses every request: null is the answer that the caller reads as an invalid licence.
        /// </summary>
        public byte[] Exchange(byte[] request)
        {
            return null;
        }
    }
}
