/*
 * Declares the seal signing and verification contract and the callback that signs bytes outside
 * this library.
 */
namespace PdfUtil
{
    /// <summary>
    /// Returns 0 on success; EPKeyExternalSignature treats any other code, or a null or empty byte
    /// array, as a failed signature.
    /// </summary>
    public delegate uint SignFunc(byte[] inData,out string SignDataPEM, out byte[] SignDataByteArray);

    public interface IPdfSeal
    {
        int Sign(string sessionId,byte[] orignFile, byte[] seSeal, byte[] cert, out byte[] signFile, int left, int top, int pageIndex,SignFunc signFunc);
        int SignGM(string sessionId, byte[] orignFile, byte[] seSeal, byte[] cert, out byte[] signFile, int left, int top, int pageIndex, SignFunc signFunc);
        int VerifySeal(string sessionId,byte[] fileStream);
        void SetServerUrl(string url);
        string GetErrMsg(int errNo);
        int ExtractSeal(out byte[] picData);
        int ExtractAutograph(out byte[] picData);
    }
}
