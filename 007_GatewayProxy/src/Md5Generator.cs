/*
 * Computes MD5 and SHA1 digests as hex text, for strings and for files. MD5Encrypt hashes the
 * string's Encoding.Default bytes and returns lowercase hex. HashFile opens the file, hashes it
 * through HashData and returns uppercase hex, so MD5File and MD5Encrypt differ in letter case for
 * the same bytes.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace GatewayProxy
{
    /// <summary>
    /// MD5 摘要算法
    /// </summary>
    public class MD5Generator
    {
        public static string MD5Encrypt(string strText)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            // Encoding.Default is the system code page, so non-ASCII text can hash differently on
            // machines with different code pages.
            byte[] result = md5.ComputeHash(Encoding.Default.GetBytes(strText));
            return ByteArrayToHexString(result).ToLower();
        }
        /// <summary> 
        /// MD5 摘要计算 
        /// </summary> 
        /// <param name="fileName"></param> 
        /// <returns></returns> 
        public static string MD5File(string fileName)
        {
            return HashFile(fileName, "md5");
        }

        /// <summary>
        /// 计算文件哈希
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="algName">算法:sha1,md5</param>
        /// <returns></returns>
        public static string HashFile(string fileName, string algName)
        {
            // A missing file gives an empty string rather than an exception.
            if (!File.Exists(fileName))
                return string.Empty;

            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            byte[] hashBytes = HashData(fs, algName);
            fs.Close();
            return ByteArrayToHexString(hashBytes);
        }

        /// <summary>
        /// 计算哈希值
        /// </summary>
        /// <param name="stream">要计算哈希值的 Stream</param>
        /// <param name="algName">算法:sha1,md5</param>
        /// <returns>计算的哈希值</returns>
        public static byte[] HashData(Stream stream, string algName)
        {
            if (algName == null)
            {
                throw new ArgumentNullException("algName 不能为 null");
            }
            HashAlgorithm hashAlgorithm;
            // Names are compared ignoring case; any name other than sha1 or md5 throws.
            if (String.Compare(algName, "sha1", true) == 0)
            {
                hashAlgorithm = SHA1.Create();
            }
            else
            {
                if (String.Compare(algName, "md5", true) != 0)
                {
                    throw new Exception("algName 只能使用 sha1 或 md5");
                }
                hashAlgorithm = MD5.Create();
            }
            return hashAlgorithm.ComputeHash(stream);
        }

        private static string ByteArrayToHexString(byte[] buf)
        {
            // BitConverter yields text such as 0A-1B; removing the dashes gives 0A1B.
            return BitConverter.ToString(buf).Replace("-", "");
        }
    }
}
