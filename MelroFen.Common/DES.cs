using System.Security.Cryptography;
using System.Text;

namespace MelroFen.Common
{
    /// <summary>
    /// DES (CBC, PKCS7) with the product's fixed key, used to hand evaluation papers to the engine.
    /// </summary>
    public class DES
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("MelroFen");

        public static byte[] EncryptBuffer(byte[] buffer)
        {
            using (System.Security.Cryptography.DES des = System.Security.Cryptography.DES.Create())
            using (ICryptoTransform encryptor = des.CreateEncryptor(Key, Key))
            {
                return encryptor.TransformFinalBlock(buffer, 0, buffer.Length);
            }
        }
    }
}
