/*
 * Implements IPdfSeal by forwarding each call. Signing and verification go to a new PdfUtils per
 * call, the server address and error text go to the shared SealServer and ErrMsgDic singletons,
 * and picture extraction goes to IExtractSeal.
 */
namespace PdfUtil
{
	public class PdfSeal : IPdfSeal
	{
		#region IPdfSeal 成员
		public int Sign(string sessionId, byte[] orignFile, byte[] seSeal, byte[] cert, out byte[] signFile, int left, int top, int pageIndex, SignFunc signFunc)
		{
			PdfUtils util = new PdfUtils();
			return util.Sign(sessionId, orignFile, seSeal, cert, out signFile, left, top, pageIndex, signFunc, false);
		}

		public int SignGM(string sessionId, byte[] orignFile, byte[] seSeal, byte[] cert, out byte[] signFile, int left, int top, int pageIndex, SignFunc signFunc)
		{
			PdfUtils util = new PdfUtils();
			// Same as Sign except for the final true argument passed to PdfUtils.Sign.
			return util.Sign(sessionId, orignFile, seSeal, cert, out signFile, left, top, pageIndex, signFunc, true);
		}

		public int VerifySeal(string sessionId, byte[] fileStream)
		{
			PdfUtils util = new PdfUtils();
			return util.VerifySeal(sessionId, fileStream);
		}

		public void SetServerUrl(string url)
		{
			// The address is stored in the process-wide SealServer, so it applies to every PdfSeal
			// instance.
			SealServer.getInstance().SetServerUrl(url);
		}

		public string GetErrMsg(int errNo)
		{
			return ErrMsgDic.getInstance().GetErrMsg(errNo);
		}

		public int ExtractSeal(out byte[] picData)
		{
			return IExtractSeal.ExtractSeal(out picData);
		}

		public int ExtractAutograph(out byte[] picData)
		{
			return IExtractSeal.ExtractAutograph(out picData);
		}
		#endregion
	}
}
