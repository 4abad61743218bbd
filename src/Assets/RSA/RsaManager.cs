using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Assets.RSA
{
    /// <summary>
    /// Encrypts the request text for the game's server with the server's RSA public key (2048 bits,
    /// OAEP padding with SHA-256). The UTF-8 text is cut into pieces of at most 190 bytes, each piece
    /// becomes one 256-byte block, and the blocks, joined end to end, are written in base64url
    /// (RFC 4648 section 5: '-' and '_' in place of '+' and '/', no '=' padding). RequestController
    /// puts the result into the query string as it is, and base64url needs no escaping there.
    /// </summary>
    public class RsaManager
    {
        // Public key: modulus (big-endian) and exponent, both in base64.
        private const string Modulus = "g+VGO8oVD5CAimzH/c+DVDMFxmLpirY7moRfTND3HkhZMxS0/ZvuAfbmuDUqjzlbrVR/TO8fojcDdjTa9tHs02BlJk9ieldFUcghCHxqQXjIhBUz1f7dglvmbAKl4DqHe5J6KeoglPLl9Ds7ELXS9cx8Sa8Vipl+im0ttdgw3SPvc3UMLFP5qGoL3MEs2MgUaH9Ro5CvU8oBwiF4gPM+cUCtIolPPBkm/VkI32Fg1aM7RDX4wmET706lOVJJIP12vDeWJy8WbA2wBVyv7ViJ1JKL+0Xm+qR2qPVf9T1wxeAB1972uyJ1WaXhs7sIHCxL3srRTr80egyrZnui2464Nw==";
        private const string Exponent = "AQAB";

        // OAEP with SHA-256 leaves 256 - 2 * 32 - 2 bytes of each 256-byte block for the text.
        private const int PieceBytes = 190;

        private static RsaManager instance;

        public static RsaManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new RsaManager();
                return instance;
            }
        }

        private readonly System.Security.Cryptography.RSA rsa;

        private RsaManager()
        {
            rsa = System.Security.Cryptography.RSA.Create();
            rsa.ImportParameters(new RSAParameters
            {
                Modulus = Convert.FromBase64String(Modulus),
                Exponent = Convert.FromBase64String(Exponent)
            });
        }

        /// <summary>
        /// Returns the encrypted text in base64url; an empty text still gives one block.
        /// </summary>
        public string Encrypt(string plain)
        {
            byte[] text = Encoding.UTF8.GetBytes(plain);
            var blocks = new MemoryStream();
            int offset = 0;
            do
            {
                int count = Math.Min(PieceBytes, text.Length - offset);
                byte[] piece = new byte[count];
                Array.Copy(text, offset, piece, 0, count);
                byte[] block = rsa.Encrypt(piece, RSAEncryptionPadding.OaepSHA256);
                blocks.Write(block, 0, block.Length);
                offset += count;
            }
            while (offset < text.Length);

            return Convert.ToBase64String(blocks.ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
