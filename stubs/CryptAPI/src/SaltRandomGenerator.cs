// Stand-in for the outside CryptAPI library (no package serves it): only the members the
// configurator calls, doing the real work over System.Security.Cryptography.
using System.Security.Cryptography;

namespace CryptAPI
{
    /// <summary>
    /// Makes random salts from the characters crypt(3) allows in a salt ([a-zA-Z0-9./]).
    /// </summary>
    public class SaltRandomGenerator
    {
        private const string SaltCharacters = "./0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// Returns a string whose length is drawn between minLength and maxLength, both included.
        /// </summary>
        public string CreateRandomString(int minLength, int maxLength)
        {
            int length = RandomNumberGenerator.GetInt32(minLength, maxLength + 1);
            return RandomNumberGenerator.GetString(SaltCharacters, length);
        }
    }
}
