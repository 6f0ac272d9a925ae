/*
 * Produces lowercase hex MD5 digests of a UTF-8 string or of file and stream contents. Encrypt
 * uses length to choose which digest bytes to render, and the file overload opens the file
 * read-only and delegates to the stream overload. Instances hold no state, and the static MD5
 * property builds a new one on each access.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace Model
{
    /// <summary>
    /// MD5加密
    /// </summary>
    public class MD5Encrypt
    {
        /// <summary>
        /// MD5实例。
        /// </summary>
        public static MD5Encrypt MD5 { get { return new MD5Encrypt(); } }

        /// <summary>
        /// MD5字符串加密
        /// </summary>
        /// <param name="source">字符串</param>
        /// <returns></returns>
        internal string Encrypt(string source, int length = 32)
        {
            // Null or empty input returns an empty string rather than the digest of zero bytes.
            if (string.IsNullOrEmpty(source))
                return string.Empty;

            HashAlgorithm hashType = CryptoConfig.CreateFromName("MD5") as HashAlgorithm;

            var sourceBytes = Encoding.UTF8.GetBytes(source);

            var cryptoBytes = hashType.ComputeHash(sourceBytes);
            hashType.Dispose();

            var md5Str = new StringBuilder();

            // Each byte becomes two hex characters, so 16 takes bytes 4 to 11. Any length other
            // than 16 renders the full 16-byte digest as 32 characters, the same as 32.
            switch (length)
            {
                case 16: // 16位密文是32位密文的第9到24位字符。
                    for (int i = 4; i < 12; i++)
                        md5Str.Append(cryptoBytes[i].ToString("x2"));
                    break;
                case 32:
                    for (int i = 0; i < 16; i++)
                        md5Str.Append(cryptoBytes[i].ToString("x2"));
                    break;
                default:
                    for (int i = 0; i < cryptoBytes.Length; i++)
                        md5Str.Append(cryptoBytes[i].ToString("x2"));
                    break;
            }

            return md5Str.ToString();
        }

        /// <summary>
        /// MD5文件加密
        /// </summary>
        /// <param name="fileName">文件地址</param>
        /// <returns></returns>
        internal string AbstractFile(string fileName)
        {
            // The file is disposed once hashing finishes, even if hashing throws.
            using (FileStream fsRead = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return AbstractFile(fsRead);
            }
        }

        /// <summary>
        /// MD5字符串加密
        /// </summary>
        /// <param name="stream">字符流</param>
        /// <returns></returns>
        internal string AbstractFile(Stream stream)
        {
            var cryptoServiceProvider = new MD5CryptoServiceProvider();
            // Hashing reads from the stream's current position to its end, and the stream is not
            // closed here.
            byte[] hashByte = cryptoServiceProvider.ComputeHash(stream);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashByte.Length; i++)
            {
                sb.Append(hashByte[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }

}
