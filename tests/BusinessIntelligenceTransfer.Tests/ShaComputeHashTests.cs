/*
 * Checks ShaComputeHash in both directions. ComputeHash trims the text and gives the uppercase hex
 * SHA-256, or an empty string for empty input. HexStringToByteArray turns that hex back into 32
 * bytes and gives null for non-hex or empty text.
 */
using BusinessIntelligenceTransfer.Statistics;
using System;
using Xunit;

namespace BusinessIntelligenceTransfer.Tests
{
    public class ShaComputeHashTests
    {
        private const string AbcSha256 = "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD";

        [Fact]
        public void ComputeHashGivesUppercaseSha256OfTrimmedTextAndHexTurnsBackIntoBytes()
        {
            using (ShaComputeHash sha = new ShaComputeHash())
            {
                // The spaces and the tab are trimmed, so this hashes exactly "abc".
                string hash = sha.ComputeHash("  abc \t");
                Assert.Equal(AbcSha256, hash);
                Assert.Equal(string.Empty, sha.ComputeHash(""));

                byte[] bytes = sha.HexStringToByteArray(hash);
                Assert.Equal(32, bytes.Length);
                Assert.Equal(AbcSha256, BitConverter.ToString(bytes).Replace("-", ""));

                Assert.Null(sha.HexStringToByteArray("BA78ZZ"));
                Assert.Null(sha.HexStringToByteArray(""));
            }
        }
    }
}
