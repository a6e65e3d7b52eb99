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
        private bool TryAutoLogin(string o, out string s)
        {
            s = "";
            string lCode = "";
            int s1 = 0;
            bool w = false;
            bool lNetErr = false;
            string lAction = "";
            string lDetail = "";
            int lAccess = 0;
            JObject lRoleResult = null;
            if (o != "TokenExpired" && o != "TokenInvalid" && o != "Relogin")
            {
                return w;
            }
            s1 = 0;
            if (GetLoginType(GetGlobalStatic()) == 0)
            {
                lAccess = CallState;
                while (s1 < 3)
                {
                    w = Login(UserName, Credential, out s, out lNetErr);
                    if (!lNetErr)
                    {
                        break;
                    }
                    s1 = s1 + 1;
                    Thread.Sleep(100);
                }
                lAction = "重新登录";
                if (w && lAccess == 4)
                {
                    lRoleResult = null;
                    s1 = 0;
                    while (s1 < 3)
                    {
                        lRoleResult = ChangeRollLogin(PendingRoleId, PendingGroupId, PendingMerNo, out s, out lNetErr);
                        if (!lNetErr)
                        {
                            break;
                        }
                        s1 = s1 + 1;
                        Thread.Sleep(100);
                    }
                    lAction = lAction + "并切换角色";
                    w = lRoleResult != null;
                }
            }
            else if (GetLoginType(GetGlobalStatic()) == 1)
            {
                while (s1 < 3)
                {
                    w = ActivationLogin(UserName, Credential, out lCode, out s, out lNetErr);
                    if (!lNetErr)
                    {
                        break;
                    }
                    s1 = s1 + 1;
                    Thread.Sleep(100);
                }
                lAction = "重新激活登录";
            }
            if (w)
            {
                lDetail = "";
            }
            else
            {
                lDetail = "，错误码：" + lCode + "，错误信息：" + s;
            }
            if (string.IsNullOrEmpty(lAction))
            {
                return w;
            }
            LogInfo(string.Concat(new string[] { "自动", lAction, "，结果：", w.ToString(), lDetail }), null);
            return w;
        }

        public bool Login(string userID, string password, out string strError, out bool netErr)
        {
            CallState = 1;
            strError = "";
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
                UserName = userID; Credential = password;
                JObject w = new JObject();
                w.Add(new JProperty("loginName", userID));
                w.Add(new JProperty("userPassword",ComputeMd5Hex(password)));
                w.Add(new JProperty("userName", ReadStoredKey()));
                w.Add(new JProperty("accessMode", 15));
                RemoveHeader("X-AUTH-TOKEN");
                RemoveHeader("deviceno");
                RemoveHeader("userName");
                AddHeader("stamp", GetPhoneModel());
                AddHeader("deviceType", "logShowDevice");
                AddHeader("appClientToken", "APP_CLIENT_TOKEN_PLACEHOLDER");
                JObject r = SendRequestWithFallback(GetURL("hbcommon") + "/" + "ydClient/login", w);
                if (r == null)
                {
                    netErr = true;
                    strError = "请求异常";
                    return false;
                }
                string code = (string)r["code"];
                string defCode = (string)r["defCode"];
                if (code == "00000" && defCode == "000000")
                {
                    JObject j = JObject.Parse((string)DecryptAes((string)r["data"], _key, false));
                    _token = (string)j["X-AUTH-TOKEN"];
                    _openId = (string)j["openId"];
                    _indexId = (string)j["indexId"];
                    AccountStatus = (string)j["graYID"];
                    AddHeader("X-AUTH-TOKEN", _token);
                    AddHeader("indexId", _indexId);
                    AddHeader("openId", _openId);
                    string g = j["expiredMSG"] == null ? "-1" : j["expiredMSG"].ToString();
                    if (AccountStatus == "1")
                    {
                        strError = "您已登录，请重新登录";
                        return false;
                    }
                    SetExpiredMsg(GetGlobalStatic(), g);
                    return true;
                }
                else
                {
                    strError = (string)r["sysDesc"];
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
                JObject w = new JObject();
                w.Add(new JProperty("deviceno", activateCode));
                w.Add(new JProperty("userName", userID));
                RemoveHeader("X-AUTH-TOKEN");
                AddHeader("stamp", GetPhoneModel());
                AddHeader("deviceType", "logShowDevice");
                AddHeader("deviceno", activateCode);
                AddHeader("userName", userID);
                AddHeader("appClientToken", "APP_CLIENT_TOKEN_PLACEHOLDER");
                JObject r = SendRequestWithFallback(GetURL("hbcommon") + "/" + "ydClient/activate_nologin", w);
                if (r == null)
                {
                    strError = "请求异常";
                    return false;
                }
                if ("00000" == (string)r["code"] && "000000" == (string)r["defCode"])
                {
                    return true;
                }
                else
                {
                    strError = (string)r["sysDesc"];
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
                JObject w = new JObject();
                w.Add(new JProperty("deviceno", activateCode));
                w.Add(new JProperty("userName", userID));
                w.Add(new JProperty("accessMode", 14));
                RemoveHeader("X-AUTH-TOKEN");
                RemoveHeader("indexId");
                RemoveHeader("openId");
                AddHeader("stamp", GetPhoneModel());
                AddHeader("deviceType", "logShowDevice");
                AddHeader("deviceno", activateCode);
                AddHeader("userName", userID);
                AddHeader("appClientToken", "APP_CLIENT_TOKEN_PLACEHOLDER");
                JObject r = SendRequestWithFallback(GetURL("hbcommon") + "/" + "ydClient/login", w);
                if (r == null)
                {
                    netErr = true;
                    strError = "请求异常";
                    return false;
                }
                code = (string)r["code"];
                if ("00000" == code && "000000" == (string)r["defCode"])
                {
                    JObject j = JObject.Parse((string)DecryptAes((string)r["data"], _key, false));
                    _token = (string)j["X-AUTH-TOKEN"];
                    _openId = (string)j["openId"];
                    _indexId = (string)j["indexId"];
                    AccountStatus = (string)j["graYID"];
                    DefaultTerminalId = (string)j["iaConID"];
                    AddHeader("X-AUTH-TOKEN", _token);
                    AddHeader("indexId", _indexId);
                    AddHeader("openId", _openId);
                    string g = j["expiredMSG"] == null ? "-1" : j["expiredMSG"].ToString();
                    if (AccountStatus == "1")
                    {
                        strError = "您已登录，请重新登录";
                        return false;
                    }
                    SetPorExp((string)j["serviceExpiredDays"]);
                    SetExpiredMsg(GetGlobalStatic(), g);
                    object lGlobal = GetGlobalStatic();
                    string lServicePassword = (string)j["updateServicePassword"];
                    ServicePassword = lServicePassword;
                    SetServicePassword(lGlobal, lServicePassword);
                    object lGlobalValidate = GetGlobalStatic();
                    string lValidate = (string)j["passwordValidate"];
                    PasswordValidate = lValidate;
                    SetPasswordValidate(lGlobalValidate, lValidate);
                    object lGlobalSetting = GetGlobalStatic();
                    object lConfig = GetGlobalStatic();
                    string lTerminalSetting = (string)j["terminalSetting"];
                    SetTerminalSetting(lConfig, lTerminalSetting);
                    SetTerminalSetting(lGlobalSetting, lTerminalSetting);
                    IsRefreshToken = true;
                    return true;
                }
                code = (string)r["ifcode"];
                if (string.IsNullOrEmpty(code))
                {
                    code = (string)r["code"];
                }
                strError = (string)r["sysDesc"];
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
