namespace Metadata.Tokens
{
    using System;

    internal static class TokenResolver
    {
        /// <summary>
        /// Resolves a type's metadata token in this assembly's module.
        /// </summary>
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return typeof(TokenResolver).Module.ResolveType(token).TypeHandle;
        }
    }
}
