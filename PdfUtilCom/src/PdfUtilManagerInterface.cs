/*
 * Declares the COM-visible contract that PdfUtilManager implements: reading and writing files, the
 * PreSign-then-addSign pair linked by a 64-bit ID, and verification.
 */
using System;
using System.Runtime.InteropServices;

namespace PdfUtilCom
{
    [Guid("F3D772D6-C6F0-4EF6-B47B-7A1246DD2D6D"), ComVisible(true)]
    public interface PdfUtilManagerInterface
    {
        byte[] openFile(String filename);
        bool saveFile(byte[] buffer, string fileName);
        byte[] PreSign(byte[] fileSrream, UInt64 fileID, String b64Cert, String fileType, string signDate);
        byte[] addSign(UInt64 fileID, Byte[] extSignature);
        bool verifySign(byte[] fileStream);
    }
}
