// STAND-IN: replaces the seal server that PdfUtil's SealServer.cs talks to (it can't be had here), and plays the
// seal maker and CA of the test world. It serves getSignDate (its own clock) and verifyCert (the certificate is
// checked against the trusted CA certificates in a folder and against its dates), and issues a CA, a seal maker,
// a user and an SESeal (GM/T 0031-2014 layout) made from a picture, RSA (SHA1withRSA) or SM2 (SM3withSM2).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace SealServer
{
    /// <summary>
    /// Main either starts an HttpListener and then blocks its thread forever, or writes keys,
    /// certificates and a seal into a folder and exits; any other arguments print usage and return
    /// 1. Each OnRequest ends its pending context and queues the next one before answering, and a
    /// stopped listener ends that chain through the caught exception. Every request without a
    /// non-empty JSESSIONID cookie gets error 80001 before its path is examined. Replies are JSON
    /// strings built by hand, with result given as the text True or False. Issue signs all three
    /// certificates with one CA key, using a validity window that starts a day back and runs two
    /// years. The maker key signs the DER encoding of the seal's info sequence.
    /// </summary>
    public static class Program
    {
        public const int ERR_NO_SESSION = 80001;
        public const int ERR_BAD_CERT = 80002;
        public const int ERR_UNTRUSTED = 80003;
        public const int ERR_EXPIRED = 80004;

        private static readonly SecureRandom random = new SecureRandom();

        public static int Main(string[] args)
        {
            if (args.Length >= 3 && args[0] == "serve")
            {
                Serve(args[1], args[2]);
                Console.WriteLine("serving " + args[1] + ", trusted CAs in " + args[2]);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                return 0;
            }
            if (args.Length >= 3 && args[0] == "issue")
            {
                bool sm2 = args.Length > 3 && args[3] == "-sm2";
                Issue(args[1], args[2], sm2, DateTime.UtcNow, DateTime.UtcNow.AddYears(1));
                Console.WriteLine("issued " + (sm2 ? "SM2" : "RSA") + " world into " + args[1]);
                return 0;
            }
            Console.WriteLine("SealServer serve <url prefix, e.g. http://+:80/seal/> <trusted CA folder>");
            Console.WriteLine("SealServer issue <folder> <seal picture> [-sm2]");
            return 1;
        }

        #region seal server
        /// <summary>
        /// Starts answering getSignDate and verifyCert under the prefix.
        /// </summary>
        public static HttpListener Serve(string prefix, string trustDir)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnRequest, new object[] { listener, trustDir });
            return listener;
        }

        private static void OnRequest(IAsyncResult ar)
        {
            object[] state = (object[])ar.AsyncState;
            HttpListener listener = (HttpListener)state[0];
            HttpListenerContext ctx;
            try
            {
                ctx = listener.EndGetContext(ar);
                listener.BeginGetContext(OnRequest, state);
            }
            catch (Exception)
            {
                return; //stopped
            }
            string json;
            string path = ctx.Request.Url.AbsolutePath;
            if (ctx.Request.Cookies["JSESSIONID"] == null || ctx.Request.Cookies["JSESSIONID"].Value == "")
            {
                json = Error(ERR_NO_SESSION, "no session (JSESSIONID)");
            }
            else if (path.EndsWith("/getSignDate"))
            {
                json = "{\"result\":\"True\",\"data\":{\"sysDate\":\"" + DateTime.Now.ToString("yyyyMMddHHmmssff") + "\"}}";
            }
            else if (path.EndsWith("/verifyCert"))
            {
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                json = VerifyCert(HttpUtility.ParseQueryString(body)["cert"], (string)state[1]);
            }
            else
            {
                ctx.Response.StatusCode = 404;
                json = Error(404, "unknown call " + path);
            }
            byte[] data = Encoding.UTF8.GetBytes(json);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        /// <summary>
        /// True when a trusted CA signed the certificate and it is within its dates.
        /// </summary>
        public static string VerifyCert(string b64Cert, string trustDir)
        {
            X509Certificate cert;
            try
            {
                cert = new X509CertificateParser().ReadCertificate(Convert.FromBase64String(b64Cert));
            }
            catch (Exception)
            {
                return Error(ERR_BAD_CERT, "not a certificate");
            }
            bool trusted = false;
            foreach (string file in Directory.GetFiles(trustDir, "*.cer"))
            {
                X509Certificate ca = new X509CertificateParser().ReadCertificate(File.ReadAllBytes(file));
                try
                {
                    if (ca.SubjectDN.Equivalent(cert.IssuerDN))
                    {
                        cert.Verify(ca.GetPublicKey());
                        trusted = true;
                    }
                }
                catch (Exception)
                {
                    //another CA's key
                }
            }
            if (!trusted)
            {
                return Error(ERR_UNTRUSTED, "certificate not issued by a trusted CA");
            }
            // IsValidNow checks the current time, so a certificate from Issue fails here once its
            // two-year window has passed.
            if (!cert.IsValidNow)
            {
                return Error(ERR_EXPIRED, "certificate outside its validity");
            }
            return "{\"result\":\"True\"}";
        }

        private static string Error(int code, string msg)
        {
            return "{\"result\":\"False\",\"errorCode\":\"" + code + "\",\"errorMsg\":\"" + msg + "\"}";
        }
        #endregion

        #region seal maker and CA
        /// <summary>
        /// Issues into dir: ca/ca.cer, maker.cer, user.cer, user.key (PKCS#8) and seal.seal (DER SESeal, the user's
        /// certificate first in its certList, valid from sealStart to sealEnd, signed by the maker).
        /// </summary>
        public static void Issue(string dir, string picture, bool sm2, DateTime sealStart, DateTime sealEnd)
        {
            Directory.CreateDirectory(Path.Combine(dir, "ca"));
            DateTime from = DateTime.UtcNow.AddDays(-1), to = DateTime.UtcNow.AddYears(2);
            AsymmetricCipherKeyPair caKey = NewKey(sm2), makerKey = NewKey(sm2), userKey = NewKey(sm2);
            X509Certificate ca = MakeCert("CN=Stand-in CA", caKey.Public, "CN=Stand-in CA", caKey.Private, from, to, sm2);
            X509Certificate maker = MakeCert("CN=Stand-in Seal Maker", makerKey.Public, "CN=Stand-in CA", caKey.Private, from, to, sm2);
            X509Certificate user = MakeCert("CN=Stand-in Seal User", userKey.Public, "CN=Stand-in CA", caKey.Private, from, to, sm2);
            File.WriteAllBytes(Path.Combine(dir, "ca", "ca.cer"), ca.GetEncoded());
            File.WriteAllBytes(Path.Combine(dir, "maker.cer"), maker.GetEncoded());
            File.WriteAllBytes(Path.Combine(dir, "user.cer"), user.GetEncoded());
            File.WriteAllBytes(Path.Combine(dir, "user.key"), PrivateKeyInfoFactory.CreatePrivateKeyInfo(userKey.Private).GetDerEncoded());
            byte[] seal = MakeSeal(File.ReadAllBytes(picture), Path.GetExtension(picture).TrimStart('.'), 40, 40,
                new List<X509Certificate> { user }, sealStart, sealEnd, maker, makerKey.Private, sm2);
            File.WriteAllBytes(Path.Combine(dir, "seal.seal"), seal);
        }

        public static AsymmetricCipherKeyPair NewKey(bool sm2)
        {
            IAsymmetricCipherKeyPairGenerator gen;
            if (sm2)
            {
                gen = new ECKeyPairGenerator();
                gen.Init(new ECKeyGenerationParameters(GMObjectIdentifiers.sm2p256v1, random));
            }
            else
            {
                gen = new RsaKeyPairGenerator();
                gen.Init(new KeyGenerationParameters(random, 2048));
            }
            return gen.GenerateKeyPair();
        }

        public static X509Certificate MakeCert(string subject, AsymmetricKeyParameter publicKey, string issuer, AsymmetricKeyParameter issuerKey,
            DateTime notBefore, DateTime notAfter, bool sm2)
        {
            X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(new BigInteger(64, random).Add(BigInteger.One));
            gen.SetIssuerDN(new X509Name(issuer));
            gen.SetSubjectDN(new X509Name(subject));
            gen.SetNotBefore(notBefore);
            gen.SetNotAfter(notAfter);
            gen.SetPublicKey(publicKey);
            gen.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(subject == issuer));
            return gen.Generate(new Asn1SignatureFactory(sm2 ? "SM3WITHSM2" : "SHA1WITHRSA", issuerKey, random));
        }

        /// <summary>
        /// SESeal ::= SEQUENCE { SES_SealInfo, SES_SignInfo { cert, signatureAlgorithm, signData } }
        /// </summary>
        public static byte[] MakeSeal(byte[] picture, string pictureType, int widthMm, int heightMm, List<X509Certificate> owners,
            DateTime validStart, DateTime validEnd, X509Certificate maker, AsymmetricKeyParameter makerKey, bool sm2)
        {
            Asn1EncodableVector certList = new Asn1EncodableVector();
            foreach (X509Certificate owner in owners)
            {
                certList.Add(new DerOctetString(owner.GetEncoded()));
            }
            DerSequence sealInfo = new DerSequence(
                new DerSequence(new DerIA5String("ES"), new DerInteger(4), new DerIA5String("STAND-IN")),
                new DerIA5String(DateTime.UtcNow.ToString("yyyyMMddHHmmssfff")),
                new DerSequence(new DerInteger(1), new DerUtf8String("Stand-in Seal"), new DerSequence(certList),
                    new DerUtcTime(DateTime.UtcNow, 2049), new DerUtcTime(validStart, 2049), new DerUtcTime(validEnd, 2049)),
                new DerSequence(new DerIA5String(pictureType), new DerOctetString(picture), new DerInteger(widthMm), new DerInteger(heightMm)));
            ISigner signer = SignerUtilities.GetSigner(sm2 ? "SM3withSM2" : "SHA1withRSA");
            signer.Init(true, new ParametersWithRandom(makerKey, random));
            byte[] plain = sealInfo.GetDerEncoded();
            signer.BlockUpdate(plain, 0, plain.Length);
            DerSequence signInfo = new DerSequence(new DerOctetString(maker.GetEncoded()),
                sm2 ? GMObjectIdentifiers.sm2sign_with_sm3 : PkcsObjectIdentifiers.Sha1WithRsaEncryption, new DerBitString(signer.GenerateSignature()));
            return new DerSequence(sealInfo, signInfo).GetDerEncoded();
        }
        #endregion
    }
}
