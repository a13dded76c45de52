/*
 * Splits detached signing into two calls on the same PdfSignatureAppearance. GetSignHash reserves
 * the signature space, digests the byte range and returns the DER authenticated attributes for an
 * outside signer. SignDetachedEx later digests the same range again and wraps the returned
 * signature in a PKCS#7 built from the same digest and SignDate. The appearance must stay
 * pre-closed between the calls, and both calls must get the same hashAlgorithm and estimatedSize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.util;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace PdfUtilCom
{
    /// <summary>
    /// 两步签名: 预签(GetSignHash)返回待外部私钥签名的PKCS#7认证属性, 签署(SignDetachedEx)用外部签名值生成PKCS#7并完成文档
    /// </summary>
    public static class MakeSignature
    {
        /// <summary>
        /// 设置签名字典并预关闭文档(为签名预留estimatedSize), 返回文档摘要的PKCS#7认证属性
        /// </summary>
        public static byte[] GetSignHash(PdfSignatureAppearance sap, ICollection<X509Certificate> chain, ICollection<ICrlClient> crlList,
            int estimatedSize, string hashAlgorithm, CryptoStandard sigtype)
        {
            PdfSignature dic = new PdfSignature(PdfName.AdobePpklite, PdfName.AdbePkcs7Detached);
            dic.Date = new PdfDate(sap.SignDate);
            sap.CryptoDictionary = dic;
            NullValueDictionary<PdfName, int> exc = new NullValueDictionary<PdfName, int>();
            // Hex needs two characters per byte plus the angle brackets, so 8192 bytes reserves
            // 16386.
            exc[PdfName.Contents] = estimatedSize * 2 + 2;
            sap.PreClose(exc);
            return PdfPkcs7.GetAuthenticatedAttributeBytes(DigestAlgorithms.Digest(sap.RangeStream, hashAlgorithm), sap.SignDate, null);
        }

        /// <summary>
        /// 用外部签名值生成PKCS#7(与预签相同的证书链、摘要和签名时间)并关闭文档
        /// </summary>
        public static void SignDetachedEx(PdfSignatureAppearance sap, ICollection<X509Certificate> chain, ICollection<ICrlClient> crlList,
            ITsaClient tsaClient, string hashAlgorithm, string encryptionAlgorithm, int estimatedSize, CryptoStandard sigtype, byte[] extSignature)
        {
            PdfPkcs7 sgn = new PdfPkcs7(chain, hashAlgorithm, false);
            // The outside signature takes the place of the private-key step; the null leaves out
            // RSA data.
            sgn.SetExternalDigest(extSignature, null, encryptionAlgorithm);
            // Recomputes the authenticated attributes from the digest and SignDate, so they must
            // match what GetSignHash returned for the signature to verify.
            byte[] encodedSig = sgn.GetEncodedPkcs7(DigestAlgorithms.Digest(sap.RangeStream, hashAlgorithm), sap.SignDate, tsaClient, null);
            if (estimatedSize < encodedSig.Length)
            {
                throw new IOException("Not enough space");
            }
            // Zero padding fills exactly the estimatedSize bytes reserved in GetSignHash.
            byte[] paddedSig = new byte[estimatedSize];
            Array.Copy(encodedSig, 0, paddedSig, 0, encodedSig.Length);
            PdfDictionary dic2 = new PdfDictionary();
            dic2.Put(PdfName.Contents, new PdfString(paddedSig).SetHexWriting(true));
            sap.Close(dic2);
        }
    }
}
