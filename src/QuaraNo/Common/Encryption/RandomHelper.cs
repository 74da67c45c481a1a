using System.Security.Cryptography;

namespace QuaraNo.Common.Encryption
{
    /// <summary>
    /// Cryptographically strong random numbers, for values that must not be guessable (link keys).
    /// </summary>
    public class RandomHelper
    {
        /// <summary>
        /// A random non-negative int.
        /// </summary>
        public virtual int Int32()
        {
            return RandomNumberGenerator.GetInt32(int.MaxValue);
        }

        /// <summary>
        /// A random int from min (inclusive) to max (exclusive).
        /// </summary>
        public virtual int Int32(int min, int max)
        {
            return RandomNumberGenerator.GetInt32(min, max);
        }
    }
}
