/*
 * Runs PdfUtilManager's two-step signing as a caller would. PreSign with a file ID returns the
 * bytes to sign, and World.Sign signs them with the rsa key. addSign with the same ID then returns
 * the signed PDF, which verifySign and iText's signature fields check.
 */
using System;
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using PdfUtilCom;
using Xunit;

namespace Security.Tests
{
    [Collection("world")]
    public class PdfUtilComTests
    {
        /// <summary>
        /// Seeded from the clock so IDs differ between runs; each PreSign takes a fresh ID that its
        /// addSign must reuse.
        /// </summary>
        private static ulong nextFileID = (ulong)DateTime.Now.Ticks;
        private readonly World world;
        private readonly PdfUtilManagerInterface manager = new PdfUtilManager();

        public PdfUtilComTests(World world)
        {
            this.world = world;
        }

        private byte[] PreSignAndSign(byte[] pdf, string text)
        {
            ulong fileID = nextFileID++;
            byte[] toSign = manager.PreSign(pdf, fileID, Convert.ToBase64String(world.Read("rsa", "user.cer")), text, "20261214103000");
            Assert.NotNull(toSign);
            return manager.addSign(fileID, World.Sign(world.Key("rsa"), toSign));
        }

        [Fact]
        public void PreSignAddSign_SavedFileVerifiesWithSealAtLowerRight()
        {
            string input = Path.Combine(world.Dir, "com-in.pdf"), output = Path.Combine(world.Dir, "com-out.pdf");
            File.WriteAllBytes(input, World.Pdf(1));

            byte[] signed = PreSignAndSign(manager.openFile(input), "测试单位");
            Assert.True(manager.saveFile(signed, output));

            byte[] saved = manager.openFile(output);
            Assert.True(manager.verifySign(saved));
            AcroFields fields = new PdfReader(saved).AcroFields;
            string name = fields.GetSignatureNames().Single();
            Assert.Equal("Stand-in Seal User", fields.VerifySignature(name).SignName);
            float[] pos = fields.GetFieldPositions(name);
            // A 30 mm seal is 30 × 72 / 25.4 ≈ 85.04 points.
            float size = 30 * 72 / 25.4f;
            // Page 1, with a rectangle from (595 − 85.04, 0) to (595, 85.04), puts the seal in the
            // lower right corner of a 595-point-wide page.
            Assert.Equal(new[] { 1, 595 - size, 0, 595, size }, pos.Take(5), new World.Near());
        }

        [Fact]
        public void SecondPreSignAddSign_KeepsBothValid()
        {
            // Signs, then signs the result again, each time with a new file ID.
            byte[] twice = PreSignAndSign(PreSignAndSign(World.Pdf(1), "第一"), "第二");

            Assert.Equal(2, new PdfReader(twice).AcroFields.GetSignatureNames().Count);
            Assert.True(manager.verifySign(twice));
        }

        [Fact]
        public void VerifySign_ByteChangedInSignedRange_False()
        {
            byte[] signed = PreSignAndSign(World.Pdf(1), "测试");
            int at = System.Text.Encoding.ASCII.GetString(signed).IndexOf("/MediaBox");
            // Turns the M of the first /MediaBox into N, a byte inside the signed range.
            signed[at + 1] = (byte)'N';

            Assert.False(manager.verifySign(signed));
            Assert.False(manager.verifySign(World.Pdf(1)));
        }

        [Fact]
        public void ErrorPaths_GiveNullOrFalse()
        {
            string empty = Path.Combine(world.Dir, "empty.pdf");
            File.WriteAllBytes(empty, new byte[0]);
            string b64Cert = Convert.ToBase64String(world.Read("rsa", "user.cer"));

            Assert.Null(manager.openFile(Path.Combine(world.Dir, "missing.pdf")));
            Assert.Null(manager.openFile(empty));
            Assert.False(manager.saveFile(World.Pdf(1), Path.Combine(world.Dir, "no-such-folder", "out.pdf")));
            // An empty seal text, or a certified PDF, makes PreSign return null.
            Assert.Null(manager.PreSign(World.Pdf(1), nextFileID++, b64Cert, "", "20261214103000"));
            Assert.Null(manager.PreSign(world.Certified(World.Pdf(1)), nextFileID++, b64Cert, "测试", "20261214103000"));
        }
    }
}
