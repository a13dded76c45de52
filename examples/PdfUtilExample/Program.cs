// Example caller of PdfUtil (the caller's part only): signs with the key of the seal server stand-in's test world.
using System;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using PdfUtil;

/// <summary>
/// Picks one PdfSeal operation from the first argument and the argument count: sign or signgm,
/// verify, or extractseal or extractautograph. It then prints the return code with "OK" or the
/// library's message for that code. It exits with 0 on success, 1 on a nonzero code and 2 when no
/// form matches. For signing, the library calls back the SignFunc delegate, which signs locally
/// with the private key from the folder.
/// </summary>
class Program
{
    static int Main(string[] args)
    {
        IPdfSeal pdfSeal = new PdfSeal();
        int ret;
        byte[] data;
        if (args.Length == 8 && (args[0] == "sign" || args[0] == "signgm"))
        {
            //sign|signgm <server url> <world folder> <in.pdf> <page> <left> <top> <out.pdf>
            pdfSeal.SetServerUrl(args[1]);
            AsymmetricKeyParameter key = PrivateKeyFactory.CreateKey(File.ReadAllBytes(Path.Combine(args[2], "user.key")));
            // The algorithm follows the key type: an EC key uses SM3withSM2 and any other key uses
            // SHA1withRSA. The delegate returns the raw signature and its Base64 text, and always
            // returns 0.
            SignFunc signFunc = delegate (byte[] inData, out string pem, out byte[] sign)
            {
                ISigner signer = SignerUtilities.GetSigner(key is Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters ? "SM3withSM2" : "SHA1withRSA");
                signer.Init(true, key);
                signer.BlockUpdate(inData, 0, inData.Length);
                sign = signer.GenerateSignature();
                pem = Convert.ToBase64String(sign);
                return 0;
            };
            byte[] seal = File.ReadAllBytes(Path.Combine(args[2], "seal.seal"));
            byte[] cert = File.ReadAllBytes(Path.Combine(args[2], "user.cer"));
            byte[] pdf = File.ReadAllBytes(args[3]);
            // int.Parse throws on non-numeric text. Arguments come in page, left, top order, but
            // Sign takes left, top, then page.
            int page = int.Parse(args[4]), left = int.Parse(args[5]), top = int.Parse(args[6]);
            // "sign" calls Sign and "signgm" calls SignGM, with identical arguments.
            ret = args[0] == "sign"
                ? pdfSeal.Sign("stand-in-session", pdf, seal, cert, out data, left, top, page, signFunc)
                : pdfSeal.SignGM("stand-in-session", pdf, seal, cert, out data, left, top, page, signFunc);
            if (ret == 0)
            {
                // The output is written only when the call returned 0, so data is never written
                // after a failure.
                File.WriteAllBytes(args[7], data);
            }
        }
        else if (args.Length == 3 && args[0] == "verify")
        {
            //verify <server url> <file.pdf>
            pdfSeal.SetServerUrl(args[1]);
            ret = pdfSeal.VerifySeal("stand-in-session", File.ReadAllBytes(args[2]));
        }
        else if (args.Length == 2 && (args[0] == "extractseal" || args[0] == "extractautograph"))
        {
            //extractseal|extractautograph <out.png>
            ret = args[0] == "extractseal" ? pdfSeal.ExtractSeal(out data) : pdfSeal.ExtractAutograph(out data);
            if (ret == 0)
            {
                File.WriteAllBytes(args[1], data);
            }
        }
        else
        {
            Console.WriteLine("PdfUtilExample sign|signgm <server url> <world folder> <in.pdf> <page> <left> <top> <out.pdf>");
            Console.WriteLine("PdfUtilExample verify <server url> <file.pdf>");
            Console.WriteLine("PdfUtilExample extractseal|extractautograph <out.png>");
            return 2;
        }
        // GetErrMsg is called only for a nonzero code.
        Console.WriteLine(ret + " " + (ret == 0 ? "OK" : pdfSeal.GetErrMsg(ret)));
        return ret == 0 ? 0 : 1;
    }
}
