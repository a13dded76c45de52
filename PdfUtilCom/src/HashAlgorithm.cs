/*
 * Lists the digest algorithms numbered 0 to 4; signing code reads the member names as text, so
 * renaming SHA1 or SM3 changes the algorithm string passed on.
 */
namespace PdfUtilCom
{
    public enum HashAlgorithm
    {
        /// <summary>
        /// SHA-1算法
        /// </summary>
        SHA1 = 0,
        /// <summary>
        /// SHA-256算法
        /// </summary>
        SHA256 = 1,
        /// <summary>
        /// SHA-384算法
        /// </summary>
        SHA384 = 2,
        /// <summary>
        /// SHA-512算法
        /// </summary>
        SHA512 = 3,
        /// <summary>
        /// SM3算法
        /// </summary>
        SM3 = 4,
    }

}
