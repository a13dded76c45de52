/*
 * Holds one seal and one signature and reads their fields. The two parsing methods replace the
 * held objects, and every getter reads whatever is held at that moment. With nothing parsed or
 * passed in, the getters throw NullReferenceException. Parsing a signature also replaces the held
 * seal with the one embedded in it, so the seal getters then describe that seal.
 */
using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;

namespace PdfUtil
{
    /// <summary>
    /// 电子印章(SESeal)与电子签章(SES_Signature)的读取操作
    /// </summary>
    public class SESealOP
    {
        private SESeal seal;
        private SES_Signature signature;

        public SESealOP(SESeal seal, SES_Signature signature)
        {
            this.seal = seal;
            this.signature = signature;
        }

        /// <summary>
        /// 解析电子印章, 不是电子印章时返回null
        /// </summary>
        public SESeal GetDerSESeal(byte[] data)
        {
            try
            {
                // On a parse failure the assignment is skipped, so the previously held seal stays.
                seal = new SESeal(Asn1Sequence.GetInstance(Asn1Object.FromByteArray(data)));
                return seal;
            }
            catch (Exception)
            {
                // Any exception, malformed DER included, counts as not a seal.
                return null;
            }
        }

        /// <summary>
        /// 取电子印章中制章人签名的原文(SES_SealInfo)
        /// </summary>
        public SES_PlainInfo GetDerPlainInfo(byte[] data)
        {
            // Unlike GetDerSESeal, it neither catches parse errors nor changes the held seal.
            return new SESeal(Asn1Sequence.GetInstance(Asn1Object.FromByteArray(data))).SealInfo;
        }

        /// <summary>
        /// 制章人证书
        /// </summary>
        public byte[] GetSES_SignCert()
        {
            return seal.SES_SignInfo.Cert.GetOctets();
        }

        /// <summary>
        /// 印章证书列表(Base64), 第一个为印章所有者的证书
        /// </summary>
        public List<string> GetSES_SealCerts()
        {
            List<string> certs = new List<string>();
            foreach (Asn1Encodable cert in seal.SealInfo.CertList)
            {
                // Each list entry must be an OCTET STRING, and its content bytes are
                // Base64-encoded in list order.
                certs.Add(Convert.ToBase64String(Asn1OctetString.GetInstance(cert).GetOctets()));
            }
            return certs;
        }

        public byte[] GetSES_SealPictureData()
        {
            return seal.SealInfo.PictureData.GetOctets();
        }

        public DateTime GetSES_SealValidStartDate()
        {
            return seal.SealInfo.ValidStart.ToDateTime();
        }

        public DateTime GetSES_SealValidEndDate()
        {
            return seal.SealInfo.ValidEnd.ToDateTime();
        }

        /// <summary>
        /// 解析电子签章, 不是电子签章时返回null
        /// </summary>
        public SES_Signature GetDerSignature(byte[] data)
        {
            try
            {
                signature = new SES_Signature(Asn1Sequence.GetInstance(Asn1Object.FromByteArray(data)));
                // Keeps the seal getters in step with the signature just parsed.
                seal = signature.ToSign.Seal;
                return signature;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public TBS_Sign GetToSign()
        {
            return signature.ToSign;
        }

        public byte[] GetSES_SignatureData()
        {
            return signature.Signature.GetBytes();
        }

        /// <summary>
        /// 签章人证书
        /// </summary>
        public byte[] GetSES_SignatureCert()
        {
            return signature.ToSign.Cert.GetOctets();
        }

        /// <summary>
        /// 签章时间, UTCTime的DER编码
        /// </summary>
        public byte[] GetSES_SignatureTimeInfo()
        {
            return signature.ToSign.TimeInfo.GetBytes();
        }
    }
}
