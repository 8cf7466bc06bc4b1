/*
 * A hash string and its salt bytes, set only through the constructor and read-only from outside.
 */
namespace FenmeBex.DesktopConsole.Licensing
{
    public class SaltHashPair
    {
        public SaltHashPair(string hash, byte[] salt)
        {
            Hash = hash;
            Salt = salt;
        }

        public string Hash { get; private set; }
        public byte[] Salt { get; private set; }
    }
}
