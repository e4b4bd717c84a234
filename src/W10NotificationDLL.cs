using System;
using System.Security.Cryptography;
using System.Text;

namespace RPCFTViewer
{
    public static class W10NotificationDLL
    {
        // Fixed, so that the same password always gives the same text: the window looks for it in a viewer's command line.
        private static readonly byte[] EncryptionKey = Convert.FromBase64String("eb/OE6zdgoxPl75UQibKOYKlSs9CglPP3UMxk5mFM2s=");
        private static readonly byte[] EncryptionIV = Convert.FromBase64String("9wgzvVdvwlPc6L0Kc5zI+A==");

        public static void EncryptPasswords(string password, ref string encPassword)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(EncryptionKey, EncryptionIV))
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(password);
                encPassword = Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }
    }
}
