// Example COM client of PdfUtilCom: two-step signing with the user key of the seal server stand-in's test world.
using System;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using PdfUtilCom;

/// <summary>
/// Opens a PDF through the COM manager and gets from PreSign the bytes to sign. It signs them
/// locally with SHA1withRSA using the private key in the folder, and hands the signature to
/// addSign. It then saves the result and verifies the saved file. The exit code is 0 only when
/// verification passes, 1 on any failure and 2 on wrong usage.
/// </summary>
class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 4)
        {
            Console.WriteLine("PdfUtilComExample <world folder> <in.pdf> <seal text> <out.pdf>");
            return 2;
        }
        PdfUtilManagerInterface manager = new PdfUtilManager();
        // The tick count serves as the file ID that links PreSign to addSign, so both calls must
        // receive this same value.
        ulong fileID = (ulong)DateTime.Now.Ticks;
        byte[] pdf = manager.openFile(args[1]);
        Console.WriteLine("openFile: " + (pdf == null ? "null" : pdf.Length + " bytes"));
        string b64Cert = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(args[0], "user.cer")));
        // If openFile returned null, PreSign is skipped and the null check below ends the run.
        byte[] toSign = pdf == null ? null : manager.PreSign(pdf, fileID, b64Cert, args[2], DateTime.Now.ToString("yyyyMMddHHmmss"));
        Console.WriteLine("PreSign: " + (toSign == null ? "null" : toSign.Length + " bytes to sign"));
        if (toSign == null)
        {
            return 1;
        }
        ISigner signer = SignerUtilities.GetSigner("SHA1withRSA");
        signer.Init(true, PrivateKeyFactory.CreateKey(File.ReadAllBytes(Path.Combine(args[0], "user.key"))));
        signer.BlockUpdate(toSign, 0, toSign.Length);
        byte[] signed = manager.addSign(fileID, signer.GenerateSignature());
        Console.WriteLine("addSign: " + (signed == null ? "null" : signed.Length + " bytes"));
        bool saved = manager.saveFile(signed, args[3]);
        Console.WriteLine("saveFile: " + saved);
        if (!saved)
        {
            return 1;
        }
        // This verifies the file as read back from disk, not the bytes addSign returned.
        bool valid = manager.verifySign(manager.openFile(args[3]));
        Console.WriteLine("verifySign: " + valid);
        return valid ? 0 : 1;
    }
}
