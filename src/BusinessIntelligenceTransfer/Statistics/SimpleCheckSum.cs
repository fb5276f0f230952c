using System.Text;

namespace BusinessIntelligenceTransfer.Statistics
{
    sealed class SimpleCheckSum
    {
        private string CalculateChecksum(string dataToCalculate)
        {
            byte[] byteToCalculate = Encoding.ASCII.GetBytes(dataToCalculate);
            int checksum = 0;
            foreach (byte bytedata in byteToCalculate)
            {
                checksum += bytedata;
            }
            checksum &= 0xff;
            return checksum.ToString("X2");

        }

        public bool ValidateCheckSumString(string sourceStr, out string outStr)
        {
            var datatocheck = sourceStr.Substring(2);
            var respondsum = sourceStr.Substring(0,2);
            var calculateResult = CalculateChecksum(datatocheck);
#if DEBUG
            System.Diagnostics.Debug.Print("datatocheck : " + datatocheck);
            System.Diagnostics.Debug.Print("Calculate: " + calculateResult);
#endif
            if (respondsum != calculateResult)
            {
                outStr = "Unknown";
                return false;
            } 
            outStr = datatocheck;
            return true;
        }

    }
}
