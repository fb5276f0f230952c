/*
 * Turns strings and byte arrays into Base64 text with AES and back, and wraps RSA encryption of
 * strings with XML-format keys. Every AES call derives both the 256-bit key and the 16-byte IV
 * from one byte array: the built-in header for GetCode and CreateCode, or the UTF-8 bytes of a
 * caller string for the "2" methods. The public AES methods turn failures inside their try into an
 * empty string or null, while the RSA methods let exceptions through. No state changes between
 * calls.
 */
using ProtoBuf;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BusinessIntelligenceTransfer.Uploader
{
    sealed class CryptoURLHelper : IDisposable
    {
        /// <summary>
        /// GetCode and CreateCode pass this reversed, and GenerateKeyIV reverses it again, so its
        /// first 16 bytes in their stored order become the IV.
        /// </summary>
        private byte[] InitHeader = new byte[20] {
            0x01,0x02,0x03,0x04,0x05,0x06,0x07,0x08,0x09,0x0A,0x0B,0x0C,0x0D,0x0E,0x0F,0x10,0x11,0x12,0x13,0x14
        };
        
        public string GetCode(string source)
        {
            string rt = string.Empty;
            try
            {                
                
                byte[] data = Convert.FromBase64String(source);
                // A bad Base64 string or a failed decryption ends in an empty string, because a
                // null from PerformCryptography makes GetString throw inside the try.
                byte[] clearText = AESDecrypt(data, InitHeader.Reverse().ToArray());                

                rt = Encoding.UTF8.GetString(clearText);
            }
            catch
            {
                return string.Empty;
            }
            return rt;
        }

        public string CreateCode(string url)
        {
            string rt = string.Empty;
            try
            {
                byte[] cleanText = Encoding.UTF8.GetBytes(url);                
                rt = Convert.ToBase64String(AESEncrypt(cleanText, InitHeader.Reverse().ToArray()));                
            }
            catch
            {
                return string.Empty;
            }
            return rt;
        }

        /// <summary>
        /// Returns null rather than an empty string on failure, and a null IH throws before the
        /// try, so that exception reaches the caller.
        /// </summary>
        public byte[] GetCode2(string source, string IH)
        {
            byte[] clearText = null;
            byte[] iheader = Encoding.UTF8.GetBytes(IH);
            try
            {
                byte[] data = Convert.FromBase64String(source);
                clearText = AESDecrypt(data, iheader);
            }
            catch
            {
                return null;
            }
            return clearText;
        }
        public string CreateCode2(byte[] data, string IH)
        {
            string rt = string.Empty;
            byte[] iheader = Encoding.UTF8.GetBytes(IH);
            try
            {                
                rt = Convert.ToBase64String(AESEncrypt(data, iheader));
            }
            catch
            {
                return string.Empty;
            }
            return rt ;
        }

        public string RSAEncrypt(string publicKey, string content)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey);
                // Passing false selects PKCS#1 v1.5 padding, so the UTF-8 content must be at least
                // 11 bytes shorter than the key modulus or Encrypt throws.
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(content), false));
            }
        }        

        public string RSADecrypt(string privateKey, string encryptedContent)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(privateKey);
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encryptedContent), false));
            }
        }

        private byte[] AESEncrypt(byte[] source, byte[] key)
        {
            using (Aes myAes = Aes.Create())
            {
                byte[] aesKey = new byte[32];
                byte[] aesIV = new byte[16];
                GenerateKeyIV(key, aesKey, aesIV);
                
                using (var trans = myAes.CreateEncryptor(aesKey, aesIV))
                    return PerformCryptography(trans, source);
            }
        }

        private byte[] AESDecrypt(byte[] encrypted, byte[] key)
        {
            using (Aes myAes = Aes.Create())
            {
                byte[] aesKey = new byte[32];
                byte[] aesIV = new byte[16];
                GenerateKeyIV(key, aesKey, aesIV);
                
                using (var trans = myAes.CreateDecryptor(aesKey, aesIV))
                    return PerformCryptography(trans, encrypted);
            }
        }

        /// <summary>
        /// Fills the caller's arrays in place, so aesKey must hold at least 31 bytes and aesIV at
        /// least 16.
        /// </summary>
        private void GenerateKeyIV(byte[] key,byte[] aesKey,byte[] aesIV)
        {
            byte[] keyr = key.Reverse().ToArray();
            // A key of 16 or more bytes gives its first 16 reversed bytes, while a shorter one
            // repeats. For 5 bytes, i=7 takes keyr[2]. An empty key makes the modulo throw, which
            // the public AES methods catch.
            if (keyr.Length >= 16)
            {
                Array.Copy(keyr, aesIV, 16);
            }
            else
            {
                for (int i = 0; i < 16; i++)
                {
                    aesIV[i] = keyr[i % keyr.Length];
                }                
            }
            // The key is the IV copied twice: bytes 0 to 14 come from the first copy, the second
            // copy fills bytes 15 to 30, and byte 31 keeps its initial value.
            Array.Copy(aesIV, aesKey, 16);
            Array.Copy(aesIV, 0, aesKey, 15, 16);
        }

        private byte[] PerformCryptography(ICryptoTransform cryptoTransform, byte[] data)
        {
            byte[] ret = null;
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    using (CryptoStream cs = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
                    {
                        cs.Write(data, 0, data.Length);
                        // The last padded block is written only here. A wrong key or corrupt data
                        // on decryption usually throws at this point.
                        cs.FlushFinalBlock();
                        ret = ms.ToArray();
                    }
                }
                catch(Exception)
                {
                    
                }
            }
            // Null means the transform failed, and callers must handle it.
            return ret;
        }

        public void Dispose()
        {
            // Holds nothing to release; this only lets the class sit in a using block.
            GC.SuppressFinalize(this);
        }
    }
}
