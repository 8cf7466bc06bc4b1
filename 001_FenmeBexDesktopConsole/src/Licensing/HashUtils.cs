using System;
using System.Linq;
using System.Security.Cryptography;

namespace FenmeBex.DesktopConsole.Licensing
{
    /// <summary>
    /// Keeps the trial start as a salted hash: the date travels with a SHA-256 of salt and date,
    /// so a date that was changed, or hashed with another salt, no longer matches.
    /// </summary>
    public static class HashUtils
    {
        public const int TrialDays = 30;
        private const int SaltLength = 16;

        public static byte[] CreateSalt()
        {
            var salt = new byte[SaltLength];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(salt);
            return salt;
        }

        public static string HashDate(DateTime date, byte[] salt)
        {
            var dateBytes = BitConverter.GetBytes(date.ToBinary());
            return Convert.ToBase64String(dateBytes.Concat(Hash(dateBytes, salt)).ToArray());
        }

        /// <summary>
        /// Days left of the trial that started on the hashed date, 0 once it has run out; -1 when
        /// hash or salt is missing, unreadable or does not match.
        /// </summary>
        public static int GetDaysLeft(string hash, byte[] salt)
        {
            if (string.IsNullOrEmpty(hash) || salt == null)
                return -1;

            byte[] data;
            try
            {
                data = Convert.FromBase64String(hash);
            }
            catch (FormatException)
            {
                return -1;
            }

            if (data.Length != 8 + 32)
                return -1;

            var dateBytes = data.Take(8).ToArray();
            if (!Hash(dateBytes, salt).SequenceEqual(data.Skip(8)))
                return -1;

            var date = DateTime.FromBinary(BitConverter.ToInt64(dateBytes, 0));
            var now = date.Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now;
            return Math.Max(0, TrialDays - (now.Date - date.Date).Days);
        }

        private static byte[] Hash(byte[] dateBytes, byte[] salt)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(salt.Concat(dateBytes).ToArray());
        }
    }
}
