using Org.BouncyCastle.Asn1;

namespace PdfUtil
{
    /// <summary>
    /// 电子印章 SESeal ::= SEQUENCE { esealInfo SES_SealInfo, signInfo SES_SignInfo } (GM/T 0031-2014)
    /// </summary>
    public class SESeal : Asn1Encodable
    {
        private readonly Asn1Sequence seq;

        public SESeal(Asn1Sequence seq)
        {
            this.seq = seq;
            SealInfo = new SES_PlainInfo(Asn1Sequence.GetInstance(seq[0]));
            SES_SignInfo = new SES_SignInfo(Asn1Sequence.GetInstance(seq[1]));
        }

        /// <summary>
        /// 印章信息(SES_SealInfo)
        /// </summary>
        public SES_PlainInfo SealInfo { get; private set; }

        /// <summary>
        /// 制章人对印章的签名信息
        /// </summary>
        public SES_SignInfo SES_SignInfo { get; private set; }

        public override Asn1Object ToAsn1Object()
        {
            return seq;
        }
    }

    /// <summary>
    /// 印章信息 SES_SealInfo ::= SEQUENCE { header, esID, property, picture }, 制章人签名的原文
    /// property ::= SEQUENCE { type, name, certList SEQUENCE OF OCTET STRING, createDate, validStart, validEnd }
    /// picture ::= SEQUENCE { type, data OCTET STRING, width, height }
    /// </summary>
    public class SES_PlainInfo : Asn1Encodable
    {
        private readonly Asn1Sequence seq;

        public SES_PlainInfo(Asn1Sequence seq)
        {
            this.seq = seq;
            Asn1Sequence property = Asn1Sequence.GetInstance(seq[2]);
            Asn1Sequence picture = Asn1Sequence.GetInstance(seq[3]);
            CertList = Asn1Sequence.GetInstance(property[2]);
            ValidStart = Asn1UtcTime.GetInstance(property[4]);
            ValidEnd = Asn1UtcTime.GetInstance(property[5]);
            PictureData = Asn1OctetString.GetInstance(picture[1]);
        }

        public Asn1Sequence CertList { get; private set; }

        public Asn1UtcTime ValidStart { get; private set; }

        public Asn1UtcTime ValidEnd { get; private set; }

        public Asn1OctetString PictureData { get; private set; }

        public override Asn1Object ToAsn1Object()
        {
            return seq;
        }
    }

    /// <summary>
    /// 制章人签名 SES_SignInfo ::= SEQUENCE { cert OCTET STRING, signatureAlgorithm OID, signData BIT STRING }
    /// </summary>
    public class SES_SignInfo : Asn1Encodable
    {
        private readonly Asn1Sequence seq;

        public SES_SignInfo(Asn1Sequence seq)
        {
            this.seq = seq;
            Cert = Asn1OctetString.GetInstance(seq[0]);
            SignData = DerBitString.GetInstance(seq[2]);
        }

        public Asn1OctetString Cert { get; private set; }

        public DerBitString SignData { get; private set; }

        public override Asn1Object ToAsn1Object()
        {
            return seq;
        }
    }

    /// <summary>
    /// 电子签章 SES_Signature ::= SEQUENCE { toSign TBS_Sign, signature BIT STRING }
    /// </summary>
    public class SES_Signature : Asn1Encodable
    {
        private readonly Asn1Sequence seq;

        public SES_Signature(Asn1Sequence seq)
        {
            this.seq = seq;
            ToSign = new TBS_Sign(Asn1Sequence.GetInstance(seq[0]));
            Signature = DerBitString.GetInstance(seq[1]);
        }

        public SES_Signature(TBS_Sign toSign, byte[] signature)
            : this(new DerSequence(toSign, new DerBitString(signature)))
        {
        }

        public TBS_Sign ToSign { get; private set; }

        public DerBitString Signature { get; private set; }

        public override Asn1Object ToAsn1Object()
        {
            return seq;
        }
    }

    /// <summary>
    /// 签章原文 TBS_Sign ::= SEQUENCE { version INTEGER, eseal SESeal, timeInfo BIT STRING, dataHash BIT STRING,
    /// propertyInfo IA5String, cert OCTET STRING, signatureAlgorithm OID }
    /// </summary>
    public class TBS_Sign : Asn1Encodable
    {
        private readonly Asn1Sequence seq;

        public TBS_Sign(Asn1Sequence seq)
        {
            this.seq = seq;
            Seal = new SESeal(Asn1Sequence.GetInstance(seq[1]));
            TimeInfo = DerBitString.GetInstance(seq[2]);
            Cert = Asn1OctetString.GetInstance(seq[5]);
        }

        public TBS_Sign(SESeal seal, byte[] timeInfo, byte[] dataHash, string propertyInfo, byte[] cert, string signatureAlgorithm)
            : this(new DerSequence(new DerInteger(4), seal, new DerBitString(timeInfo), new DerBitString(dataHash),
                new DerIA5String(propertyInfo), new DerOctetString(cert), new DerObjectIdentifier(signatureAlgorithm)))
        {
        }

        public SESeal Seal { get; private set; }

        public DerBitString TimeInfo { get; private set; }

        public Asn1OctetString Cert { get; private set; }

        public override Asn1Object ToAsn1Object()
        {
            return seq;
        }
    }
}
