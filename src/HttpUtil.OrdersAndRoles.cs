/*
 * Wraps several calls to the order and role services in one pattern: build a JObject request, add
 * session fields and common parameters, send it, check the reply's errCode, then AES-decrypt its
 * "data" with _key and parse the result. GetUserRollListNew stores the role list in RollData.
 * GetStoreNew reads a role from RollData, and ChangeRollLogin refuses to run while RollData is
 * null, so the role list must be loaded first. ChangeRollLogin replaces _token, _openId, _indexId
 * and the matching headers, which later requests such as QueryOrderList send. CallState records
 * which of these steps ran last.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Common;
using Newtonsoft.Json.Linq;

namespace GlobalParams
{
    public partial class HttpUtil : HttpHelper.HttpUtilBase
    {
        /// <summary>
        /// 获取 交易信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JObject QueryOrderList(DateTime dtStart, DateTime dtEnd, int _pageIndex, int _pageSize, out string strError, string _Orderstatus, string _payWay)
        {
            // Returns the decrypted order page for the date range, or null. The failure message is
            // taken from the sender or the server, and in some failure paths strError stays empty.
            JObject postObj = null;
            JArray orderstatusObjArray;

            strError = "";
            postObj = new JObject();
            postObj.Add(LookupString(16210), LookupString(16230));
            postObj.Add("pageindex", _pageIndex);
            postObj.Add("pagesize", _pageSize);
            // Both bounds use DateFormat. dtEnd is sent unchanged, so whether the end date is
            // inclusive is up to the server.
            postObj.Add("orderDate_start", dtStart.ToString(DateFormat));
            postObj.Add("orderDate_end", dtEnd.ToString(DateFormat));

            // One variable is reused for three arrays. Each array is added to postObj before a new
            // one is assigned, so the earlier entries keep their contents.
            orderstatusObjArray = new JArray();
            orderstatusObjArray.Add(GetDefaultQueryValue());
            postObj.Add(LookupString(16312), orderstatusObjArray);

            if (!string.IsNullOrEmpty(_payWay))
            {
                orderstatusObjArray = new JArray();
                // Empty pieces are dropped: "a,,b" gives ["a","b"]. An input of "," passes the
                // IsNullOrEmpty check but splits into nothing, so orderClass is sent as an empty
                // array.
                string[] arrPayWay = _payWay.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < arrPayWay.Length; i++)
                {
                    string pay = arrPayWay[i];
                    orderstatusObjArray.Add(pay);
                }
                postObj.Add("orderClass", orderstatusObjArray);
            }

            orderstatusObjArray = new JArray();
            orderstatusObjArray.Add("success");
            orderstatusObjArray.Add(LookupString(16356));
            postObj.Add(LookupString(16362), orderstatusObjArray);

            if (!string.IsNullOrEmpty(_Orderstatus))
            {
                // Unlike _payWay, this value is not split on commas. The whole string becomes the
                // array's single element.
                postObj.Add("orderStatus", new JArray(_Orderstatus));
            }

            postObj.Add("openId", _openId);
            postObj.Add("indexId", _indexId);
            postObj.Add("token", _token);
            AppendCommonParams(postObj);

            // strError receives the sender's message first. The checks below only replace it when
            // the reply is missing or the message is empty.
            JObject RetObj = SendAuthenticatedRequest(ContextFactory.Default.MngOrderList, postObj, out strError);

            if (RetObj == null)
            {
                strError = "交易流水查询失败";
                return null;
            }
            if (RetObj["errCode"].ToString() != "success")
            {
                if (string.IsNullOrEmpty(strError))
                {
                    strError = RetObj["errMsg"].ToString();
                }
                return null;
            }
            // A success reply without data returns null, leaving strError as the sender set it.
            if (RetObj["data"] == null)
            {
                return null;
            }
            string resultstr = (string)DecryptAes(RetObj["data"].ToString(), _key, false);
            // Only parsing is inside the try, so an exception from DecryptAes reaches the caller.
            // A parse failure is logged and returns null without changing strError.
            try
            {
                return DeserializeJson(resultstr) as JObject;
            }
            catch (Exception err)
            {
                LogInfo("交易流水--反序列化出错", err);
                return null;
            }
        }

        /// <summary>
        /// 获取当前登录超级管理员关联的角色列表
        /// </summary>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JObject GetUserRollListNew(out string strError)
        {
            #region 计时代码
            // The finally block logs the elapsed time on every exit, including returns and
            // exceptions.
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            #endregion
            try
            {
                // RollData is cleared before the request, so a failed call leaves no earlier role
                // list behind. ChangeRollLogin then rejects the switch because RollData is null.
                CallState = 2;
                RollData = null;
                JObject postObj = new JObject();
                strError = "";
                // This request carries custId from ReadStoredKey and the user name as sessionId,
                // and sends no token.
                postObj.Add("custId", ReadStoredKey());
                postObj.Add("sessionId", UserName);
                postObj.Add("openId", _openId);
                postObj.Add("indexId", _indexId);
                AppendCommonParams(postObj);
                JObject ret = SendAuthenticatedRequest(ContextFactory.Default.CustGroupUriR003, postObj, out strError);
                if (ret == null)
                {
                    strError = "服务器处理异常";
                    return null;
                }
                else
                {
                    string errCode = ret["errCode"].ToString();
                    string msg = ret["errMsg"].ToString();
                    // Success needs both errCode "success" and this exact errMsg text. A "success"
                    // code with any other message falls to the error path and returns null.
                    if (errCode.Equals("success") && msg.Equals("请求参数未经加密"))
                    {
                        string data = (string)DecryptAes(ret["data"].ToString(), _key, false);

                        try
                        {
                            JObject retObj = DeserializeJson(data) as JObject;
                            // Cached for GetStoreNew, which reads mercRoleList from it by index.
                            RollData = retObj;
                            return retObj;
                        }
                        catch (Exception err)
                        {
                            strError = "返回对象反序列化异常";
                            LogInfo("GetUserRollListNew 反序列化异常", err);
                            return null;
                        }
                    }
                    // The sender's message wins. The server's errMsg is used only when the sender
                    // left strError empty.
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = ret["errMsg"].ToString();
                    }
                    return null;
                }
            }
            finally
            {
                #region 计时代码

                stopwatch.Stop();
                LogInfo("查询角色列表耗时 " + stopwatch.ElapsedMilliseconds.ToString() + LookupString(14912), null);
                #endregion
            }
        }

        /// <summary>
        /// Fetches the store list for one role in RollData. result is false and message is set on
        /// failure. On success the array is also kept in RollList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JArray GetStoreNew(int index, out bool result, out string message)
        {
            #region 计时代码
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            #endregion
            try
            {
                CallState = 3;
                result = true;
                message = "";
                // index must be a valid position in the mercRoleList loaded by GetUserRollListNew.
                // The role id is read from that entry with a looked-up key.
                JObject role = RollData["mercRoleList"][index] as JObject;
                JObject postObj = new JObject();
                postObj.Add("custId", ReadStoredKey());
                postObj.Add(LookupString(16646), LookupString(16672));
                postObj.Add(LookupString(16690), "");
                postObj.Add(LookupString(16724), "");
                // Paging values are sent as strings from LookupString, not as integers as in
                // QueryOrderList.
                postObj.Add("pageindex", LookupString(4644));
                postObj.Add("pagesize", LookupString(16746));
                postObj.Add("openId", _openId);
                postObj.Add("indexId", _indexId);
                postObj.Add("token", _token);
                postObj.Add("roleId", role[LookupString(16756)].ToString());
                JObject ret = SendAuthenticatedRequest(ContextFactory.Default.CustGroupUriR004, postObj, out message);
                if (ret == null)
                {
                    result = false;
                    message = "服务器处理异常";
                    return null;
                }
                else
                {
                    if (ret["errCode"].ToString().Equals("success"))
                    {
                        string data = (string)DecryptAes(ret["data"].ToString(), _key, false);

                        try
                        {
                            JObject retObj = DeserializeJson(data) as JObject;
                            // A payload that parses to something other than an object is reported
                            // the same way as a parse exception.
                            if (retObj != null)
                            {
                                // If storeList is absent, the cast yields null, so null is
                                // returned and stored with result still true.
                                JArray arr = (JArray)retObj["storeList"];
                                RollList = arr;
                                return arr;
                            }
                            message = "返回对象反序列化异常";
                            result = false;
                            return null;
                        }
                        catch (Exception err)
                        {
                            LogInfo("GetStoreNew 反序列化异常", err);
                            message = "返回对象反序列化异常";
                            result = false;
                            return null;
                        }
                    }
                    // The message falls back in this order: the sender's text, then the server's
                    // errMsg, then a fixed generic text.
                    result = false;
                    if (string.IsNullOrEmpty(message))
                    {
                        message = ret["errMsg"].ToString();
                        if (string.IsNullOrEmpty(message))
                        {
                            message = "服务器处理异常";
                        }
                    }
                    return null;
                }
            }
            finally
            {

                #region 计时代码
                // Runs on every exit, so the log also covers failed calls.
                stopwatch.Stop();
                LogInfo("商户查询耗时 " + stopwatch.ElapsedMilliseconds.ToString() + LookupString(14912), null);
                #endregion
            }
        }

        /// <summary>
        /// 切换角色登录
        /// </summary>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JObject ChangeRollLogin(string _roleId, string _groupId, string _merNo, out string strError, out bool netErr)
        {
            // Logs in again under the given role, group and merchant. netErr is true only when no
            // reply arrives; other failures set only strError.
            strError = "";
            netErr = false;
            if (RollData == null)
            {
                strError = LookupString(16906);
                return null;
            }
            CallState = 4;
            JObject postObj = new JObject();
            postObj.Add("groupId", _groupId);
            postObj.Add("sessionId", UserName);
            postObj.Add("roleId", _roleId);
            postObj.Add("custId", ReadStoredKey());
            postObj.Add("merNo", _merNo);
            AppendCommonParams(postObj);
            // This sender has no error output, so a null reply is the only sign of a transport
            // failure.
            JObject ret = SendRequestWithFallback(ContextFactory.Default.LoginByRole, postObj);
            if (ret == null)
            {
                netErr = true;
                strError = "服务器处理异常";
                return null;
            }
            else
            {
                string msg = ret["errMsg"].ToString();
                string errCode = ret["errCode"].ToString();
                // Uses the same success condition as GetUserRollListNew: errCode "success" plus
                // the exact errMsg text.
                if (msg.Equals("请求参数未经加密") && errCode.Equals("success"))
                {
                    // The pending values are stored before decryption and parsing, so they stay
                    // set even if those steps fail.
                    PendingRoleId = _roleId;
                    PendingGroupId = _groupId;
                    PendingMerNo = _merNo;
                    string data = (string)DecryptAes(ret["data"].ToString(), _key, false);
                    try
                    {
                        JObject retObj = DeserializeJson(data) as JObject;
                        // These replace the session credentials and the default headers below.
                        // Every later request from this instance sends the new role's token,
                        // openId and indexId.
                        _token = retObj["token"].ToString();
                        _openId = retObj["openId"].ToString();
                        _indexId = retObj["indexId"].ToString();
                        AccountStatus = retObj["roleId"].ToString();
                        AddHeader("token", _token);
                        AddHeader(LookupString(15730), _indexId);
                        AddHeader("openId", _openId);
                        // The merchant number from the reply is stored in the registry, or a fixed
                        // default when the reply has no merNo.
                        UIServerHelper.WriteRegistryValue("Main No", retObj["merNo"] == null ? "88888888" : retObj["merNo"].ToString());
                        return retObj;
                    }
                    catch (Exception err)
                    {
                        LogInfo("返回对象反序列化异常", err);
                        strError = "返回对象反序列化异常";
                        return null;
                    }
                }
                // A nested error message is read first. The top-level errMsg, when present,
                // overwrites it, so it takes precedence.
                JToken errDetail = ret[LookupString(15038)];
                if (errDetail != null && errDetail["errMsg"] != null)
                {
                    strError = errDetail["errMsg"].ToString();
                }
                if (ret["errMsg"] != null)
                {
                    strError = ret["errMsg"].ToString();
                }
                return null;
            }
        }

    }
}
