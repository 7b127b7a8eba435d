/*
 * Encrypts text with RC2 in the default CBC mode with PKCS7 padding, taking UTF-8 bytes in and
 * giving Base64 out. Key and IV must be set first through the write-only properties, and each call
 * creates its own RC2 instance.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Regent.Security {
    /// <summary>
    /// 加密：8 字节密钥与向量，RC2（CBC）加密后转 Base64
    /// </summary>
    public class EncryptNew {
        public byte[] SetKEY { private get; set; }
        public byte[] SetVI { private get; set; }

        public string Encode(string text) {
            using (RC2 rc2 = RC2.Create())
            using (ICryptoTransform encryptor = rc2.CreateEncryptor(SetKEY, SetVI)) {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
