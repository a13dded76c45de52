/*
 * Joins a base folder and a path into one absolute path; a rooted relativePath replaces baseDir.
 */
using System.IO;

namespace CnEport.Pub.Utils.util
{
    public class FileUtils
    {
        /// <summary>
        /// 基目录与相对路径合成完整路径
        /// </summary>
        public static string FormatPath(string baseDir, string relativePath)
        {
            return Path.GetFullPath(Path.Combine(baseDir, relativePath));
        }
    }
}
