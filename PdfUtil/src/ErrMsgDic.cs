/*
 * Maps numeric error codes to Chinese messages through one lazily created, process-wide instance.
 * The constructor fills in the built-in codes from ErrorInfo once, when getInstance first builds
 * the object. After that, AddErr can register more codes, such as ones a server reports, and
 * GetErrMsg turns any code into text. A code that was never registered falls back to the
 * UNKNOWN_ERR message, so callers always get a string.
 */
using System.Collections.Generic;

namespace PdfUtil
{
    /// <summary>
    /// Lazily creates one T for each constructed generic type, using the parameterless constructor
    /// that the new() constraint requires. Each derived class, such as ErrMsgDic, gets its own
    /// static _instance, because static fields belong to each constructed generic type.
    /// </summary>
    public class singleton<T> where T : class, new()
    {
       private static T _instance;
       private static readonly object syslock = new object();

       public static T getInstance()
       {
           // The first check, outside the lock, skips locking once the instance exists. The second
           // check, inside the lock, stops two threads that both saw null from each building an
           // instance.
           if (_instance == null)
            {
                lock (syslock)
                {
                    if (_instance == null)
                    {
                        _instance = new T();
                    }
                } //lock_end
            } //if_end

            return _instance;
        } //getInstance
    } //singleton

    public class ErrMsgDic : singleton<ErrMsgDic>
    {
        private static readonly object _locker = new object();
        /// <summary>
        /// InitMap fills this and AddErr extends it. Entries are never removed, so a code keeps the
        /// first message it was given.
        /// </summary>
        private Dictionary<int, string> _errmsgdic = new Dictionary<int, string>();

        public ErrMsgDic()
        {
            InitMap();
        }

        #region private

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so every ErrorInfo constant used here must be
        /// distinct, or building the singleton fails.
        /// </summary>
        void InitMap()
        {
            _errmsgdic.Add(ErrorInfo.UNKNOWN_ERR, "未知错误");
            _errmsgdic.Add(ErrorInfo.CERT_INVALID, "证书无效");
            _errmsgdic.Add(ErrorInfo.PARAM_INVALID, "参数错误");
            _errmsgdic.Add(ErrorInfo.SEALSTRUCT_INVALID, "印章结构无效");
            _errmsgdic.Add(ErrorInfo.SEALSIGNATURE_INVALID, "印章签名无效");
            _errmsgdic.Add(ErrorInfo.SEAL_EXPIRE, "印章已过期");
            _errmsgdic.Add(ErrorInfo.FILE_ERR, "文档错误");
            _errmsgdic.Add(ErrorInfo.FILE_IS_PROTECTED, "文档受保护");
            _errmsgdic.Add(ErrorInfo.SIGNDETACNED_FAILED, "签章失败");
            _errmsgdic.Add(ErrorInfo.SESIGNATURE_INVALID, "签章无效");
            _errmsgdic.Add(ErrorInfo.VERIFYSIGN_FAILED, "验签失败");
            _errmsgdic.Add(ErrorInfo.DOCUMENT_HAS_JUGGLED, "文档已被修改");
            _errmsgdic.Add(ErrorInfo.SIGN_EXPIRE, "签章已过期");
            _errmsgdic.Add(ErrorInfo.EXTRACTSEAL_FAILED, "提取印章失败");
            _errmsgdic.Add(ErrorInfo.CREATE_URL_ERROR, "创建URL失败");
            _errmsgdic.Add(ErrorInfo.GET_RESPONSE_ERROR, "签章服务器无响应");
            _errmsgdic.Add(ErrorInfo.GET_SERVER_DATE_ERROR, "获取服务器时间失败");
            _errmsgdic.Add(ErrorInfo.SERVER_VERIFY_CERT_ERROR, "服务器验证根证书失败");
            _errmsgdic.Add(ErrorInfo.SIGN_FAILED, "签名失败");
            _errmsgdic.Add(ErrorInfo.EXTRACTAUTOGRAPH_FAILED, "提取手写签名失败");
            _errmsgdic.Add(ErrorInfo.SIGN_VALID_BUT_DOCUMENT_HAS_JUGGLED, "由本签名控制的文档修订版次尚未被更改，但在其后，文档已被更改");
            _errmsgdic.Add(ErrorInfo.PAGEINDEX_INVALID, "页码无效");
            _errmsgdic.Add(ErrorInfo.USERCERT_SEALCERT_INCONFORM, "用户证书与印章证书不一致，请重新制章");
            _errmsgdic.Add(ErrorInfo.ERR_GET_SORPICPATH, "未选择待提取印章图片");
            _errmsgdic.Add(ErrorInfo.ERR_GET_DESTPICPATH, "未选择要保存的印章图片地址");
            _errmsgdic.Add(ErrorInfo.ERR_OUTPATHBUFFER_TOOSMALL, "印章输出路径的缓存区不足");
            _errmsgdic.Add(ErrorInfo.ERR_EXTRACT_SEAL, "提取普通章失败");
            _errmsgdic.Add(ErrorInfo.ERR_EXTRACT_HANDSEAL, "提取手写章失败");
        } //InitMap

        #endregion

        #region public
        /// <summary>
        /// 是否存在错误
        /// </summary>
        /// <param name="errNo"></param>
        /// <returns></returns>
        public bool IsErr(int errNo)
        {
            if (_errmsgdic.ContainsKey(errNo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 添加错误
        /// </summary>
        /// <param name="errNo"></param>
        /// <param name="errMsg"></param>
        public void AddErr(int errNo, string errMsg)
        {
            // The lock makes the check and the insert one step for AddErr callers, so two threads
            // adding the same code cannot both reach Add and throw. An existing code keeps its
            // message: AddErr(90003, "x") leaves "参数错误".
            lock (_locker)
            {
                if (!IsErr(errNo))
                {
                    _errmsgdic.Add(errNo, errMsg);
                }
            } //lock_end
        } //AddErr

        /// <summary>
        /// 通过错误号获取错误信息
        /// </summary>
        /// <param name="errNo"></param>
        /// <returns></returns>
        public string GetErrMsg(int errNo)
        {
            if (IsErr(errNo))
            {
                return _errmsgdic[errNo];
            }

            // Example: GetErrMsg(12345) with nothing registered under 12345 returns "未知错误", the
            // text stored under 90001.
            return _errmsgdic[ErrorInfo.UNKNOWN_ERR];
        } //GetErrMsg

        #endregion
    } //ErrMsgDic

    /// <summary>
    /// 常用错误码变量定义
    /// </summary>
    internal class ErrorInfo
    {
        //返回值:
        public const int UNKNOWN_ERR = 90001; //未知错误

        /// <summary>
        /// Built-in codes run from 90001 to 90023 and from 90030 to 90034. Codes added later
        /// through AddErr share the same dictionary, so a server code equal to one of these keeps
        /// the built-in text.
        /// </summary>
        public const int CERT_INVALID = 90002;
        public const int PARAM_INVALID = 90003;
        public const int SEALSTRUCT_INVALID = 90004;
        public const int SEALSIGNATURE_INVALID = 90005;
        public const int SEAL_EXPIRE = 90006;

        public const int FILE_ERR = 90007;
        public const int FILE_IS_PROTECTED = 90008;

        public const int SIGNDETACNED_FAILED = 90009;
        public const int SESIGNATURE_INVALID = 90010;
        public const int VERIFYSIGN_FAILED = 90011;
        public const int DOCUMENT_HAS_JUGGLED = 90012;
        public const int SIGN_EXPIRE = 90013;

        public const int EXTRACTSEAL_FAILED = 90014;
        public const int CREATE_URL_ERROR = 90015;
        public const int GET_RESPONSE_ERROR = 90016;
        public const int GET_SERVER_DATE_ERROR = 90017;
        public const int SERVER_VERIFY_CERT_ERROR = 90018;
        public const int SIGN_VALID_BUT_DOCUMENT_HAS_JUGGLED = 90019;
        public const int SIGN_FAILED = 90020;
        public const int EXTRACTAUTOGRAPH_FAILED = 90021;
        public const int PAGEINDEX_INVALID = 90022;
        public const int USERCERT_SEALCERT_INCONFORM = 90023;
        public const int ERR_GET_SORPICPATH = 90030;
        public const int ERR_GET_DESTPICPATH = 90031;
        public const int ERR_OUTPATHBUFFER_TOOSMALL = 90032;
        public const int ERR_EXTRACT_SEAL = 90033;
        public const int ERR_EXTRACT_HANDSEAL = 90034;
    } //ErrorInfo
}
