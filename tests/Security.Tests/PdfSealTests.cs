/*
 * Exercises PdfSeal end to end against the shared World fixture. Seals and certificates come from
 * named folders through world.Read, and signing runs through world.Signer. Each result is checked
 * by its return code, by the signature dictionaries iText reads back, and by VerifySeal. Two tests
 * change process-wide state and restore it in finally blocks.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Cms;
using PdfUtil;
using Xunit;
using X509CertificateParser = Org.BouncyCastle.X509.X509CertificateParser;

namespace Security.Tests
{
    /// <summary>
    /// Classes in one xUnit collection run one after another and share the fixture, so a test that
    /// changes shared state must put it back.
    /// </summary>
    [Collection("world")]
    public class PdfSealTests
    {
        private const string Session = "test-session";
        private readonly World world;
        private readonly IPdfSeal pdfSeal = new PdfSeal();

        public PdfSealTests(World world)
        {
            this.world = world;
            // Every test starts from the fixture's server, and Sign_ServerUrlWithPort_Signs
            // restores this value after changing it.
            pdfSeal.SetServerUrl(World.Url);
        }

        /// <summary>
        /// Signs at x 200, y 300 on the given page with the certWorld signer. A non-null seal
        /// overrides the sealWorld seal file, and gm selects SignGM. Returns PdfSeal's code, 0 on
        /// success.
        /// </summary>
        private int Sign(string sealWorld, string certWorld, byte[] pdf, int page, out byte[] signed, bool gm = false, byte[] seal = null)
        {
            seal = seal ?? world.Read(sealWorld, "seal.seal");
            byte[] cert = world.Read(certWorld, "user.cer");
            return gm
                ? pdfSeal.SignGM(Session, pdf, seal, cert, out signed, 200, 300, page, world.Signer(certWorld))
                : pdfSeal.Sign(Session, pdf, seal, cert, out signed, 200, 300, page, world.Signer(certWorld));
        }

        /// <summary>
        /// Takes the last name iText lists as the signature just added; the out name lets callers
        /// look up its field.
        /// </summary>
        private static PdfDictionary LastSignature(byte[] pdf, out string name)
        {
            AcroFields fields = new PdfReader(pdf).AcroFields;
            name = fields.GetSignatureNames().Last();
            return fields.GetSignatureDictionary(name);
        }

        [Fact]
        public void Sign_PutsSealPictureAtPlaceAndSizeAndVerifies()
        {
            byte[] signed;
            Assert.Equal(0, Sign("rsa", "rsa", World.Pdf(2), 2, out signed));

            string name;
            PdfDictionary sig = LastSignature(signed, out name);
            Assert.StartsWith(MakeSignature.SES_MARK, sig.GetAsString(PdfName.Name).ToUnicodeString());
            float[] pos = new PdfReader(signed).AcroFields.GetFieldPositions(name);
            // A 40 mm seal in points: 40 × 72 / 25.4 ≈ 113.39.
            float size = 40 * 72 / 25.4f;
            // The seal is centred on (200, 300), measured from the top of an 842-point-high page.
            // That gives page 2 with llx ≈ 143.31, lly ≈ 485.31, urx ≈ 256.69 and ury ≈ 598.69,
            // and World.Near allows for rounding.
            Assert.Equal(new float[] { 2, 200 - size / 2, 842 - 300 - size / 2, 200 + size / 2, 842 - 300 + size / 2 }, pos.Take(5), new World.Near());
            Assert.Equal(0, pdfSeal.VerifySeal(Session, signed));
        }

        [Fact]
        public void Sign_SecondSealOnSignedFile_BothVerify()
        {
            byte[] once, twice;
            Assert.Equal(0, Sign("rsa", "rsa", World.Pdf(1), 1, out once));
            // Signs the signed output again, here with page 0, and both signatures must then
            // verify.
            Assert.Equal(0, Sign("rsa", "rsa", once, 0, out twice));

            Assert.Equal(2, new PdfReader(twice).AcroFields.GetSignatureNames().Count);
            Assert.Equal(0, pdfSeal.VerifySeal(Session, twice));
        }

        [Fact]
        public void VerifySeal_ByteChangedInSignedRange_Fails()
        {
            byte[] signed;
            Assert.Equal(0, Sign("rsa", "rsa", World.Pdf(1), 1, out signed));
            // Turns the M of the first /MediaBox into N, a byte inside the signed range, which
            // must give 90012; a never-signed PDF gives 90011.
            int at = System.Text.Encoding.ASCII.GetString(signed).IndexOf("/MediaBox");
            signed[at + 1] = (byte)'N';

            Assert.Equal(90012, pdfSeal.VerifySeal(Session, signed));
            Assert.Equal(90011, pdfSeal.VerifySeal(Session, World.Pdf(1)));
        }

        [Fact]
        public void SignGM_RsaCertificate_PlainPkcs7WithoutSealVerifies()
        {
            byte[] signed;
            Assert.Equal(0, Sign("rsa", "rsa", World.Pdf(1), 1, out signed, true));

            string name;
            // Even in GM mode, an RSA certificate must leave no /Name entry, so no SES_Signature
            // is stored.
            Assert.Null(LastSignature(signed, out name).Get(PdfName.Name));
            Assert.Equal(0, pdfSeal.VerifySeal(Session, signed));
        }

        [Fact]
        public void SignGM_Sm2Certificate_Sm3Sm2Pkcs7VerifiedByCms()
        {
            byte[] signed;
            Assert.Equal(0, Sign("sm2", "sm2", World.Pdf(1), 1, out signed, true));

            string name;
            PdfDictionary sig = LastSignature(signed, out name);
            // Rebuilds the signed bytes from the /ByteRange pairs of offset and length, the pieces
            // around /Contents.
            PdfArray range = sig.GetAsArray(PdfName.Byterange);
            MemoryStream content = new MemoryStream();
            for (int i = 0; i < range.Size; i += 2)
            {
                content.Write(signed, range.GetAsNumber(i).IntValue, range.GetAsNumber(i + 1).IntValue);
            }
            CmsSignedData cms = new CmsSignedData(new CmsProcessableByteArray(content.ToArray()), sig.GetAsString(PdfName.Contents).GetOriginalBytes());
            SignerInformation signer = cms.GetSignerInfos().GetSigners().Single();
            // An SM3 digest shows that the SM2 branch of MakeSignature built this CMS.
            Assert.Equal(GMObjectIdentifiers.sm3, signer.DigestAlgorithmID.Algorithm);
            Assert.True(signer.Verify(new X509CertificateParser().ReadCertificate(world.Read("sm2", "user.cer"))));
        }

        [Fact]
        public void Sign_BrokenSeal_IsRefused()
        {
            byte[] seal = world.Read("rsa", "seal.seal"), signed;
            byte[] flipped = (byte[])seal.Clone();
            // Flipping the lowest bit of the last byte must give 90005, cutting off the last 20
            // bytes gives 90004, and an expired seal and certificate give 90006.
            flipped[flipped.Length - 1] ^= 0x01;

            Assert.Equal(90005, Sign("rsa", "rsa", World.Pdf(1), 1, out signed, false, flipped));
            Assert.Equal(90004, Sign("rsa", "rsa", World.Pdf(1), 1, out signed, false, seal.Take(seal.Length - 20).ToArray()));
            Assert.Equal(90006, Sign("expired", "expired", World.Pdf(1), 1, out signed));
            Assert.Null(signed);
        }

        [Fact]
        public void Sign_ErrorPaths_GiveTheirCodes()
        {
            byte[] signed;
            byte[] seal = world.Read("rsa", "seal.seal");
            // An empty PDF gives 90003, an untrusted certificate 90002, the maker certificate in
            // place of the user's 90023, page 3 of a two-page file 90022, and a certified PDF
            // 90008.
            Assert.Equal(90003, pdfSeal.Sign(Session, new byte[0], seal, world.Read("rsa", "user.cer"), out signed, 200, 300, 1, world.Signer("rsa")));
            Assert.Equal(90002, Sign("rsa", "untrusted", World.Pdf(1), 1, out signed));
            Assert.Equal(90023, pdfSeal.Sign(Session, World.Pdf(1), seal, world.Read("rsa", "maker.cer"), out signed, 200, 300, 1, world.Signer("rsa")));
            Assert.Equal(90022, Sign("rsa", "rsa", World.Pdf(2), 3, out signed));
            Assert.Equal(90008, Sign("rsa", "rsa", world.Certified(World.Pdf(1)), 1, out signed));
            // A signer callback that returns 1 with no signature must end Sign with 90009.
            SignFunc refused = (byte[] inData, out string pem, out byte[] sign) => { pem = null; sign = null; return 1; };
            Assert.Equal(90009, pdfSeal.Sign(Session, World.Pdf(1), seal, world.Read("rsa", "user.cer"), out signed, 200, 300, 1, refused));
            Assert.Equal("用户证书与印章证书不一致，请重新制章", pdfSeal.GetErrMsg(90023));
        }

        [Fact]
        public void Sign_ServerUrlWithPort_Signs()
        {
            // Runs a second seal server on port 18080 to show that a URL with an explicit port
            // works; the finally block stops it and restores the fixture URL.
            HttpListener server = SealServer.Program.Serve("http://+:18080/seal/", Path.Combine(world.Dir, "trust"));
            try
            {
                pdfSeal.SetServerUrl("http://127.0.0.1:18080/seal/");
                byte[] signed;
                Assert.Equal(0, Sign("rsa", "rsa", World.Pdf(1), 1, out signed));
            }
            finally
            {
                server.Stop();
                pdfSeal.SetServerUrl(World.Url);
            }
        }

        [Fact]
        public void Sign_SealMakerRefusedByServer_GivesServerCodeAndMessage()
        {
            byte[] signed;
            // When the server rejects the seal's maker, Sign must return the server's own code,
            // and GetErrMsg must return its message.
            int ret = Sign("untrusted", "rsa", World.Pdf(1), 1, out signed);

            Assert.Equal(SealServer.Program.ERR_UNTRUSTED, ret);
            Assert.Equal("certificate not issued by a trusted CA", pdfSeal.GetErrMsg(ret));
        }

        [Fact]
        public void ExtractSealAndAutograph_GiveChosenPictureAsPng()
        {
            // EXTRACTSEAL_PICTURE chooses the picture. PNG and JPEG sources must both come back as
            // PNG, and with the variable unset both calls give 90030.
            string png = Path.Combine(world.Dir, "chosen.png"), jpg = Path.Combine(world.Dir, "chosen.jpg");
            File.WriteAllBytes(png, World.Picture(ImageFormat.Png));
            File.WriteAllBytes(jpg, World.Picture(ImageFormat.Jpeg));
            byte[] picData;
            try
            {
                Environment.SetEnvironmentVariable("EXTRACTSEAL_PICTURE", png);
                Assert.Equal(0, pdfSeal.ExtractSeal(out picData));
                AssertPng(picData, png);
                Environment.SetEnvironmentVariable("EXTRACTSEAL_PICTURE", jpg);
                Assert.Equal(0, pdfSeal.ExtractAutograph(out picData));
                AssertPng(picData, jpg);

                Environment.SetEnvironmentVariable("EXTRACTSEAL_PICTURE", null);
                Assert.Equal(90030, pdfSeal.ExtractSeal(out picData));
                Assert.Equal(90030, pdfSeal.ExtractAutograph(out picData));
                Assert.Equal("未选择待提取印章图片", pdfSeal.GetErrMsg(90030));
            }
            finally
            {
                // Clears the variable so later tests see it unset even when an assertion fails.
                Environment.SetEnvironmentVariable("EXTRACTSEAL_PICTURE", null);
            }
        }

        private static void AssertPng(byte[] picData, string chosen)
        {
            // Compares format, size and the pixel at (60, 40), so the picture must be at least 61
            // × 41.
            using (Bitmap bmp = new Bitmap(new MemoryStream(picData)))
            using (Bitmap expected = new Bitmap(chosen))
            {
                Assert.Equal(ImageFormat.Png, bmp.RawFormat);
                Assert.Equal(expected.Size, bmp.Size);
                Assert.Equal(expected.GetPixel(60, 40), bmp.GetPixel(60, 40));
            }
        }
    }
}
