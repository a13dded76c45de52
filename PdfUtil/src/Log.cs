/*
 * Appends diagnostic messages to a per-day text file under d:/Log, creating the folder when it is
 * absent. Each call opens the file in append mode, writes the message, a timestamp to the second
 * and a separator line, then closes it, so no handle stays open between calls. If any step throws,
 * a second attempt appends the exception message instead. A failure there is swallowed, so logging
 * never throws to the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace PdfUtil
{
    class Log : singleton<Log>
    {
        public void WriteLog(string msg)
        {
            string dirPath = "d:/Log";
            // The name uses the date at call time, so entries after midnight go to a new file.
            string filePath = dirPath + "/" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";

            try
            {
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                using (FileStream fs = new FileStream(filePath, FileMode.Append, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                    {
                        sw.WriteLine("消息：" + msg);
                        sw.WriteLine("时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        sw.WriteLine("**************************************************");
                        sw.WriteLine();
                    }
                }
            }
            catch (Exception ioe)
            {
                try
                {
                    using (StreamWriter sw = File.AppendText(filePath))
                    {
                        sw.WriteLine("异常：" + ioe.Message);
                        sw.WriteLine("时间：" + System.DateTime.Now.ToString("yyy-MM-dd HH:mm:ss"));
                        sw.WriteLine("**************************************************");
                        sw.WriteLine();
                        sw.Flush();
                        sw.Close();
                    }
                }
                catch
                {
                    //日志写不了时不影响调用方
                }
            }
        }
    }
}
