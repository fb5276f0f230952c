using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace BusinessIntelligenceTransfer.Statistics
{
    // Initialization vector(IV) 128 bits (16 bytes) 
    // Key of AES ( 128 bits (16 bytes) / 192 bits (24 bytes) / 256 bits (32 bytes) )
    // "Record encrypt/decrypt key and IV bytes are based on 16-bytes length

    sealed class AesDesktopEncryptDecrypt : IDisposable
    {
        public AesDesktopEncryptDecrypt(string serialNumber)
        {
            _sKey = Encoding.UTF8.GetBytes(serialNumber);
            
        }


        public Task<string> Encrypt(string source)
        {


            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(source))
                {
                    return "";
                }

                try
                {
                    using (AesCryptoServiceProvider aesCrypto = new AesCryptoServiceProvider())
                    {
                        aesCrypto.Padding = PaddingMode.PKCS7;

                        aesCrypto.Key = GenerateInternalKeyAndIV();
                        aesCrypto.IV = IV;

                        using (ICryptoTransform encryptor = aesCrypto.CreateEncryptor(aesCrypto.Key, aesCrypto.IV))
                        {
                            byte[] s_source = Encoding.UTF8.GetBytes(source);

                            return Convert.ToBase64String(encryptor.TransformFinalBlock(s_source, 0, s_source.Length)) + " \r\n";

                        }
                    }
                }
                catch (Exception e)
                {
#if DEBUG
                    Console.Write(e.Message);
#endif

                }

                return "";
            });
        }

        public string Decrypt(string source)
        {

            if (string.IsNullOrEmpty(source))
            {
                return "";
            }

            string NormalSource = "";
            try
            {
                using (AesCryptoServiceProvider aesCrypto = new AesCryptoServiceProvider())
                {
                    aesCrypto.Padding = PaddingMode.PKCS7;
                    aesCrypto.Key = GenerateInternalKeyAndIV();
                    aesCrypto.IV = IV;
                    using (ICryptoTransform decryptor = aesCrypto.CreateDecryptor(aesCrypto.Key, aesCrypto.IV))
                    {
                        using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(source)))
                        {
                            using (CryptoStream crypto = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                using (StreamReader streamReader = new StreamReader(crypto))
                                {
                                    NormalSource = streamReader.ReadToEnd();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                NormalSource = "";
            }

            return NormalSource;

        }

        #region Operators
        private byte[] _sKey;
        private byte[] IV;
        private readonly int keyLength = 16; //bytes length

        private byte[] GenerateInternalKeyAndIV()
        {
            IV = new byte[keyLength];
            
            byte[] aeskey = new byte[keyLength * 2];
            

            
            if (_sKey.Length >= keyLength)
            {
                Array.Copy(_sKey, IV, keyLength);
            } else
            {
                for (int i = 0; i < keyLength; i++)
                {
                    IV[i] = _sKey[i % _sKey.Length];
                }

            }

            Array.Copy(IV, aeskey, keyLength);
            Array.Copy(IV, 0, aeskey, (keyLength - 1), keyLength);
            return aeskey;
        }


        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
