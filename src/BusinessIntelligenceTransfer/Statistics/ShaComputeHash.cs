using System;
using System.Security.Cryptography;
using System.Text;

namespace BusinessIntelligenceTransfer.Statistics
{
    public class ShaComputeHash :IDisposable
    {
        private SHA256 _sha256;

        public String ComputeHash(string hashSource)
        {
            if (string.IsNullOrEmpty(hashSource))
            {
                return string.Empty;
            }

            try
            {
                string source = hashSource.Trim();
                byte[] sourcebytes = Encoding.UTF8.GetBytes(source);
                _sha256?.Dispose();
                _sha256 = SHA256.Create();
                byte[] hashbytes = _sha256.ComputeHash(sourcebytes);
                _outHash = BitConverter.ToString(hashbytes).Replace("-", "");
#if DEBUG
                System.Diagnostics.Debug.Print("SHA256 hash : "  + _outHash);
#endif
            }
            catch (Exception e)
            {
#if DEBUG
                Console.WriteLine(e.ToString());
#endif
                _outHash = string.Empty;
            }

            return _outHash;
        }

        public byte[] HexStringToByteArray(String hexSource)
        {
            if(string.IsNullOrEmpty(hexSource))
            {
                return null;
            }

            byte[] rawdata = new byte[hexSource.Length / 2];
            try
            {
                for (int index = 0; index < hexSource.Length; index += 2)
                    rawdata[index / 2] = System.Convert.ToByte(hexSource.Substring(index, 2), 16);
            }
            catch (Exception e)
            {
#if DEBUG
                Console.WriteLine(e.Message);
#endif
                return null;
            }

            return rawdata;
        }

        private string _outHash = string.Empty;
        
        public void Dispose()
        {
            _sha256?.Dispose();
            GC.SuppressFinalize(this);
        }
    }

}
