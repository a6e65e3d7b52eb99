/*
 * Extends HttpUtilBase with a session-key handshake and a retry layer for JSON requests that
 * recovers from expired sessions. GetKey negotiates a key once and caches it in _key. The send
 * helpers call RequestBase and read the response's error text through ParseResponseField. When
 * that text names a bad session or an expired openId, they refresh the key or log in again and
 * resend the same request once. Failures are logged and come back as null or empty values, not as
 * exceptions.
 */
using System;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GlobalParams.HttpHelper;

namespace GlobalParams
{
    /// <summary>
    /// 用于网站部分常用接口的调用
    /// </summary>
    public partial class HttpUtil : HttpUtilBase
    {
        static HttpUtil instance;
        private string UserName;
        private string Credential;
        private string AccountStatus;
        private int CallState;
        private string DefaultTerminalId;
        private string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private JObject RollData;
        private JArray RollList;
        private string PendingRoleId;
        private string PendingGroupId;
        private string PendingMerNo;

        public static HttpUtil Instance
        {
            get { return instance; }
        }

        private string ReadStoredKey()
        {
            // The cast to string throws InvalidCastException if GetRegisterCode returns a
            // non-string object.
            return (string)GetRegisterCode(GetGlobalStatic());
        }

        #region 生成key
        /// <summary>
        /// Returns the cached _key when it is set. Otherwise it starts a handshake: CreateRsaEntry
        /// builds bytes from GetRandomChar(16) and GetResources(), and these are sent
        /// base64-encoded as encryptData. On cmdStatus "success" it stores sessionID and decrypts
        /// sessionData with sessionFlag. Any failure leaves _key empty, so callers must treat an
        /// empty result as failure.
        /// </summary>
        protected override string GetKey()
        {
            if (!string.IsNullOrEmpty(_key))
            {
                return _key;
            }
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();
                string sessionFlag = (string)GetRandomChar(16);
                byte[] aesKey = (byte[])CreateRsaEntry(sessionFlag, GetResources());
                JObject paras = new JObject();
                paras.Add(new JProperty("encryptData", Convert.ToBase64String(aesKey)));
                string sessionIdInitRtn = RequestKey((string)GetSessionKey(GetAppContext()), paras);
                if (string.IsNullOrEmpty(sessionIdInitRtn))
                {
                    LogInfo("key requestKey is empty", null);
                    // _key is empty here, because a non-empty key already returned at the top.
                    return _key;
                }
                paras = (JObject)JsonConvert.DeserializeObject(sessionIdInitRtn);
                if (paras["cmdStatus"].ToString() == "success")
                {
                    _sessionId = (string)paras["info"]["sessionID"];
                    string serverFlag = (string)DecryptAes((string)paras["info"]["sessionData"], sessionFlag, false);
                    // Joins the first 8 characters of sessionFlag with characters 8 to 15 of
                    // serverFlag. For example, "ABCDEFGHIJKLMNOP" and "abcdefghijklmnop" give
                    // "ABCDEFGHijklmnop". A serverFlag shorter than 16 characters makes Substring
                    // throw, and the catch leaves _key empty.
                    _key = sessionFlag.Substring(0, 8) + serverFlag.Substring(8, 8);
                }
                else
                {
                    LogInfo("key request fail " + sessionIdInitRtn, null);
                }
            }
            catch (Exception ex)
            {
                LogInfo("key request exception ", ex);
            }
            finally
            {
                sw.Stop();
                LogInfo("getkey:" + sw.ElapsedMilliseconds + "ms", null);
            }
            return _key;
        }
        #endregion

        #region 第三层
        /// <summary>
        /// Sends paras and, when the error text calls for it, refreshes the key, logs in by openId
        /// or runs TryAutoLogin, then resends once. err gets the message of a failed login attempt;
        /// the auto-login message overwrites the openId one. Returns null on an empty response or
        /// any exception.
        /// </summary>
        private JObject SendAuthenticatedRequest(string url, JObject paras, out string err)
        {
            err = "";
            string resultstr = RequestBase(url, paras);
            if (!string.IsNullOrEmpty(_token))
            {
                AddHeader("Authorization", _token);
            }
            if (string.IsNullOrEmpty(resultstr))
            {
                return null;
            }
            try
            {
                string msg = "";
                JObject result = (JObject)JsonConvert.DeserializeObject(resultstr);
                string cmdStatus = ParseResponseField(result);
                bool keyRefreshed = RefreshKeyIfNeeded(cmdStatus);
                bool openIdLogin = TryLoginWithOpenId(cmdStatus, out msg);
                if (!string.IsNullOrEmpty(msg) && !openIdLogin)
                {
                    err = msg;
                }
                bool autoLogin = TryAutoLogin(cmdStatus, out msg);
                if (!string.IsNullOrEmpty(msg) && !autoLogin)
                {
                    err = msg;
                }
                // If no recovery step succeeded, the first response is returned unchanged, even
                // when it reports an error.
                if (!(keyRefreshed || openIdLogin || autoLogin))
                {
                    return result;
                }
                // Only fields the caller already placed in paras are overwritten with the
                // refreshed _token, _indexId and _openId; missing fields are not added.
                if (null != paras["Authorization"])
                {
                    paras["Authorization"] = _token;
                }
                AddHeader("Authorization", _token);
                if (null != paras["_indexId"])
                {
                    paras["_indexId"] = _indexId;
                }
                if (null != paras["_openId"])
                {
                    paras["_openId"] = _openId;
                }
                AddHeader("_openId", _openId);
                // There is a single resend, and an error in its response is returned without
                // further recovery.
                resultstr = RequestBase(url, paras);
                if (string.IsNullOrEmpty(resultstr))
                {
                    return null;
                }
                return (JObject)JsonConvert.DeserializeObject(resultstr);
            }
            catch (Exception ex)
            {
                LogInfo("quest data Error: ", ex);
                return null;
            }
        }
        /// <summary>
        /// Follows the same flow as SendAuthenticatedRequest, but it recovers only by refreshing
        /// the key and does not set the _openId header before resending.
        /// </summary>
        private JObject SendRequestWithFallback(string url, JObject paras)
        {
            string resultstr = RequestBase(url, paras);
            if (!string.IsNullOrEmpty(_token))
            {
                AddHeader("Authorization", _token);
            }
            if (string.IsNullOrEmpty(resultstr))
            {
                return null;
            }
            try
            {
                JObject result = (JObject)JsonConvert.DeserializeObject(resultstr);
                string cmdStatus = ParseResponseField(result);
                if (RefreshKeyIfNeeded(cmdStatus))
                {
                    if (null != paras["Authorization"])
                    {
                        paras["Authorization"] = _token;
                    }
                    AddHeader("Authorization", _token);
                    if (null != paras["_indexId"])
                    {
                        paras["_indexId"] = _indexId;
                    }
                    if (null != paras["_openId"])
                    {
                        paras["_openId"] = _openId;
                    }
                    resultstr = RequestBase(url, paras);
                    if (string.IsNullOrEmpty(resultstr))
                    {
                        return null;
                    }
                    result = (JObject)JsonConvert.DeserializeObject(resultstr);
                }
                return result;
            }
            catch (Exception ex)
            {
                LogInfo("quest data Error: ", ex);
                return null;
            }
        }
        /// <summary>
        /// 从返回结果中取出错误信息
        /// </summary>
        /// <returns></returns>
        private string ParseResponseField(JObject obj)
        {
            string result;
            try
            {
                if (obj == null)
                {
                    return "";
                }
                if (null != obj["backendOperation"] && null != obj["backendOperation"]["errorDesc"])
                {
                    return (string)obj["backendOperation"]["errorDesc"];
                }
                if (null == obj["errorDesc"] && null == obj["errorCode"])
                {
                    return "";
                }
                string str = (string)obj["errorDesc"];
                string encrypted = (string)obj["errorCode"];
                if (string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(encrypted))
                {
                    str = (string)((JObject)JsonConvert.DeserializeObject((string)DecryptAes(encrypted, GetKey(), false)))["errorDesc"];
                }
                result = str;
            }
            catch
            {
                result = "";
            }
            return result;
        }
        /// <summary>
        /// 查询异常，根据异常信息重新获取key
        /// </summary>
        /// <param name="err"></param>
        /// <returns></returns>
        private bool RefreshKeyIfNeeded(string err)
        {
            int num = 0;
            bool allSuccess = false;
            // Acts only on the three error texts for a database failure, an invalid session ID or
            // an expired login. Any other text returns false and leaves _key untouched.
            if (err != "数据库异常" && err != "验权失败:会话ID无效;" && err != "登录已失效.")
            {
                return false;
            }
            // Clearing _key forces GetKey to run a new handshake instead of returning the cached
            // value.
            _key = "";
            // Makes up to three attempts with a 100 ms pause after each failure. If all three
            // fail, about 300 ms go to sleeping and the method returns false.
            while (num < 3)
            {
                _key = GetKey();
                if (!string.IsNullOrEmpty(_key))
                {
                    break;
                }
                num++;
                Thread.Sleep(100);
            }
            allSuccess = !string.IsNullOrEmpty(_key);
            LogInfo("refresh key:" + allSuccess.ToString(), null);
            return allSuccess;
        }
        /// <summary>
        /// Runs only for the "openId已失效" error, calling LoginByOpenId up to three times while it
        /// reports retry. The result and msg come from the last call. Other errors return false
        /// with an empty msg and log nothing.
        /// </summary>
        private bool TryLoginWithOpenId(string err, out string msg)
        {
            msg = "";
            int num = 0;
            bool allSuccess = false;
            string loginText = "";
            if (err == "openId已失效")
            {
                bool retry;
                while (num < 3)
                {
                    allSuccess = LoginByOpenId(out msg, out retry);
                    if (!retry)
                    {
                        break;
                    }
                    num++;
                    Thread.Sleep(100);
                }
                loginText = "openId重新登录";
            }
            if (!string.IsNullOrEmpty(loginText))
            {
                LogInfo("login:" + loginText + ",success:" + allSuccess.ToString() + msg, null);
            }
            return allSuccess;
        }
        #endregion
    }
}
