/*
 * Checks that Crypto's AES text encryption is deterministic and reverses only with the same
 * secret. The assembly attribute runs every test class one at a time, because several of them
 * change the same database rows.
 */
using System.Security.Cryptography;
using GalmeTor.PelmeVik.AESUtils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalmeTor.PelmeVik.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void CifraturaDeterministicaEReversibileSoloConLoStessoSegreto()
        {
            string cifrato = Crypto.EncryptStringAES("mario.rossi", "<SHARED_SECRET>");

            Assert.Equal("mario.rossi", Crypto.DecryptStringAES(cifrato, "<SHARED_SECRET>"));
            Assert.Equal(cifrato, Crypto.EncryptStringAES("mario.rossi", "<SHARED_SECRET>"));
            string altro;
            // A wrong secret may throw or give other text, and either outcome passes.
            try { altro = Crypto.DecryptStringAES(cifrato, "altro segreto"); }
            catch (CryptographicException) { altro = null; }
            Assert.NotEqual("mario.rossi", altro);
        }
    }
}
