/*
 * Signs the client into a remote service and recovers the session when the server reports an
 * expired or invalid token. Login authenticates with a password (accessMode 15) and
 * ActivationLogin with an activation code (accessMode 14). Each fetches a fresh key through
 * GetKey, posts to the same ydClient/login path via SendRequestWithFallback, decrypts the response
 * data with that key, and stores the token, openId and indexId both in fields and as headers for
 * later requests. Activation calls a separate no-login activation path and keeps no session state.
 * TryAutoLogin replays whichever login path GetLoginType selects, using the UserName and
 * Credential saved by the last login call.
 */
using System;
using System.Diagnostics;
using System.Threading;
using GlobalParams.HttpHelper;
using Newtonsoft.Json.Linq;
using LogFileHelper;

namespace GlobalParams
{
    /// <summary>
    /// HTTP工具类
    /// </summary>
    public partial class HttpUtil : HttpUtilBase
    {
        /// <summary>
        /// Returns false at once unless err is one of the three token codes. Otherwise it retries
        /// the login for the configured type up to three times while the failure is a network
        /// error, pausing 100 ms between tries, then logs one line with the action and result. If
        /// the login type is neither 0 nor 1, lAction stays empty, nothing is logged and false is
        /// returned.
        /// </summary>
        private bool TryAutoLogin(string err, out string msg)
        {
            msg = "";
            string lCode = "";
            int num = 0;
            bool allSuccess = false;
            bool lNetErr = false;
            string lAction = "";
            string lDetail = "";
            int lCallState = 0;
            JObject lRoleResult = null;
            if (err != "TokenExpired" && err != "TokenInvalid" && err != "Relogin")
            {
                return allSuccess;
            }
            num = 0;
            if (GetLoginType(GetGlobalStatic()) == 0)
            {
                // CallState is read before Login runs because Login overwrites it with 1. A saved
                // value of 4 means a role switch was in effect, and it is redone on the new
                // session.
                lCallState = CallState;
                // The loop stops on the first attempt without a network error, whether or not it
                // succeeded. After three network errors in a row, num reaches 3 and allSuccess
                // holds the last failure.
                while (num < 3)
                {
                    allSuccess = Login(UserName, Credential, out msg, out lNetErr);
                    if (!lNetErr)
                    {
                        break;
                    }
                    num = num + 1;
                    Thread.Sleep(100);
                }
                lAction = "重新登录";
                if (allSuccess && lCallState == 4)
                {
                    lRoleResult = null;
                    num = 0;
                    while (num < 3)
                    {
                        lRoleResult = ChangeRollLogin(PendingRoleId, PendingGroupId, PendingMerNo, out msg, out lNetErr);
                        if (!lNetErr)
                        {
                            break;
                        }
                        num = num + 1;
                        Thread.Sleep(100);
                    }
                    lAction = lAction + "并切换角色";
                    // After a role switch, the overall result depends only on whether
                    // ChangeRollLogin returned data; Login had to succeed to reach this point.
                    allSuccess = lRoleResult != null;
                }
            }
            else if (GetLoginType(GetGlobalStatic()) == 1)
            {
                while (num < 3)
                {
                    allSuccess = ActivationLogin(UserName, Credential, out lCode, out msg, out lNetErr);
                    if (!lNetErr)
                    {
                        break;
                    }
                    num = num + 1;
                    Thread.Sleep(100);
                }
                lAction = "重新激活登录";
            }
            if (allSuccess)
            {
                lDetail = "";
            }
            else
            {
                // lCode is filled only by ActivationLogin, so on the password path the code part
                // of this detail is empty.
                lDetail = "，错误码：" + lCode + "，错误信息：" + msg;
            }
            if (string.IsNullOrEmpty(lAction))
            {
                return allSuccess;
            }
            LogInfo(string.Concat(new string[] { "自动", lAction, "，结果：", allSuccess.ToString(), lDetail }), null);
            return allSuccess;
        }

        /// <summary>
        /// Returns true only when the server answers code 00000 with defCode 000000 and the
        /// decrypted account status is not "1". netErr is set only for an empty key or a null
        /// response, which TryAutoLogin treats as retryable; server rejections and exceptions leave
        /// it false. The elapsed time is logged in the finally block on every exit, including
        /// exceptions.
        /// </summary>
        public bool Login(string userID, string password, out string strError, out bool netErr)
        {
            CallState = 1;
            strError = "";
            netErr = false;
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();
                // Clearing first means that if GetKey throws, _key is left empty rather than
                // holding the previous key.
                _key = "";
                _key = GetKey();
                if (string.IsNullOrEmpty(_key))
                {
                    netErr = true;
                    strError = "客户端加密认证信息有误";
                    return false;
                }
                // Saved before the request is sent so TryAutoLogin can replay these credentials
                // later, even if this attempt fails.
                UserName = userID; Credential = password;
                JObject paras = new JObject();
                paras.Add(new JProperty("loginName", userID));
                // The password is sent only as an MD5 hex digest, and the userName field carries
                // the value from ReadStoredKey, not the login name.
                paras.Add(new JProperty("userPassword",ComputeMd5Hex(password)));
                paras.Add(new JProperty("userName", ReadStoredKey()));
                paras.Add(new JProperty("accessMode", 15));
                // Headers left by an earlier login or by the activation methods are removed so
                // this request goes out without them.
                RemoveHeader("X-AUTH-TOKEN");
                RemoveHeader("deviceno");
                RemoveHeader("userName");
                AddHeader("stamp", GetPhoneModel());
                AddHeader("deviceType", "logShowDevice");
                AddHeader("appClientToken", "APP_CLIENT_TOKEN_PLACEHOLDER");
                JObject ret = SendRequestWithFallback(GetURL("hbcommon") + "/" + "ydClient/login", paras);
                if (ret == null)
                {
                    netErr = true;
                    strError = "请求异常";
                    return false;
                }
                string code = (string)ret["code"];
                string defCode = (string)ret["defCode"];
                if (code == "00000" && defCode == "000000")
                {
                    // The data field holds an encrypted JSON string. It is decrypted with the key
                    // fetched at the start of this same call, so a key from another call would not
                    // match.
                    JObject loginData = JObject.Parse((string)DecryptAes((string)ret["data"], _key, false));
                    _token = (string)loginData["X-AUTH-TOKEN"];
                    _openId = (string)loginData["openId"];
                    _indexId = (string)loginData["indexId"];
                    AccountStatus = (string)loginData["graYID"];
                    // These headers stay on the shared client and go with every later request
                    // until the next login removes or replaces them.
                    AddHeader("X-AUTH-TOKEN", _token);
                    AddHeader("indexId", _indexId);
                    AddHeader("openId", _openId);
                    // A missing expiredMSG is stored as "-1".
                    string expiredMsg = loginData["expiredMSG"] == null ? "-1" : loginData["expiredMSG"].ToString();
                    // Account status "1" fails the login, even though the token and headers above
                    // have already been stored.
                    if (AccountStatus == "1")
                    {
                        strError = "您已登录，请重新登录";
                        return false;
                    }
                    SetExpiredMsg(GetGlobalStatic(), expiredMsg);
                    return true;
                }
                else
                {
                    strError = (string)ret["sysDesc"];
                    return false;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("登录异常", e);
                strError = "登录异常";                
                return false;
            }
            finally
            {
                sw.Stop();
                LogInfo("登录操作：" + sw.ElapsedMilliseconds.ToString() + "毫秒", null);
            }
        }

        /// <summary>
        /// Binds an activation code to a user through the no-login activation endpoint and reports
        /// only whether the server accepted it. It leaves CallState, UserName, Credential and the
        /// session fields untouched. The deviceno and userName headers it adds stay set afterwards;
        /// Login removes them and ActivationLogin sets them again.
        /// </summary>
        public bool Activation(string userID, string activateCode, out string strError)
        {
            strError = "";

            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();
                _key = "";
                _key = GetKey();
                if (string.IsNullOrEmpty(_key))
                {
                    strError = "客户端加密认证信息有误";
                    return false;
                }
                JObject paras = new JObject();
                paras.Add(new JProperty("deviceno", activateCode));
                paras.Add(new JProperty("userName", userID));
                RemoveHeader("X-AUTH-TOKEN");
                AddHeader("stamp", GetPhoneModel());
                AddHeader("deviceType", "logShowDevice");
                AddHeader("deviceno", activateCode);
                AddHeader("userName", userID);
                AddHeader("appClientToken", "APP_CLIENT_TOKEN_PLACEHOLDER");
                JObject ret = SendRequestWithFallback(GetURL("hbcommon") + "/" + "ydClient/activate_nologin", paras);
                if (ret == null)
                {
                    strError = "请求异常";
                    return false;
                }
                if ("00000" == (string)ret["code"] && "000000" == (string)ret["defCode"])
                {
                    return true;
                }
                else
                {
                    strError = (string)ret["sysDesc"];
                    return false;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("激活异常", e);
                strError = "激活异常";
                return false;
            }
            finally
            {
                sw.Stop();
                LogInfo("机卡绑定操作：" + sw.ElapsedMilliseconds.ToString() + "毫秒", null);
            }
        }

        /// <summary>
        /// Follows the same flow as Login, but the activation code is the credential. On success it
        /// also stores the default terminal id, service expiry days, service password,
        /// password-validation flag and terminal setting, and sets IsRefreshToken. On a server
        /// rejection, code comes from ifcode, or from code when ifcode is empty, so TryAutoLogin
        /// can include it in its log line.
        /// </summary>
        public bool ActivationLogin(string userID, string activateCode, out string code, out string strError, out bool netErr)
        {
            strError = "";
            code = "";
            netErr = false;
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();
                _key = "";
                _key = GetKey();
                if (string.IsNullOrEmpty(_key))
                {
                    netErr = true;
                    strError = "客户端加密认证信息有误";
                    return false;
                }
                UserName = userID; Credential = activateCode;
                JObject paras = new JObject();
                paras.Add(new JProperty("deviceno", activateCode));
                paras.Add(new JProperty("userName", userID));
                paras.Add(new JProperty("accessMode", 14));
                RemoveHeader("X-AUTH-TOKEN");
                // Unlike Login, this path also drops the indexId and openId headers before
                // sending.
                RemoveHeader("indexId");
                RemoveHeader("openId");
                AddHeader("stamp", GetPhoneModel());
                AddHeader("deviceType", "logShowDevice");
                AddHeader("deviceno", activateCode);
                AddHeader("userName", userID);
                AddHeader("appClientToken", "APP_CLIENT_TOKEN_PLACEHOLDER");
                JObject ret = SendRequestWithFallback(GetURL("hbcommon") + "/" + "ydClient/login", paras);
                if (ret == null)
                {
                    netErr = true;
                    strError = "请求异常";
                    return false;
                }
                code = (string)ret["code"];
                if ("00000" == code && "000000" == (string)ret["defCode"])
                {
                    JObject loginData = JObject.Parse((string)DecryptAes((string)ret["data"], _key, false));
                    _token = (string)loginData["X-AUTH-TOKEN"];
                    _openId = (string)loginData["openId"];
                    _indexId = (string)loginData["indexId"];
                    AccountStatus = (string)loginData["graYID"];
                    DefaultTerminalId = (string)loginData["iaConID"];
                    AddHeader("X-AUTH-TOKEN", _token);
                    AddHeader("indexId", _indexId);
                    AddHeader("openId", _openId);
                    string expiredMsg = loginData["expiredMSG"] == null ? "-1" : loginData["expiredMSG"].ToString();
                    // As in Login, status "1" fails after the session headers are set, but before
                    // any of the extra settings below are stored.
                    if (AccountStatus == "1")
                    {
                        strError = "您已登录，请重新登录";
                        return false;
                    }
                    SetPorExp((string)loginData["serviceExpiredDays"]);
                    SetExpiredMsg(GetGlobalStatic(), expiredMsg);
                    ServicePassword = (string)loginData["updateServicePassword"];
                    SetServicePassword(GetGlobalStatic(), ServicePassword);
                    PasswordValidate = (string)loginData["passwordValidate"];
                    SetPasswordValidate(GetGlobalStatic(), PasswordValidate);
                    SetTerminalSetting(GetGlobalStatic(), (string)loginData["terminalSetting"]);
                    // IsRefreshToken is set only here, on a fully successful activation login.
                    IsRefreshToken = true;
                    return true;
                }
                // A failed response may carry a more specific code in ifcode, which takes priority
                // over the general code read above.
                code = (string)ret["ifcode"];
                if (string.IsNullOrEmpty(code))
                {
                    code = (string)ret["code"];
                }
                strError = (string)ret["sysDesc"];
                return false;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("激活异常", e);
                strError = "激活异常";
                return false;
            }
            finally
            {
                sw.Stop();
                LogInfo("机卡绑定操作：" + sw.ElapsedMilliseconds.ToString() + "毫秒", null);
            }
        }
    }
}
