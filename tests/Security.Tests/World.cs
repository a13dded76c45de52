/*
 * Builds a temporary set of keys, certificates and seal pictures for the security tests, serves
 * them over HTTP, and supplies helpers for signing, drawing pictures and making PDFs. The
 * constructor issues four worlds into one per-instance directory. It copies every CA certificate
 * except the untrusted one's into a trust folder and starts the server on that folder. Signer,
 * Certified and KeySignature all end in the static Sign, which picks the algorithm from the key
 * type. xUnit shares one instance across the "world" collection and disposes it once, which stops
 * the server and deletes the directory.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using PdfUtil;
using Xunit;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;
using X509CertificateParser = Org.BouncyCastle.X509.X509CertificateParser;

namespace Security.Tests
{
    /// <summary>
    /// The test world issued by the seal server stand-in (RSA, SM2, an expired seal, and an untrusted CA's world)
    /// and the stand-in serving on port 80, trusting every CA but the untrusted one's.
    /// </summary>
    public class World : IDisposable
    {
        public const string Url = "http://127.0.0.1/seal/";
        /// <summary>
        /// The GUID suffix gives each instance its own directory, so concurrent runs never share
        /// files.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener server;

        public World()
        {
            string picture = Path.Combine(Dir, "seal.png");
            Directory.CreateDirectory(Path.Combine(Dir, "trust"));
            File.WriteAllBytes(picture, Picture(ImageFormat.Png));
            DateTime now = DateTime.UtcNow;
            SealServer.Program.Issue(Path.Combine(Dir, "rsa"), picture, false, now.AddMinutes(-5), now.AddYears(1));
            SealServer.Program.Issue(Path.Combine(Dir, "sm2"), picture, true, now.AddMinutes(-5), now.AddYears(1));
            // Validity ended a year ago, so this world's certificates are out of date whenever the
            // tests run.
            SealServer.Program.Issue(Path.Combine(Dir, "expired"), picture, false, now.AddYears(-2), now.AddYears(-1));
            SealServer.Program.Issue(Path.Combine(Dir, "untrusted"), picture, false, now.AddMinutes(-5), now.AddYears(1));
            // "untrusted" is left out here, so the server has no CA certificate for it in the
            // trust folder.
            foreach (string world in new[] { "rsa", "sm2", "expired" })
            {
                File.Copy(Path.Combine(Dir, world, "ca", "ca.cer"), Path.Combine(Dir, "trust", world + ".cer"));
            }
            server = SealServer.Program.Serve("http://+:80/seal/", Path.Combine(Dir, "trust"));
        }

        public byte[] Read(string world, string file)
        {
            return File.ReadAllBytes(Path.Combine(Dir, world, file));
        }

        public AsymmetricKeyParameter Key(string world)
        {
            return PrivateKeyFactory.CreateKey(Read(world, "user.key"));
        }

        /// <summary>
        /// The caller's key: SHA1withRSA, or SM3withSM2 for an SM2 key.
        /// </summary>
        public SignFunc Signer(string world)
        {
            AsymmetricKeyParameter key = Key(world);
            // The pem output is the Base64 text of the raw signature bytes, and the delegate
            // always returns 0.
            return (byte[] inData, out string pem, out byte[] sign) =>
            {
                sign = Sign(key, inData);
                pem = Convert.ToBase64String(sign);
                return 0;
            };
        }

        public static byte[] Sign(AsymmetricKeyParameter key, byte[] data)
        {
            // Any EC private key gets SM3withSM2; every other key type gets SHA1withRSA.
            ISigner signer = SignerUtilities.GetSigner(key is ECPrivateKeyParameters ? "SM3withSM2" : "SHA1withRSA");
            signer.Init(true, key);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.GenerateSignature();
        }

        public static byte[] Picture(ImageFormat format)
        {
            // The ellipse is inset 10 pixels on each side: 10+100 leaves 10 of 120 horizontally,
            // and 10+60 leaves 10 of 80 vertically.
            using (Bitmap bmp = new Bitmap(120, 80))
            using (Graphics g = Graphics.FromImage(bmp))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.White);
                g.FillEllipse(Brushes.Red, 10, 10, 100, 60);
                bmp.Save(ms, format);
                return ms.ToArray();
            }
        }

        public static byte[] Pdf(int pages)
        {
            MemoryStream ms = new MemoryStream();
            Document doc = new Document(PageSize.A4);
            PdfWriter.GetInstance(doc, ms);
            doc.Open();
            for (int i = 1; i <= pages; i++)
            {
                doc.NewPage();
                doc.Add(new Paragraph("Test document, page " + i));
            }
            doc.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// The PDF certified with no changes allowed, by the RSA world's user.
        /// </summary>
        public byte[] Certified(byte[] pdf)
        {
            MemoryStream ms = new MemoryStream();
            // Append mode with no temp file keeps the input bytes unchanged as the first revision
            // and builds the result in memory.
            PdfStamper stp = PdfStamper.CreateSignature(new PdfReader(pdf), ms, '\0', null, true);
            stp.SignatureAppearance.CertificationLevel = PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED;
            // The chain holds only the user certificate, not its CA.
            List<X509Certificate> chain = new List<X509Certificate> { new X509CertificateParser().ReadCertificate(Read("rsa", "user.cer")) };
            // No CRL, OCSP or timestamp is added. A size estimate of 0 leaves the reserved space
            // to iText.
            iTextSharp.text.pdf.security.MakeSignature.SignDetached(stp.SignatureAppearance, new KeySignature(Key("rsa")), chain, null, null, null, 0, CryptoStandard.Cms);
            return ms.ToArray();
        }

        public void Dispose()
        {
            // The listener is stopped before its trust folder is deleted.
            server.Stop();
            Directory.Delete(Dir, true);
        }

        /// <summary>
        /// Compares PDF coordinates to a hundredth of a point.
        /// </summary>
        public class Near : IEqualityComparer<float>
        {
            public bool Equals(float x, float y)
            {
                // The comparison is strict, so values exactly 0.01 apart count as different.
                return Math.Abs(x - y) < 0.01;
            }

            public int GetHashCode(float obj)
            {
                // A constant hash puts every value in one bucket, so values that are near each
                // other never land in different buckets.
                return 0;
            }
        }

        private class KeySignature : IExternalSignature
        {
            private readonly AsymmetricKeyParameter key;

            public KeySignature(AsymmetricKeyParameter key)
            {
                this.key = key;
            }

            /// <summary>
            /// These names must match what World.Sign does for an RSA key, which is SHA1withRSA.
            /// </summary>
            public string GetHashAlgorithm()
            {
                return "SHA1";
            }

            public string GetEncryptionAlgorithm()
            {
                return "RSA";
            }

            public byte[] Sign(byte[] message)
            {
                return World.Sign(key, message);
            }
        }
    }

    /// <summary>
    /// Test classes marked with this collection share one World, so port 80 is bound only once.
    /// </summary>
    [CollectionDefinition("world")]
    public class WorldCollection : ICollectionFixture<World>
    {
    }
}
