/*
 * Signs a PDF with a detached signature. When a seal is given, it first builds an SES_Signature
 * over the seal, the signing time, a digest of the unsigned file and the signer certificate, and
 * stores its Base64 after SES_MARK in the signature dictionary's /Name through SESignatureEvent.
 * The PDF signature comes from iText's SignDetached, except when isGM is set and the first chain
 * certificate is signed with SM3withSM2. In that case Bouncy Castle builds the CMS through
 * SM2ExternalSignatureFactory, so one IExternalSignature signs both the seal data and the PDF.
 * GetSES_Signature reverses the /Name encoding when reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.util;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Collections;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace PdfUtil
{
    /// <summary>
    /// PDF分离式签名. 带电子印章时, 电子签章(SES_Signature)的Base64写在签名字典的/Name中, 位于SES_MARK之后;
    /// 国密方式且为SM2证书时, 用SM3/SM2生成PKCS#7.
    /// </summary>
    public static class MakeSignature
    {
        public const string SES_MARK = "RENLERA";

        public static void SignDetached(PdfSignatureAppearance sap, IExternalSignature externalSignature, ICollection<X509Certificate> chain,
            ICollection<ICrlClient> crlList, IOcspClient ocspClient, ITsaClient tsaClient, int estimatedSize, CryptoStandard sigtype, SESeal seal, bool isGM)
        {
            // The first chain entry is taken as the signer, so an empty chain throws here.
            X509Certificate signCert = new List<X509Certificate>(chain)[0];
            // The branch rests on the algorithm the certificate itself was signed with, compared
            // by OID string.
            bool isSM2 = signCert.SigAlgOid.Equals(GMObjectIdentifiers.sm2sign_with_sm3.Id);
            if (seal != null)
            {
                //电子签章: 对印章、签章时间、所签修订版的摘要和签章人证书签名
                RandomAccessFileOrArray revision = sap.Stamper.Reader.SafeFile;
                // Reads every byte of the input file, so the seal digest covers the document as it
                // stood before this signature is added.
                byte[] data = new byte[revision.Length];
                revision.ReOpen();
                revision.ReadFully(data);
                revision.Close();
                TBS_Sign toSign = new TBS_Sign(seal, new DerUtcTime(sap.SignDate, 2049).GetDerEncoded(),
                    DigestUtilities.CalculateDigest(isSM2 ? "SM3" : "SHA1", data), "", signCert.GetEncoded(),
                    isSM2 ? GMObjectIdentifiers.sm2sign_with_sm3.Id : PkcsObjectIdentifiers.Sha1WithRsaEncryption.Id);
                // The external signer receives the DER of TBS_Sign and must produce a value that
                // matches the algorithm OID written into it.
                SES_Signature seSignature = new SES_Signature(toSign, externalSignature.Sign(toSign.GetDerEncoded()));
                // The event must be set before PreClose, which runs in both branches below and
                // builds the signature dictionary that calls the event.
                sap.SignatureEvent = new SESignatureEvent(SES_MARK + Convert.ToBase64String(seSignature.GetDerEncoded()));
            }
            if (!(isGM && isSM2))
            {
                iTextSharp.text.pdf.security.MakeSignature.SignDetached(sap, externalSignature, chain, crlList, ocspClient, tsaClient, estimatedSize, sigtype);
                return;
            }

            PdfSignature dic = new PdfSignature(PdfName.AdobePpklite, PdfName.AdbePkcs7Detached);
            dic.Date = new PdfDate(sap.SignDate);
            sap.CryptoDictionary = dic;
            NullValueDictionary<PdfName, int> exc = new NullValueDictionary<PdfName, int>();
            // Reserves room for the hex string: two characters per byte plus the two angle
            // brackets, so 8192 bytes reserves 16386.
            exc[PdfName.Contents] = estimatedSize * 2 + 2;
            sap.PreClose(exc);

            CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
            generator.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder().Build(new SM2ExternalSignatureFactory(externalSignature), signCert));
            generator.AddCertificates(CollectionUtilities.CreateStore(chain));
            // Builds a detached CMS (false means the content is not encapsulated) over the bytes
            // of the byte range, which RangeStream yields only after PreClose.
            byte[] encodedSig = generator.Generate(new CmsProcessableByteArray(RandomAccessFileOrArray.InputStreamToArray(sap.RangeStream)), false).GetEncoded();
            if (estimatedSize < encodedSig.Length)
            {
                throw new IOException("Not enough space");
            }
            // Zero padding keeps the Contents value at exactly the estimatedSize bytes reserved by
            // PreClose.
            byte[] paddedSig = new byte[estimatedSize];
            Array.Copy(encodedSig, 0, paddedSig, 0, encodedSig.Length);
            PdfDictionary dic2 = new PdfDictionary();
            dic2.Put(PdfName.Contents, new PdfString(paddedSig).SetHexWriting(true));
            sap.Close(dic2);
        }

        /// <summary>
        /// 取签名字典/Name中的电子签章
        /// </summary>
        public static byte[] GetSES_Signature(this PdfPkcs7 self, PdfPkcs7 pkcs7)
        {
            // Reads the signer name of the pkcs7 argument, which must contain SES_MARK, and
            // Base64-decodes everything after its first occurrence.
            string signName = pkcs7.SignName;
            return Convert.FromBase64String(signName.Substring(signName.IndexOf(SES_MARK) + SES_MARK.Length));
        }

        /// <summary>
        /// iText calls GetSignatureDictionary while it builds the signature dictionary, and this
        /// adds /Name with the string given at construction.
        /// </summary>
        private class SESignatureEvent : PdfSignatureAppearance.ISignatureEvent
        {
            private readonly string name;

            public SESignatureEvent(string name)
            {
                this.name = name;
            }

            public void GetSignatureDictionary(PdfDictionary sig)
            {
                sig.Put(PdfName.Name, new PdfString(name));
            }
        }

        /// <summary>
        /// 由外部签名(SignFunc)完成SM3withSM2签名
        /// </summary>
        private class SM2ExternalSignatureFactory : ISignatureFactory, IStreamCalculator<IBlockResult>
        {
            private readonly IExternalSignature externalSignature;
            /// <summary>
            /// There is one buffer per instance, and CreateCalculator returns this same object. The
            /// CMS generator writes the signed attributes here, and GetResult signs all that was
            /// written. The buffer is never cleared, so an instance serves one signature, and
            /// SignDetached makes a new one on each call.
            /// </summary>
            private readonly MemoryStream stream = new MemoryStream();

            public SM2ExternalSignatureFactory(IExternalSignature externalSignature)
            {
                this.externalSignature = externalSignature;
            }

            public object AlgorithmDetails
            {
                // The signer info builder also takes the digest algorithm, SM3, from this
                // identifier, which PdfSealTests checks.
                get { return new AlgorithmIdentifier(GMObjectIdentifiers.sm2sign_with_sm3); }
            }

            public IStreamCalculator<IBlockResult> CreateCalculator()
            {
                return this;
            }

            public Stream Stream
            {
                get { return stream; }
            }

            public IBlockResult GetResult()
            {
                // The external signer gets the raw DER of the signed attributes, not a digest, so
                // hashing is left to it.
                return new SimpleBlockResult(externalSignature.Sign(stream.ToArray()));
            }
        }
    }
}
