/*
 * Each logger appends lines with a millisecond timestamp, a level, and the calling method's type
 * and name, and the name given to the constructor prefixes the file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace CnEport.Pub.Utils.helper
{
    /// <summary>
    /// 日志: 追加到程序目录下按日期命名的日志文件(名称_yyyyMMdd.log)
    /// </summary>
    public class LoggerHelper
    {
        /// <summary>
        /// The lock is static, so all loggers in the process share it and never interleave writes;
        /// other processes are not covered by it.
        /// </summary>
        private static readonly object locker = new object();
        private readonly string name;

        public LoggerHelper(string name)
        {
            this.name = name;
        }

        public void WriteDebugLog(MethodBase method, string msg)
        {
            Write("DEBUG", method, msg);
        }

        public void WriteInfoLog(MethodBase method, string msg)
        {
            Write("INFO", method, msg);
        }

        public void WriteErrLog(MethodBase method, string msg, Exception ex)
        {
            // The exception's ToString, with its stack trace, goes on the lines after the message.
            Write("ERROR", method, msg + (ex == null ? "" : Environment.NewLine + ex));
        }

        private void Write(string level, MethodBase method, string msg)
        {
            // The date is read on each write, so logging moves to a new file when the day changes.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + method.DeclaringType.Name + "." + method.Name + ": " + msg;
            lock (locker)
            {
                File.AppendAllText(file, line + Environment.NewLine, Encoding.UTF8);
            }
        }
    }
}
