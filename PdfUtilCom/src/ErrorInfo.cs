/*
 * Defines the result codes and messages used to report outcomes of PDF opening, saving, stamping,
 * seal lookup, signature checks and server-side operations. Each outcome is a single shared static
 * instance built through the two-argument constructor, so callers compare or read the same object
 * rather than building their own. Success uses code zero. Every failure instance uses a code in
 * the 0x90001xxx range, and that numbering has gaps, so a new entry needs a value no other
 * instance already uses. Both the static fields and the properties are writable, so an assignment
 * anywhere changes what every other caller in the process sees.
 */
namespace PdfUtilCom
{
    /// <summary>
    /// 执行结果信息的描述
    /// </summary>
    class ErrorInfo
    {
        /// <summary>
        /// A separate constant, 0x91000000, which lies outside the 0x90001xxx range of the shared
        /// instances below and so never equals any of their codes.
        /// </summary>
        public const uint ERROR = 0x91000000;
        /// <summary>
        /// Backing field for ErrorNo; among the instances here, only NO_ERROR uses zero.
        /// </summary>
        private uint errorNo;
        /// <summary>
        /// 错误代码
        /// </summary>
        public uint ErrorNo
        {
            get { return this.errorNo; }
            // The setter writes straight to the field without checks, so setting it on one of the
            // shared static instances changes the code for every holder of that instance.
            set { this.errorNo = value; }
        }
        private string errorMsg;
        /// <summary>
        /// 错误描述
        /// </summary>
        public string ErrorMsg
        {
            get { return this.errorMsg; }
            // Null or empty messages are accepted as well, and changing the message on a static
            // instance affects every caller that reads it.
            set { this.errorMsg = value; }
        }
        /// <summary>
        /// 构造一个执行结果描述对象结果描述对象
        /// </summary>
        /// <param name="errorNo">错误代码</param>
        /// <param name="errorMsg">错误描述</param>
        public ErrorInfo(uint errorNo, string errorMsg)
        {
            // Both values are stored as given, with no validation, so nothing stops two instances
            // from sharing a code; the catalogue keeps each code distinct only by hand.
            this.errorNo = errorNo;
            this.errorMsg = errorMsg;
        }
        /// <summary>
        /// 表示执行结果成功执行
        /// </summary>
        static public ErrorInfo NO_ERROR = new ErrorInfo(0, "成功");
        /// <summary>
        /// 文件不存在
        /// </summary>		
        static public ErrorInfo FILE_NOT_FOUND = new ErrorInfo(0x90001001, "文件不存在");

        /// <summary>
        /// 打开文件失败
        /// </summary>		
        static public ErrorInfo OPEN_FAILD = new ErrorInfo(0x90001002, "打开文件失败");

        /// <summary>
        /// 还没有打开Pdf文件 
        /// </summary>		
        static public ErrorInfo HAS_NOT_OPEN = new ErrorInfo(0x90001003, "还没有打开Pdf文件");

        /// <summary>
        /// 从Base64字符串打开，无法直接保存 
        /// </summary>		
        static public ErrorInfo CANNT_SAVE = new ErrorInfo(0x90001004, "从Base64字符串打开，无法直接保存");

        /// <summary>
        /// 创建文件失败 
        /// </summary>		
        static public ErrorInfo CREATE_FILE_ERROR = new ErrorInfo(0x90001005, "创建文件失败");

        /// <summary>
        /// 文档受保护 
        /// </summary>		
        static public ErrorInfo DOCUMENT_PROTECTED = new ErrorInfo(0x90001006, "文档受保护");

        /// <summary>
        /// 渲染PDF失败 
        /// </summary>		
        static public ErrorInfo RENDER_PDF_ERROR = new ErrorInfo(0x90001007, "渲染PDF失败");

        /// <summary>
        /// 文档格式错误 
        /// </summary>		
        static public ErrorInfo PDF_NOT_WELL_FORMED = new ErrorInfo(0x90001008, "文档格式错误");


        /// <summary>
        /// 获取印章名称失败
        /// </summary>		
        static public ErrorInfo GET_SEALNAME_ERROR = new ErrorInfo(0x9000101D, "获取印章名称失败");

        /// <summary>
        /// 获取印章图片失败 
        /// </summary>		
        static public ErrorInfo GET_SEALIMAGE_ERROR = new ErrorInfo(0x9000101E, "获取印章图片失败");

        /// <summary>
        /// 获取印章结构失败 
        /// </summary>		
        static public ErrorInfo GET_SEALSTRUCT_ERROR = new ErrorInfo(0x9000101F, "获取印章结构失败");

        /// <summary>
        /// 文档已被篡改 
        /// </summary>		
        static public ErrorInfo DOCUMENT_HAS_JUGGLED = new ErrorInfo(0x90001022, "文档已被篡改");

        /// <summary>
        /// 未找到签章信息
        /// </summary>		
        static public ErrorInfo NO_SIGNATURE = new ErrorInfo(0x90001046, "未找到签章信息");

        /// <summary>
        /// 签章无效
        /// </summary>		
        static public ErrorInfo INVALID = new ErrorInfo(0x90001047, "签章无效");

        /// <summary>
        /// 请先撤销最后一个签章
        /// </summary>		
        static public ErrorInfo NOT_THE_LAST_ONE = new ErrorInfo(0x90001048, "请先撤销最后一个签章");

        /// <summary>
        /// 删除签章信息失败 
        /// </summary>		
        static public ErrorInfo REMOVE_SEALINFO_ERROR = new ErrorInfo(0x90001049, "删除签章信息失败");

        /// <summary>
        /// 请插入盖章时使用的IC卡或USB Key 
        /// </summary>		
        static public ErrorInfo NEED_ORIGINAL_SEAL_ERROR = new ErrorInfo(0x9000104A, "请插入盖章时使用的IC卡或USB Key");

        /// <summary>
        /// 印章签名无效 
        /// </summary>		
        static public ErrorInfo SEAL_SIGNATURE_INVALID = new ErrorInfo(0x9000104B, "印章签名无效");

        /// <summary>
        /// pdf盖章失败 
        /// </summary>		
        static public ErrorInfo PDF_SIGN_ERROR = new ErrorInfo(0x9000104C, "pdf盖章失败");

        /// <summary>
        /// 签章签名值无效
        /// </summary>		
        static public ErrorInfo SIGN_SIGNATURE_INVALID = new ErrorInfo(0x9000104E, "签章签名值无效");

        /// <summary>
        /// 参数错误
        /// </summary>		
        static public ErrorInfo SERVER_PARAM_ERROR = new ErrorInfo(0x90001089, "参数错误");

        /// <summary>
        /// 操作被禁止
        /// </summary>		
        static public ErrorInfo SERVER_NOP = new ErrorInfo(0x9000108A, "操作被禁止");

        /// <summary>
        /// 禁用
        /// </summary>		
        static public ErrorInfo SERVER_IP_DISABLE = new ErrorInfo(0x9000108E, "禁用");

        /// <summary>
        /// 印章状态有误
        /// </summary>		
        static public ErrorInfo SERVER_SEAL_STATUS_INCORRECT = new ErrorInfo(0x90001095, "印章状态有误");

        /// <summary>
        /// 获取印章有误
        /// </summary>		
        static public ErrorInfo SERVER_GET_SEAL_INCORRECT = new ErrorInfo(0x90001096, "获取印章有误");

        /// <summary>
        /// 印章图片有误
        /// </summary>		
        static public ErrorInfo SERVER_SEALPIC_INCORRECT = new ErrorInfo(0x90001097, "印章图片有误");

        /// <summary>
        /// 证书验证不过
        /// </summary>		
        static public ErrorInfo SERVER_VERIFY_CERT_FAILURE = new ErrorInfo(0x90001098, "证书验证不过");

        /// <summary>
        /// 异常错误
        /// </summary>		
        static public ErrorInfo SERVER_FAILURE = new ErrorInfo(0x90001099, "异常错误");

    }
}
