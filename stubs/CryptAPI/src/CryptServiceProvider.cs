// Stand-in for the outside CryptAPI library (no package serves it): only the members the
// configurator calls, doing the real work over System.Security.Cryptography.
namespace CryptAPI
{
    /// <summary>
    /// Hands out the hash algorithm for a given <see cref="Algorithm"/>.
    /// </summary>
    public class CryptServiceProvider
    {
        public HashAlgorithm GetCryptServiceProvider(Algorithm algorithm)
        {
            return new HashAlgorithm(algorithm);
        }
    }
}
