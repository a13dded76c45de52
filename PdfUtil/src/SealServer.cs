/*
 * Talks to a remote seal server over HTTP to get the current time and to check certificates,
 * returning 0 or an error code. One shared instance holds the base address and session id, so
 * SetServerUrl and SetSessionID must run before GetServerDate or VerifyCert. Both requests go
 * through DoGet or DoPost, which send the session id as a JSESSIONID cookie and return the body
 * text, which is then parsed as JSON. Failures the server reports are registered in ErrMsgDic, so
 * GetErrMsg can later show the server's message.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.IO;
using System.Web;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PdfUtil
{
    public class SealServer : singleton<SealServer>
    {
        private string _url;
        private string _sessionId;
        /// <summary>
        /// Milliseconds, used as HttpWebRequest.Timeout, so each request waits up to 30 seconds.
        /// </summary>
        private int nTimeOut = 30000;
        System.DateTime time = System.DateTime.FromFileTime(0);
        private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

        public void SetSessionID(string sessionId)
        {
            _sessionId = sessionId;
        } //SetSessionID

        public void SetServerUrl(string url)
        {
            _url = url;
        } //SetServerUrl

        /// <summary>
		/// 取(公共代码)服务器时间
		/// </summary>
		/// <param name="date">时间</param>
		/// <returns></returns>
		public int GetServerDate(out string date)
        {
            date = null;
            string result = null;
            int status = 0;

            // The endpoint name is appended with no separator, so _url must already end with one;
            // for example, a base ending in "/" becomes that base followed by getSignDate.
            status = DoGet(_url + "getSignDate", _sessionId, out result);

           	if (status != 0)
					   return status;
           	// DoGet returns 0 with no body when the status is not OK or the length reaches 1 MiB,
           	// and that case ends up here.
           	if (result == null || result == string.Empty)
            			return ErrorInfo.GET_SERVER_DATE_ERROR;

			JObject info = (JObject)JsonConvert.DeserializeObject(result);
				// Success needs result "True" and no errorCode key. A missing errorCode in the failure
				// branch throws.
				if (info["result"].ToString() == "True" && info["errorCode"] == null)
            {
                date = info["data"]["sysDate"].ToString();
            }
            else
            {
                string errcode = info["errorCode"].ToString();
                string errmsg = info["errorMsg"].ToString();
                // Registering the server's text lets GetErrMsg return it for this code, unless the
                // code is already known.
                ErrMsgDic.getInstance().AddErr(int.Parse(errcode), errmsg);
                return int.Parse(errcode);
            }
            return 0;
        } //GetServerDate

		/// <summary>
		/// 验签
		/// </summary>
		/// <param name="cert">编码后的证书</param>
		/// <param name="isValid">是否验证成功</param>
		/// <returns></returns>
		public int VerifyCert(string cert, out bool isValid)
        {
            isValid = false;
            string postContent = null;
            string result = null;
            int status = 0;
            
            // URL-encoding stops characters such as '+', '&' and '=' in the certificate text from
            // being changed or split when the form body is decoded.
            string certEncode = HttpUtility.UrlEncode(cert);
            postContent = "cert=" + certEncode;

		    status = DoPost(_url + "verifyCert", _sessionId, postContent, out result);

           	if (status != 0)
					   return status;
           	if (result == null || result == string.Empty)
            			return ErrorInfo.SERVER_VERIFY_CERT_ERROR;

			JObject info = (JObject)JsonConvert.DeserializeObject(result);

			// Unlike GetServerDate, only the result flag is checked here.
			if (info["result"].ToString() == "True")
            {
                isValid = true;
            }
            else
            {
                isValid = false;

                string errcode = info["errorCode"].ToString();
                string errmsg = info["errorMsg"].ToString();

                ErrMsgDic.getInstance().AddErr(int.Parse(errcode), errmsg);
                return int.Parse(errcode);
            }

            return 0;
        } //VerifyCert

        #region 标准GET请求的实现
        int DoGet(String url, String sessionId, out String data)
        {
            data = null;
            
            HttpWebRequest req = null;
            try
            {
		req = (HttpWebRequest)WebRequest.Create(url);
            }
            catch (Exception)
            {
                return ErrorInfo.CREATE_URL_ERROR;
            }

			req.Method = "GET";
			req.UserAgent = DefaultUserAgent;
			req.KeepAlive = true;
 			req.Timeout = nTimeOut;
			
            // A new container for each request carries only the session cookie, so cookies the
            // server sets are not kept for later calls.
            CookieContainer cc = new CookieContainer();
            Cookie ck = new Cookie("JSESSIONID", sessionId);
            // A cookie domain is the host alone; a cookie is sent to every port of its host.
            Uri u = new Uri(url);
            ck.Domain = u.Host;
            cc.Add(ck);
            req.CookieContainer = cc;

            try
            {
                // GetResponse throws for error statuses, and the catch turns that into
                // GET_RESPONSE_ERROR. ContentLength is -1 when the header is absent, so such
                // bodies pass the size check.
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                if (resp.StatusCode == HttpStatusCode.OK && resp.ContentLength < 1048576)
                {
                    StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8);
                    data = reader.ReadToEnd();
                    // A body without the substring "result" is rejected before the callers parse
                    // JSON and read info["result"].
                    if (!data.Contains("result"))
                    {
                        return ErrorInfo.GET_RESPONSE_ERROR;
                    }
                }
            }
            catch (Exception)
            {
                return ErrorInfo.GET_RESPONSE_ERROR;
            }

            return 0;
        } //DoGet
        #endregion

        #region 标准POST请求的实现
        int DoPost(String url, String sessionId, String Content, out String data)
        {
            data = null;

            HttpWebRequest req = null;
            try
            {
                req = (HttpWebRequest)WebRequest.Create(url);
            }
            catch (Exception)
            {
                return ErrorInfo.CREATE_URL_ERROR;
            }

			// ContentLength must be the byte count of the UTF-8 body, not the string length, so
			// the content is encoded before that value is set.
			byte[] postData = Encoding.UTF8.GetBytes(Content);

			req.Method = "POST";
			req.UserAgent = DefaultUserAgent;
			req.KeepAlive = true;
			req.ContentType = "application/x-www-form-urlencoded";
			req.ContentLength = postData.Length;
 			req.Timeout = nTimeOut;
			
            CookieContainer cc = new CookieContainer();
            Cookie ck = new Cookie("JSESSIONID", sessionId);
            Uri u = new Uri(url);
            ck.Domain = u.Host;
            cc.Add(ck);
            req.CookieContainer = cc;

            try
            {
                // The body is written and the request stream closed before GetResponse sends the
                // request and waits for the reply.
                using (Stream oStream = req.GetRequestStream())
                {
                    oStream.Write(postData, 0, postData.Length);
                    oStream.Flush();
                }

                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                if (resp.StatusCode == HttpStatusCode.OK && resp.ContentLength < 1048576)
                {
                    StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8);
                    data = reader.ReadToEnd();
                    if (!data.Contains("result"))
                    {
                        return ErrorInfo.GET_RESPONSE_ERROR;
                    }
                }
            }
            catch (Exception)
            {
                return ErrorInfo.GET_RESPONSE_ERROR;
            }
            
            return 0;
        } //DoPost
        #endregion
    } //SealServer
}
