/*
 * Sends the handover requests for this terminal (pre-handover, save, record list, record detail,
 * user list and per-user device list) and returns the server's decrypted JSON. Each request method
 * builds a JObject body, sends it with SendAuthenticatedRequest to an endpoint taken from
 * ContextFactory.Default, and on success AES-decrypts the "result" field with _key and parses it.
 * On failure the method returns null and leaves a message in strError. The static constructor
 * creates the shared instance. The trailing internal helpers take object parameters, cast them to
 * concrete types and forward each to one library or helper call.
 */
using Hulu;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Welbeno;
using LogFileHelper;

namespace GlobalParams
{
    public partial class HttpUtil : HttpHelper.HttpUtilBase
    {
        /// <summary>
        /// Runs once, before any static member of HttpUtil is first used, so the shared instance
        /// exists before callers reach it.
        /// </summary>
        static HttpUtil()
        {
            instance = new HttpUtil();
        }

        #region 超级交接班·交班前

        /// <summary>
        /// Returns the parsed JSON object on success. On failure it returns null and strError holds
        /// a fixed transport message, a parse message, the sender's own message, or the server's
        /// resultCode, in that order of checks.
        /// </summary>
        public JObject ChaoJiJiaoJieBanPre2(List<string> terminalInnerIdList, out string strError)
        {
            // An out parameter must be assigned on every path; SendAuthenticatedRequest overwrites
            // this value immediately afterwards.
            strError = "";

            JObject contentJson = new JObject();
            contentJson.Add(new JProperty("indexId", DefaultTerminalId));
            // A null or empty list leaves the terminalInnerIdList key out of the body entirely,
            // rather than sending an empty array.
            if (terminalInnerIdList != null && terminalInnerIdList.Count > 0)
            {
                JArray ja = new JArray();
                foreach (var terminalInnerId in terminalInnerIdList)
                {
                    ja.Add(terminalInnerId);
                }

                contentJson.Add(new JProperty("terminalInnerIdList", ja));
            }


            LogHelper.Log.Warn("调用youshe2接口：" + Newtonsoft.Json.JsonConvert.SerializeObject(contentJson));
            JObject result = SendAuthenticatedRequest(ContextFactory.Default.ChaoJiJiaoJieBanPre2Api, contentJson, out strError);
            // A null reply discards whatever message the sender put into strError and replaces it
            // with the fixed transport-failure text.
            if (result == null)
            {
                strError = "与服务器交互失败";
                return null;
            }


            // Success is decided by comparing the text form of "success" with lowercase "true".
            // Any other rendering of the flag falls into the failure branch.
            if (result["success"].ToStringNew() == "true")
            {
                // Decryption runs outside the try block, so an exception from AESDecrypt reaches
                // the caller instead of becoming the parse-error message.
                string data = EncryptHelper.AESDecrypt(result["result"].ToStringNew(), _key);
                LogHelper.Log.Warn("调用youshe2接口返回：" + data);
                JObject jData;
                try
                {
                    // Only a JSON object parses here; a top-level array or malformed text throws
                    // and is reported as a parse error.
                    jData = JObject.Parse(data);
                }
                catch (Exception ex)
                {
                    strError = "解释错误";
                    LogHelper.Log.Error("解释错误", ex);
                    return null;
                }

                return jData;
            }
            else
            {
                // A message already set by SendAuthenticatedRequest is kept. The server's
                // resultCode is used only when that message is blank. For example, an empty
                // strError with resultCode "E01" yields "E01".
                if (string.IsNullOrWhiteSpace(strError))
                    strError = result["resultCode"].ToStringNew();
                return null;
            }
        }


        #endregion



        #region 超级交接班·保存

        /// <summary>
        /// Same request shape and error handling as the pre-handover call, but sent to the save
        /// endpoint and with its own log text. A null or empty id list again omits the
        /// terminalInnerIdList key.
        /// </summary>
        public JObject ChaoJiJiaoJieBanSave(List<string> terminalInnerIdList, out string strError)
        {
            strError = "";
            JObject contentJson = new JObject();
            contentJson.Add(new JProperty("indexId", DefaultTerminalId));
            if (terminalInnerIdList != null && terminalInnerIdList.Count > 0)
            {
                JArray ja = new JArray();
                foreach (var terminalInnerId in terminalInnerIdList)
                {
                    ja.Add(terminalInnerId);
                }

                contentJson.Add(new JProperty("terminalInnerIdList", ja));
            }

            LogHelper.Log.Warn("调用超级交接班保存接口：" + Newtonsoft.Json.JsonConvert.SerializeObject(contentJson));
            JObject result = SendAuthenticatedRequest(ContextFactory.Default.ChaoJiJiaoJieBanSaveApi, contentJson, out strError);
            if (result == null)
            {
                strError = "与服务器交互失败";
                return null;
            }


            if (result["success"].ToStringNew() == "true")
            {
                string data = EncryptHelper.AESDecrypt(result["result"].ToStringNew(), _key);
                LogHelper.Log.Warn("调用超级交接班保存接口返回：" + data);
                JObject jData;
                try
                {
                    jData = JObject.Parse(data);
                }
                catch (Exception ex)
                {
                    strError = "解释错误";
                    LogHelper.Log.Error("解释错误", ex);
                    return null;
                }

                return jData;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(strError))
                    strError = result["resultCode"].ToStringNew();
                return null;
            }
        }


        #endregion

        #region 超级交接班·列表

        /// <summary>
        /// Unlike the other calls, this body also carries _indexId as userInnerId plus paging
        /// values, and neither the request nor the decrypted reply is logged.
        /// </summary>
        public JObject ChaoJiJiaoJieBanLieBiao(DateTime startTime, DateTime endTime, int pageNo, int pageSize, out string strError)
        {

            strError = "";

            JObject contentJson = new JObject();
            contentJson.Add(new JProperty("indexId", DefaultTerminalId));
            contentJson.Add(new JProperty("userInnerId", _indexId));
            // Both bounds are rendered with the shared DateFormat pattern, so the server receives
            // text, not JSON dates.
            contentJson.Add(new JProperty("startTime", startTime.ToString(DateFormat)));
            contentJson.Add(new JProperty("endTime", endTime.ToString(DateFormat)));
            // pageNo and pageSize are passed through unchecked; any range rules are left to the
            // server.
            contentJson.Add(new JProperty("pageNo", pageNo));
            contentJson.Add(new JProperty("pageSize", pageSize));
            JObject result = SendAuthenticatedRequest(ContextFactory.Default.ChaoJiJiaoJieBanLieBiaoApi, contentJson, out strError);
            if (result == null)
            {
                strError = "与服务器交互失败";
                return null;
            }


            if (result["success"].ToStringNew() == "true")
            {
                string data = EncryptHelper.AESDecrypt(result["result"].ToStringNew(), _key);
                JObject jData;
                try
                {
                    jData = JObject.Parse(data);
                }
                catch (Exception ex)
                {
                    strError = "解释错误";
                    LogHelper.Log.Error("解释错误", ex);
                    return null;
                }
                return jData;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(strError))
                    strError = result["resultCode"].ToStringNew();
                return null;
            }
        }

        #endregion

        #region 超级交接班·详情
        /// <summary>
        /// The body holds only the record id; no terminal indexId is sent. A null id is still added
        /// as a JSON null property.
        /// </summary>
        public JObject ChaoJiJiaoJieBanLieBiaoXiangQing(string terminalHandRecordId, out string strError)
        {

            strError = "";

            JObject contentJson = new JObject();
            contentJson.Add(new JProperty("terminalHandRecordId", terminalHandRecordId));
            LogHelper.Log.Warn("超级交接班·详情请求:" + Newtonsoft.Json.JsonConvert.SerializeObject(contentJson));
            JObject result = SendAuthenticatedRequest(ContextFactory.Default.ChaoJiJiaoJieBanLieBiaoXiangQingApi, contentJson,
                out strError);
            if (result == null)
            {
                strError = "与服务器交互失败";
                return null;
            }
            // Only the decrypted reply text is logged here; the raw encrypted result is not.
            if (result["success"].ToStringNew() == "true")
            {
                string data = EncryptHelper.AESDecrypt(result["result"].ToStringNew(), _key);
                LogHelper.Log.Warn("超级交接班·详情返回解密后:" + data);
                JObject jData;

                try
                {
                    jData = JObject.Parse(data);
                }
                catch (Exception ex)
                {
                    strError = "解释错误";
                    LogHelper.Log.Error("解释错误", ex);
                    return null;
                }
                return jData;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(strError))
                    strError = result["resultCode"].ToStringNew();
                return null;
            }
        }
        #endregion

        #region 下发终端

        #region 获取用户列表
        /// <summary>
        /// 获取用户列表
        /// </summary>
        /// <param name="strError"></param>
        /// <returns></returns>
        public JArray ChaoJiJJBUserList(out string strError)
        {
            // Sends just the terminal indexId. The decrypted result must be a JSON array, so an
            // object reply fails parsing and returns null with the parse-error message.
            strError = "";

            JObject contentJson = new JObject();
            contentJson.Add(new JProperty("indexId", DefaultTerminalId));

            LogHelper.Log.Warn("调用超级交接班用户列表接口：" + Newtonsoft.Json.JsonConvert.SerializeObject(contentJson));
            JObject result = SendAuthenticatedRequest(ContextFactory.Default.ChaoJiJJBUserListApi, contentJson, out strError);
            if (result == null)
            {
                strError = "与服务器交互失败";
                return null;
            }


            if (result["success"].ToStringNew() == "true")
            {
                string data = EncryptHelper.AESDecrypt(result["result"].ToStringNew(), _key);
                // The decrypted payload is logged in full before parsing, so a reply that later
                // fails to parse still appears in the log.
                LogHelper.Log.Warn("chaoJiJiaoJieBanU9" + data);
                JArray jData;
                try
                {
                    jData = JArray.Parse(data);
                }
                catch (Exception ex)
                {
                    strError = "解释错误";
                    LogHelper.Log.Error("解释错误", ex);
                    return null;
                }
                return jData;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(strError))
                    strError = result["resultCode"].ToStringNew();
                return null;
            }
        }

        #endregion
        #region 获取用户终端列表
        /// <summary>
        /// 获取用户终端列表
        /// </summary>
        /// <param name="strError"></param>
        /// <returns></returns>
        public JArray ChaoJiJJBDeviceList(string userInnerId, out string strError)
        {
            // Sends the terminal indexId together with the chosen userInnerId. Both error branches
            // fall through to the single null return at the end instead of returning early.
            strError = "";

            JObject contentJson = new JObject();
            contentJson.Add(new JProperty("indexId", DefaultTerminalId));
            contentJson.Add(new JProperty("userInnerId", userInnerId));

            LogHelper.Log.Warn("调用超级交接班用户终端列表接口：" + Newtonsoft.Json.JsonConvert.SerializeObject(contentJson));
            JObject result = SendAuthenticatedRequest(ContextFactory.Default.ChaoJiJJBDeviceListApi, contentJson, out strError);
            if (result == null)
            {
                strError = "与服务器交互失败";
                return null;
            }

            if (result["success"].ToStringNew() == "true")
            {
                string data = EncryptHelper.AESDecrypt(result["result"].ToStringNew(), _key);
                LogHelper.Log.Warn("chaoJiJiaoJieBanDEVICE" + data);
                try
                {
                    // Returning from inside the try means a successful parse exits here. A parse
                    // exception drops to the shared null return after strError is set.
                    return JArray.Parse(data);
                }
                catch (Exception ex)
                {
                    strError = "解释错误";
                    LogHelper.Log.Error("解释错误", ex);
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(strError))
                    strError = result["resultCode"].ToStringNew();
            }

            // Reached after a parse failure or a server-side failure; strError already holds the
            // matching message.
            return null;
        }
        #endregion
        #endregion

        #region 辅助方法

        /// <summary>
        /// Each helper below takes and returns object, so a wrong argument type shows up only at
        /// run time as an InvalidCastException from the cast.
        /// </summary>
        internal static object GetGlobalStatic()
        {
            return GlobalStatic.Instance;
        }

        internal static object GetRegisterCode(object globalStatic)
        {
            return ((GlobalStatic)globalStatic).RegisterCode;
        }

        internal static bool IsBlank(object value)
        {
            // A null argument casts to a null string and counts as blank; a non-string argument
            // throws instead of returning false.
            return string.IsNullOrWhiteSpace((string)value);
        }

        internal static void StartStopwatch(object stopwatch)
        {
            ((Stopwatch)stopwatch).Start();
        }

        internal static object GetRandomChar(int length)
        {
            return PublicHelper.GetRandomChar(length);
        }

        internal static object GetResources()
        {
            // Returns the resource byte array typed as object; callers must cast it back to
            // byte[], for example before passing it to CreateRsaEntry.
            return GlobalParams.Properties.Resources.GetResourceBytes();
        }

        internal static object CreateRsaEntry(object text, object keyBytes)
        {
            // The text is encrypted with the RSA key supplied as raw bytes, such as the array from
            // GetResources.
            return EncryptHelper.RSAEntryFromByte((string)text, (byte[])keyBytes);
        }

        internal static object ToBase64(object bytes)
        {
            return Convert.ToBase64String((byte[])bytes);
        }

        /// <summary>
        /// Adding through JContainer lets the same helper append to either a JObject or a JArray;
        /// the container's own Add rules decide what content is accepted.
        /// </summary>
        internal static void AddToContainer(object container, object content)
        {
            ((JContainer)container).Add(content);
        }

        internal static object GetAppContext()
        {
            return ContextFactory.Default;
        }

        internal static object GetSessionKey(object context)
        {
            return ((ContextFactory)context).SessionKey;
        }

        internal static void LogInfo(object message, object exception)
        {
            LogHelper.Log.Info((string)message, (Exception)exception);
        }

        internal static object ParseJObject(object json)
        {
            return JObject.Parse((string)json);
        }

        internal static object GetJsonValue(object json, object key)
        {
            // A missing key yields null rather than throwing, so callers must check before using
            // the token.
            return ((JObject)json)[(string)key];
        }

        /// <summary>
        /// Compares string values ordinally after casting; two nulls compare equal, and a null
        /// against any non-null string is unequal.
        /// </summary>
        internal static bool AreStringsEqual(object left, object right)
        {
            return (string)left == (string)right;
        }

        internal static object ToStringValue(object value)
        {
            return value.ToStringNew();
        }

        /// <summary>
        /// The flag is forwarded unchanged to the three-argument AESDecrypt overload, unlike the
        /// two-argument form used by the request methods above.
        /// </summary>
        internal static object DecryptAes(object cipherText, object key, bool flag)
        {
            return EncryptHelper.AESDecrypt((string)cipherText, (string)key, flag);
        }

        internal static object SubstringOf(object text, int startIndex, int length)
        {
            // Throws ArgumentOutOfRangeException when startIndex plus length exceeds the text; for
            // example, "abcd" with start 2 and length 3 fails.
            return ((string)text).Substring(startIndex, length);
        }

        internal static object ConcatStrings(object first, object second)
        {
            // string.Concat treats a null part as empty, so "ab" joined with null gives "ab".
            return string.Concat((string)first, (string)second);
        }

        internal static void StopStopwatch(object stopwatch)
        {
            ((Stopwatch)stopwatch).Stop();
        }

        /// <summary>
        /// Reads the total elapsed time so far; it keeps growing if StopStopwatch has not been
        /// called yet.
        /// </summary>
        internal static long GetElapsedMilliseconds(object stopwatch)
        {
            return ((Stopwatch)stopwatch).ElapsedMilliseconds;
        }

        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        #endregion
    }
}
