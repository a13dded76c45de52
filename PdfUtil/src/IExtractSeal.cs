/*
 * Calls the native extraction functions, which write a picture to a temporary PNG path, then reads
 * that file back as PNG bytes and deletes it. Each public method returns the native code when it
 * is non-zero. Otherwise it returns 0 on success, or its own failure code when the image cannot be
 * read or the file cannot be removed.
 */
namespace PdfUtil
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Runtime.InteropServices;

	public class IExtractSeal
	{
		[DllImport("ExtractSealAPI.dll", EntryPoint="ExtractSeal", CallingConvention=CallingConvention.Cdecl)]
        private static extern int _ExtractSeal(string inputpath, string outpath);

		[DllImport("ExtractSealAPI.dll", EntryPoint="ExtractAutograph", CallingConvention=CallingConvention.Cdecl)]
		private static extern int _ExtractAutograph(string inputpath, string outpath);

		public static int ExtractSeal(out byte[] picData)
		{
			picData = null;
			string tmpfile;
			// A random name plus a month-to-millisecond timestamp gives each call its own temp
			// file.
			tmpfile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "." + DateTime.Now.ToString("MMddHHmmssfff") + ".png");

			int ret = _ExtractSeal(null, tmpfile);
			if (ret != 0)
			{
			return ret;
			}
			else
			{
			// GetImgData returns null when the file cannot be loaded as an image; that is a failure.
			picData = GetImgData(tmpfile);

			try
			{
				if (File.Exists(tmpfile))
				{
				File.SetAttributes(tmpfile, FileAttributes.Normal);
				File.Delete(tmpfile);
				}
			}
			catch (Exception)
			{
			// picData may already hold the image at this point, but a failed delete still reports
			// EXTRACTSEAL_FAILED.
			return ErrorInfo.EXTRACTSEAL_FAILED;
			}
			return picData == null ? ErrorInfo.EXTRACTSEAL_FAILED : 0;
		}
	}

	private static byte[] GetImgData(string Imagefilename)
	{
		try
		{
			// Loading through Bitmap and saving again as PNG yields PNG bytes for any image format
			// Bitmap can read.
			Bitmap bmp = new Bitmap(Imagefilename);
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
			byte[] imagedata = new byte[ms.Length];
			ms.Position = 0;
			ms.Read(imagedata, 0, (int)(ms.Length));
			ms.Close();
			bmp.Dispose();
			return imagedata;
			}
			catch (Exception)
			{
			return null;
			}
		}

		public static int ExtractAutograph(out byte[] picData)
		{
			picData = null;
			string tmpfile;
			tmpfile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "." + DateTime.Now.ToString("MMddHHmmssfff") + ".png");

			int ret = _ExtractAutograph(null, tmpfile);
			if (ret != 0)
			{
			return ret;
			}
			else
			{
			picData = GetImgData(tmpfile);

			try
			{
				if (File.Exists(tmpfile))
				{
				File.SetAttributes(tmpfile, FileAttributes.Normal);
				File.Delete(tmpfile);
				}
			}
			catch (Exception)
			{
			return ErrorInfo.EXTRACTAUTOGRAPH_FAILED;
			}
			return picData == null ? ErrorInfo.EXTRACTAUTOGRAPH_FAILED : 0;
		}
	}
} //IExtractSeal
} //namespace
