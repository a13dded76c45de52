/*
 * Does the PDF work behind the manager with iTextSharp and BouncyCastle: placing a visible seal,
 * computing the hash for an external signer, embedding the signature that comes back, and checking
 * existing signatures. PreSign opens the document, draws the seal text into a PNG, reserves a
 * signature in the bottom-right corner of page one and returns the hash. It leaves the reader,
 * stamper, output buffer, certificate and reserved size in fields. AddSign must then run on the
 * same instance, because it reuses those fields to write the signature and copy out the finished
 * bytes. verifySign stands alone: it opens its own reader and passes only when every signature
 * checks out.
 */
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;

namespace PdfUtilCom
{
    /// <summary>
    /// A hook that writes a caller-supplied name into the signature dictionary; FullName must be
    /// set before signing, because iText reads it while it builds that dictionary.
    /// </summary>
    internal class MySignatureEvent : iTextSharp.text.pdf.PdfSignatureAppearance.ISignatureEvent
    {
        String fullName;
        public String FullName
        {
            set
            {
                fullName = value;
            }
        }
        public void GetSignatureDictionary(PdfDictionary sig)
        {
            // The name is stored as a Unicode PDF string, so signer names outside Latin script
            // survive.
            sig.Put(PdfName.Name, new PdfString(fullName,
                PdfObject.TEXT_UNICODE));
        }
    }
    /// <summary>
    /// A MemoryStream whose Close and Dispose do nothing, so the signed bytes stay readable after
    /// PdfStamper or a using block closes it; only CloseBuffer or DisposeBuffer actually release
    /// it.
    /// </summary>
    public class BufferStream : MemoryStream
    {
        public BufferStream() : base() { }
        /// <summary>
        /// Wraps the given array at a fixed capacity, so writing past its end throws.
        /// </summary>
        public BufferStream(byte[] buffer) : base(buffer) { }
        public override void Close()
        {
        }
        protected override void Dispose(bool disposing)
        {
        }
        public void CloseBuffer()
        {
            base.Dispose(true);
        }
        public void DisposeBuffer(bool disposing)
        {
            base.Dispose(disposing);
        }
        public void DisposeBuffer()
        {
            base.Dispose(true);
        }
    }

    /// <summary>
    /// Pdf工具类
    /// </summary>
    public class PdfUtils
    {
        /// <summary>
        /// Set by PreSign or verifySign, and closed at the end of AddSign or verifySign.
        /// </summary>
        private PdfReader reader;               // PdfReader实例
        /// <summary>
        /// Kept from PreSign so AddSign can reach its SignatureAppearance; it stays null until
        /// PreSign gets that far.
        /// </summary>
        private PdfStamper pdfStamper = null;         // PdfStamper实例
        /// <summary>
        /// Receives the stamper's output in PreSign and is read back in full by AddSign.
        /// </summary>
        private BufferStream bufferStream;
        private string b64Cert;
        /// <summary>
        /// The size reserved for the signature in PreSign; AddSign passes this same value back.
        /// </summary>
        private int EstimatedSize;  // 预估签名长度
        #region 钉死签章
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(
        IntPtr hdc, // handle to DC
        int nIndex // index of capability
       );
        [System.Runtime.InteropServices.DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern IntPtr GetDC(
        System.IntPtr ptr // handle to window
        );
        #endregion
        /// <summary>
        /// 判断PDF文件是否受到权限保护
        /// </summary>
        /// <returns>true 文件受到权限保护；false pdf文件可写入</returns>
        private bool IsFileProtected()
        {
            // Only the certification level that forbids all changes counts as protected; other
            // levels and uncertified files may be stamped.
            if (reader.GetCertificationLevel() == PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 获取加密算法名称：RSA或SM2
        /// </summary>
        /// <param name="cert">证书</param>
        /// <returns>RSA或SM2</returns>
        private string GetEncryptionAlgorithm(byte[] cert)
        {
            // The DER bytes are parsed and wrapped as X509Certificate2 to reach
            // SignatureAlgorithm; bytes that cannot be parsed throw CryptographicException, and
            // any OID other than the one below is treated as RSA.
            X509Certificate x = new X509Certificate(cert);
            X509Certificate2 x2 = new X509Certificate2(x);

            //OID:1.2.156.10197.1.501
            if (x2.SignatureAlgorithm.Value.Equals("1.2.156.10197.1.501"))
            {
                return "SM2";
            }
            else
            {
                return "RSA";

            }
        }
        private string GetHashAlgorithm(byte[] cert)
        {
            // Returns the enum member's name as text, so an SM2 certificate is paired with SM3 and
            // every other certificate with SHA1.
            if (GetEncryptionAlgorithm(cert).Equals("SM2"))
            {
                return System.Enum.GetName(typeof(HashAlgorithm), HashAlgorithm.SM3);
            }
            else
            {
                return System.Enum.GetName(typeof(HashAlgorithm), HashAlgorithm.SHA1);
            }
        }

        /// <summary>
        /// 把文字画在图片上
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="font">字体</param>
        /// <param name="rect">文本绘制区域</param>
        /// <param name="fontcolor">文本颜色</param>
        /// <param name="backColor">背景色</param>
        private Bitmap TextToBitmap(string text, Font font, Rectangle rect, Color fontcolor, Color backColor)
        {
            Graphics g;
            Bitmap bmp;
            StringFormat sf = new StringFormat(StringFormatFlags.NoClip);
            sf.Alignment = StringAlignment.Center;
            // With an empty rectangle, the size comes from measuring the text on a throwaway 1×1
            // bitmap, plus one pixel to cover truncation: a measured 120.6 × 40.2 becomes 121 ×
            // 41.
            if (rect == Rectangle.Empty)
            {
                bmp = new Bitmap(1, 1);
                g = Graphics.FromImage(bmp);
                SizeF sz = g.MeasureString(text, font, PointF.Empty, sf);
                int width = (int)sz.Width + 1;
                int height = (int)sz.Height + 1;
                rect = new Rectangle(0, 0, width, height);
                bmp.Dispose();
                bmp = new Bitmap(width, height);
            }
            else
            {
                bmp = new Bitmap(rect.Width, rect.Height);
            }
            g = Graphics.FromImage(bmp);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // The background must be filled first, because PreSign later makes this exact color
            // transparent.
            g.FillRectangle(new SolidBrush(backColor), new Rectangle(0, 0, rect.Width, rect.Height));

            string firstrow = "报关专用\r\n电子签章\r\n";
            Font fontrow = new Font("宋体", 38, FontStyle.Bold);
            // A fixed two-line heading in 38-point bold is drawn starting 40 pixels down, whatever
            // the text argument is.
            g.DrawString(firstrow, fontrow, new SolidBrush(fontcolor), new Rectangle(0, 40, rect.Width, rect.Height), sf); //第一行

            //画一个外部矩形

            float penSize = (float)(bmp.Width * 0.05);
            // The border width scales with the bitmap: the 236-pixel seal from PreSign gets an
            // 11.8-pixel pen.
            using (Pen p = new Pen(Color.Red, penSize))
            {
                g.DrawRectangle(p, new Rectangle(0, 0, Math.Abs(bmp.Width), Math.Abs(bmp.Height)));
            }

            // Text of up to five characters is placed 155 pixels down and longer text 160 pixels
            // down, both below the heading.
            if (text.Length <= 5)
            {
                g.DrawString(text, font, new SolidBrush(fontcolor), new Rectangle(0, 155, rect.Width, rect.Height), sf);
            }
            else
            {
                g.DrawString(text, font, new SolidBrush(fontcolor), new Rectangle(0, 160, rect.Width, rect.Height), sf);
            }
            g.Dispose();

            return bmp;
        }
        /// <summary>
        /// The point size shrinks as the seal text grows: under 5 characters gives 36, 5 gives 32,
        /// 6 gives 27, 7 gives 23, 8 gives 20, and 9 or more gives 18.
        /// </summary>
        private int GetTextFond(int textLen)
        {
            if (textLen < 5)
            {
                return 36;
            }
            else if (textLen == 5)
            {
                return 32;
            }
            else if (textLen == 6)
            {
                return 27;
            }
            else if (textLen == 7)
            {
                return 23;
            }
            else if (textLen == 8)
            {
                return 20;
            }
            else
            {
                return 18;
            }
        }
        /// <summary>
        /// 预签
        /// </summary>
        /// <param name="fileStream">文件内容</param>
        /// <param name="b64Cert">证书</param>
        /// <param name="fileType">印章文字</param>
        /// <param name="signDate">签署时间，格式yyyyMMddHHmmss</param>
        /// <returns>预签结果，如果错误则返回null</returns>
        public byte[] PreSign(byte[] fileStream, string b64Cert, string fileType, string signDate)
        {
            // Empty document bytes or empty seal text return null at once; null arguments instead
            // throw NullReferenceException.
            if (fileStream.Length == 0)
            {
                return null;
            }
            if (fileType.Length == 0)
            {
                return null;
            }
            try
            {
                reader = new PdfReader(fileStream);
                // This is a static, process-wide switch; it is set before the stamper is created
                // below, and it applies to every PdfReader in the process.
                PdfReader.AllowOpenWithFullPermissions = true;
            }
            catch (Exception ex)
            {
                return null;
            }
            // A document certified as allowing no changes is refused with null rather than signed.
            if (IsFileProtected())
            {
                return null;
            }
            this.b64Cert = b64Cert;
            // Invalid Base64 throws FormatException here, outside any catch, so the exception
            // reaches the caller.
            byte[] cert = Convert.FromBase64String(b64Cert);
            ICollection<Org.BouncyCastle.X509.X509Certificate> chain = new List<Org.BouncyCastle.X509.X509Certificate>();
            Org.BouncyCastle.X509.X509Certificate bouncy_cert = null;

            if (cert != null)
            {
                Org.BouncyCastle.X509.X509CertificateParser cp = new Org.BouncyCastle.X509.X509CertificateParser();
                bouncy_cert = cp.ReadCertificate(cert);
                // The chain holds only the signer's own certificate; no intermediate certificates
                // are added.
                chain.Add(bouncy_cert);
            }
            else
            {
                return null;
            }

            //PDF文件加印
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                Font font = new Font("宋体", GetTextFond(fileType.Length), FontStyle.Bold);
                Rectangle rectangle = new Rectangle(0, 0, 236, 236);
                Bitmap bmp = TextToBitmap(fileType, font, rectangle, System.Drawing.Color.Red, System.Drawing.Color.White);
                // White becomes transparent so that only the red seal, border and text show over
                // the page content.
                bmp.MakeTransparent(System.Drawing.Color.White);
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                bmp.Dispose();
                font.Dispose();
                ms.Position = 0;
                long buffLength = ms.Length;
                // Leaving this using block only calls BufferStream's empty Dispose, so the stamped
                // output stays available to AddSign.
                using (bufferStream = new BufferStream())
                {
                    // A version of '\0' keeps the document's PDF version, and append mode (true)
                    // adds the signature as an incremental update, leaving earlier revisions and
                    // their signatures as they were.
                    using (pdfStamper = PdfStamper.CreateSignature(reader, bufferStream, '\0', null, true))
                    {
                        PdfSignatureAppearance sap = pdfStamper.SignatureAppearance;
                        sap.Image = iTextSharp.text.Image.GetInstance(ms);//set background image
                        // signDate must match yyyyMMddHHmmss exactly; otherwise ParseExact throws
                        // FormatException to the caller.
                        sap.SignDate = DateTime.ParseExact(signDate, "yyyyMMddHHmmss", CultureInfo.CurrentCulture);
                        sap.Layer2Text = "";
                        sap.Layer4Text = "";
                        sap.Acro6Layers = true;

                        MySignatureEvent mySignatureEvent = new MySignatureEvent();
                        // The signer name written into /Name is the CN field of the certificate's
                        // subject.
                        mySignatureEvent.FullName = PdfPkcs7.GetSubjectFields(bouncy_cert).GetField("CN");
                        sap.SignatureEvent = mySignatureEvent;
                        float mmPerInch = 25.4f;
                        float pdfDpi = 72;
                        // This gives points per millimetre: 72 / 25.4 ≈ 2.835, so the 30 mm seal
                        // is about 85.04 points square.
                        float ratio = pdfDpi / mmPerInch;

                        int width_mm = 30;
                        int height_mm = 30;

                        // The box sits in the bottom-right corner of page 1, measured against the
                        // rotated page width; on a page 595 points wide, llx is about 509.96, so
                        // the box spans 509.96 to 595 across and 0 to 85.04 up.
                        float llx = reader.GetPageSizeWithRotation(1).Width - (width_mm * ratio);
                        float lly = 0;
                        float width = (width_mm * ratio);
                        float height = (height_mm * ratio);

                        sap.SetVisibleSignature(new iTextSharp.text.Rectangle(
                                                   llx,
                                                   lly,
                                                   llx + width,
                                                   lly + height), 1, null);
                        // The reserved size is the PNG length plus 8192 bytes; it is kept in
                        // EstimatedSize so that AddSign passes the same number.
                        int estimatedSize = (int)buffLength + 8192 * 1;
                        EstimatedSize = estimatedSize;
                        string Hash_Algorithm = GetHashAlgorithm(cert);
                        byte[] signHash = MakeSignature.GetSignHash(pdfStamper.SignatureAppearance,
                                      chain,
                                      null,
                                      estimatedSize,
                                      Hash_Algorithm,
                                      CryptoStandard.Cms);

                        // The method returns from inside the using blocks, but the reader, stamper
                        // and buffer stay referenced in fields for AddSign.
                        return signHash;
                    }
                }
            }
        }
        #region 获取钉死的高度--区分横版和竖版
        /// <summary>
        /// Converts a pixel count using the screen's vertical resolution: 10 × pixel × 2.54 /
        /// VERTRES, so 100 pixels on a 1080-line screen gives about 2.35.
        /// </summary>
        private float pixelTomm(float pixel)    // 解决钉死问题
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            int vertRes = GetDeviceCaps(hdc, 10); //VERTRES
            float mm = (float)(((10.0 * pixel * 2.54) / vertRes) * 1);
            return mm;
        }
        private double MillimetersToPixelsWidth(double length)
        {
            Panel p = new Panel();               //创建面板 
            Graphics g = Graphics.FromHwnd(p.Handle);   //得到句柄 ,真正用到的是句柄信息 
            IntPtr hdc = g.GetHdc();                      //得到了设备的上下文环境 
            int nHorzSize = GetDeviceCaps(hdc, 4);    //设备的宽度 
            int nHorzRes = GetDeviceCaps(hdc, 8);    //设备的水平分辨率 
            g.ReleaseHdc(hdc);                            //释放 
            // Multiplies pixels per millimetre by the length: 1920 pixels over 344 mm is about
            // 5.58 per mm, so 30 mm gives about 167.4.
            return nHorzRes / (double)nHorzSize * length;   //得到axis轴大小 
        }
        #endregion

        /// <summary>
        /// Must follow PreSign on the same instance, because it relies on b64Cert, EstimatedSize,
        /// pdfStamper and bufferStream set there; called first, it throws on the still-null
        /// certificate string.
        /// </summary>
        public byte[] AddSign(byte[] extSignature)
        {
            byte[] cert = Convert.FromBase64String(b64Cert);
            if (cert == null)
            {
                return null;
            }

            Org.BouncyCastle.X509.X509CertificateParser cp = new Org.BouncyCastle.X509.X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate bouncy_cert = null;
            bouncy_cert = cp.ReadCertificate(cert);

            ICollection<Org.BouncyCastle.X509.X509Certificate> chain = new List<Org.BouncyCastle.X509.X509Certificate>();
            chain.Add(bouncy_cert);

            string Encry_Algorithm = GetEncryptionAlgorithm(cert);
            string Hash_Algorithm = GetHashAlgorithm(cert);
            // The encryption and hash names are derived again from the stored certificate, so they
            // match those used for the hash returned by PreSign.
            MakeSignature.SignDetachedEx(pdfStamper.SignatureAppearance,
                                        chain,
                                        null,
                                        null,
                                        Hash_Algorithm,
                                        Encry_Algorithm,
                                        EstimatedSize,
                                        CryptoStandard.Cms,
                                        extSignature);
            #region 给buff重置长度--解决加完印章，和原始流做比较长度大小有区别的问题。
            // Rewinds the buffer and copies all of it into an array of exactly its length, so the
            // result holds every byte the stamper wrote.
            bufferStream.Position = 0;

            long byteLen = bufferStream.Length;
            byte[] tmp = new byte[byteLen];

            byte[] buffer = new byte[1024];
            int pos = 0;
            int r;
            r = 0;
            while ((r = bufferStream.Read(buffer, 0, 1024)) > 0)
            {
                Array.ConstrainedCopy(buffer, 0, tmp, pos, r);
                pos = pos + r;
            }
            #endregion

            // The reader is closed only after the output has been copied out.
            reader.Close();
            reader.Dispose();
            GC.Collect();
            return tmp;
        }

        public bool verifySign(byte[] fileStream)
        {
            // The reader is created outside the try, so malformed bytes throw to the caller, while
            // any later failure still closes the reader in finally.
            reader = new PdfReader(fileStream);
            try
            {
                AcroFields af = reader.AcroFields;
                IList<String> names = af.GetSignatureNames();
                // A document with no signature fields is reported as failed, not as trivially
                // valid.
                if (names.Count == 0)
                {
                    return false;
                }
                // Stops at the first failing signature, so true requires every signature to pass.
                for (int k = 0; k < names.Count; ++k)
                {
                    if (!verifySingleSign(names[k]))//验签每个签章
                    {
                        return false;
                    }
                }
                return true;
            }
            finally
            {
                reader.Close();
                reader.Dispose();
                GC.Collect();
            }
        }
        private bool verifySingleSign(string signName)
        {
            try
            {
                //返回验签结果
                AcroFields af = reader.AcroFields;
                // Gets the signature as PdfPkcs7; a missing or broken signature throws here, and
                // the catch below turns that into false.
                PdfPkcs7 pk = af.VerifySignature(signName);

                //判断印章是否针对整个文档
                if (!reader.AcroFields.SignatureCoversWholeDocument(signName))
                {
                    // If content was added after this signature, the revision it signed is
                    // reopened, and if that revision was certified as allowing no changes, the
                    // signature fails.
                    using (PdfReader reader1 = new PdfReader(af.ExtractRevision(signName)))
                    {
                        if (reader1.GetCertificationLevel() == PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED)
                        {
                            return false;
                        }
                    }
                }
                //验证印章
                bool verresult = pk.Verify();
                IList<string> names = af.GetSignatureNames();
                //最后一个印章
                if (names.Count < af.TotalRevisions)
                {
                    // When there are more revisions than signatures, a signature that does not
                    // cover the whole file keeps its result only if its revision number is below
                    // the signature count. With 2 signatures over 3 revisions, the signature in
                    // revision 1 keeps its result, while one in revision 2 fails because an
                    // unsigned revision follows it.
                    bool signstatus = af.SignatureCoversWholeDocument(signName);
                    if (!signstatus)
                    {
                        if (af.GetRevision(signName) < names.Count)
                        {
                            verresult = verresult;
                        }
                        else
                        {
                            verresult = false;
                        }
                    }
                }
                return verresult;
            }
            catch
            {
                // Any exception while checking, from an unknown name to a malformed revision,
                // counts as a failed signature.
                return false;
            }
        }
    }
}
