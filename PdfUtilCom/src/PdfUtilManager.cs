/*
 * Exposes PDF signing to COM callers as a two-step exchange, plus file helpers and verification.
 * PreSign builds a fresh PdfUtils, returns the hash that is to be signed elsewhere, and parks that
 * instance in a static dictionary under the caller's ID. addSign takes the instance back by the
 * same ID, embeds the external signature and drops the entry. The dictionary is shared by every
 * manager instance and every thread, so each access holds the locker, and for each ID PreSign must
 * come before addSign.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PdfUtilCom
{
    /// <summary>
    /// PDF工具类
    /// </summary>
    [Guid("9F291C9E-544A-400E-A1CA-DA01B13797C6")]
    public class PdfUtilManager : PdfUtilManagerInterface
    {
        /// <summary>
        /// 保存预签后生成PDF的字典，预签时写入，签署时移除。
        /// </summary>
        static Dictionary<ulong, PdfUtils> preSignedPdfs = new Dictionary<ulong, PdfUtils>();
        /// <summary>
        /// 预签时使用的锁。
        /// </summary>
        static readonly object locker = new Object();
        static readonly object lockerLaterThreads = new object();
        /// <summary>
        /// 使用初始内存大小
        /// </summary>
        private const int maxMemoryCount = 450;
        #region 读取文件
        /// <summary>
        /// Returns null instead of throwing when the file is missing, empty or cannot be read.
        /// </summary>
        public byte[] openFile(string filename)
        {
            if (!System.IO.File.Exists(filename))
            {
                return null;
            }
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filename);
                long fileLen = fi.Length;
                if (fileLen == 0)
                {
                    return null;
                }
                // The array is sized from the length read earlier; if the file grows before
                // reading ends, the copy overruns the array and throws, and the catch turns that
                // into null.
                byte[] tmp = new byte[fileLen];
                byte[] buffer = new byte[1024];
                int pos = 0;
                int r;
                using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open))
                {
                    fs.Position = 0;
                    while ((r = fs.Read(buffer, 0, 1024)) > 0)
                    {
                        Array.ConstrainedCopy(buffer, 0, tmp, pos, r);
                        pos = pos + r;
                    }
                }

                GC.Collect();
                return tmp;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        #endregion

        #region 保存文件
        /// <summary>
        /// 保存Pdf文件
        /// </summary>
        /// <param name="buffer">文件内容</param>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        public bool saveFile(byte[] buffer, string fileName)
        {
            try
            {
                // FileMode.Create truncates an existing file; a null buffer or a bad path throws
                // inside the try and yields false.
                using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    fs.Position = 0;
                    fs.Write(buffer, 0, buffer.Length);
                }

                GC.Collect();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        #endregion
        #region 预签接口
        public byte[] PreSign(byte[] fileSrream, ulong fileID, string b64Cert, string fileType, string signDate)
        {
            PdfUtils pdfUtil = new PdfUtils();

            byte[] tmp = pdfUtil.PreSign(fileSrream, b64Cert, fileType, signDate);


            // 把对象放置到一个全局的Dictionary里面
            lock (locker)
            {
                // Assigning through the indexer replaces any instance already parked under the
                // same ID, so a repeated PreSign discards the earlier, unsigned instance.
                preSignedPdfs[fileID] = pdfUtil;
            }
            GC.Collect();
            return tmp;
        }
        #endregion
        #region 签署接口
        public byte[] addSign(ulong fileID, byte[] extSignature)
        {
            PdfUtils pdfUtil;
            lock (locker)
            {
                // If no instance is parked under this ID, the indexer throws KeyNotFoundException
                // to the caller.
                pdfUtil = preSignedPdfs[fileID];
            }
            byte[] tmp;
            try
            {
                tmp = pdfUtil.AddSign(extSignature);
            }
            finally
            {
                lock (locker)
                {
                    // The removal sits in finally, so the entry is dropped even when signing
                    // fails, and a retry must start again with PreSign.
                    preSignedPdfs.Remove(fileID);
                }
            }
            GC.Collect();
            return tmp;
        }
        #endregion

        #region 验签接口
        public bool verifySign(byte[] fileStream)
        {
            // A new PdfUtils for each call keeps verification apart from the instances parked for
            // signing.
            PdfUtils pdfUtil = new PdfUtils();
            return pdfUtil.verifySign(fileStream);
        }
        #endregion

    }
}
