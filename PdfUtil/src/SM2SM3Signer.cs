/*
 * Checks an SM2 signature, given as its two integers r and s, over plain data; Init must be called
 * first for verification with a public key.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;

namespace PdfUtil
{
    /// <summary>
    /// SM2签名验证, 摘要算法SM3, 使用默认用户ID
    /// </summary>
    public class SM2SM3Signer
    {
        private readonly SM2Signer signer = new SM2Signer();

        public void Init(bool forSigning, ICipherParameters parameters)
        {
            signer.Init(forSigning, parameters);
        }

        public bool VerifySignature(byte[] plain, BigInteger r, BigInteger s)
        {
            signer.BlockUpdate(plain, 0, plain.Length);
            // SM2Signer verifies a DER SEQUENCE of both INTEGERs, so r and s are packed that way.
            return signer.VerifySignature(new DerSequence(new DerInteger(r), new DerInteger(s)).GetDerEncoded());
        }
    }
}
