// Stand-in for the outside CryptAPI library (no package serves it): only the members the
// configurator calls, doing the real work over System.Security.Cryptography.
namespace CryptAPI
{
    /// <summary>
    /// Hash algorithms a <see cref="CryptServiceProvider"/> hands out.
    /// </summary>
    public enum Algorithm
    {
        /// <summary>
        /// SHA-512 crypt, as glibc writes it: "$6$salt$hash".
        /// </summary>
        SHA512
    }
}
