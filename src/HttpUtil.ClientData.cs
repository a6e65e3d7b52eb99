/*
 * Holds the client's request methods for order allocation progress, the app update check, the
 * material list, the per-device totals and the open-id login. Each method builds a JObject of
 * fields and posts it to BaseUrl.Url plus a path read from HF_configFile.config by key. The
 * reply's code is checked against HFUploadInfo.Success, and its data field is AES-decrypted with
 * _key and parsed as JSON. LoginByOpenId stores the token, open id and index id it receives and
 * adds them as headers. The other requests send these same fields, so calling login first gives
 * them those values. Failures come back as null or false with text in strError, and the server
 * message is used only when the send call left strError empty.
 */
using System;
using Newtonsoft.Json.Linq;
using GlobalParams.HttpHelper;
using M_Model;
using LogFileHelper;


namespace GlobalParams
{
    public partial class HttpUtil : HttpUtilBase
    {
        #region 配货进度接口
        /// <summary>
        /// 查询订单详情(配货进度)
        /// </summary>
        /// <param name="_orderNo">订单号</param>
        /// <param name="isContinueFind">请求失败时为true，服务端返回结果后为false</param>
        /// <param name="strError">错误信息</param>
        /// <returns>json对象</returns>
        public JObject QueryOrderDetails(string _orderNo, out bool isContinueFind, out string strError)
        {
            // Starts true, so a failed send or an unreadable reply tells the caller to ask again.
            // It turns false only when the server answers with a non-success code or the noResult
            // marker.
            isContinueFind = true;
            strError = "";
            JObject jRet = new JObject();
            jRet.Add(HFUploadInfo.object_id, _openId);
            jRet.Add(HFUploadInfo.token, _token);
            jRet.Add(HFUploadInfo.ORDER_NO, _orderNo);
            jRet.Add(HFUploadInfo.app_id, HF_AppID.getAppID());
            jRet.Add(HFUploadInfo.INDEXS_ID, _indexId);
            // SendAuthenticatedRequest may fill strError. On a null reply the method returns null
            // with isContinueFind still true.
            JObject jObj = SendAuthenticatedRequest(BaseUrl.Url + ConfigHelper.Json("HF_configFile.config", "G_OrderProcess"), jRet, out strError);//配货进度
            if (jObj == null)
            {
                return null;
            }
            else
            {
                string _code = jObj[HFUploadInfo.code].ToString();
                if (_code.Equals(HFUploadInfo.Success))
                {
                    if (jObj[HFUploadInfo.data] == null)
                    {
                        return null;
                    }
                    JObject jObjCode;
                    // The outer reply carries an encrypted string in its data field. Decrypted, it
                    // is another JSON object with its own data and message fields, which the check
                    // below reads.
                    string data = (string)DecryptAes(jObj[HFUploadInfo.data].ToString(), _key, false);
                    LogInfo("配货进度返回数据：" + data, null);
                    try
                    {
                        jObjCode = JObject.Parse(data);
                        // The noResult marker in the inner data means the server has nothing more
                        // for this order. Polling stops and its message is passed on, but the
                        // parsed object is still returned rather than null.
                        if (jObjCode[HFUploadInfo.data] != null && jObjCode[HFUploadInfo.data].ToString() == HFUploadInfo.noResult)
                        {
                            isContinueFind = false;
                            strError = jObjCode[HFUploadInfo.message].ToString();
                        }
                        return jObjCode;
                    }
                    catch (Exception ee)
                    {
                        // A parse failure returns null while isContinueFind stays true, so the
                        // caller keeps querying.
                        strError = "输出格式有误！";
                        LogError("QueryOrderDetails ", ee);
                        return null;
                    }
                }
                else
                {
                    // The server rejected the request, so querying stops. An error from the send
                    // call is kept; otherwise the server's message is used.
                    isContinueFind = false;
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = jObj[HFUploadInfo.message].ToString();
                    }
                }
            }
            // Reached only from the non-success branch.
            return null;
        }
        #endregion

        #region HF系统数据查询

        #region App更新接口
        /// <summary>
        /// App更新接口
        /// </summary>
        /// <returns></returns>
        public JObject GetUpdateNew()
        {
            JObject jRet;

            try
            {
                JObject jObject = new JObject();

                jObject.Add(HFUploadInfo.appid, HF_AppID.getAppID());

                jObject.Add(HFUploadInfo.type, DeviceType.getDeviceType());

                // The version sent is the value from ReadStoredKey, alongside the app id and the
                // device type.
                jObject.Add(HFUploadInfo.VERSION, ReadStoredKey());

                jRet = SendAuthenticatedRequest(BaseUrl.Url + ConfigHelper.Json("HF_configFile.config", "GetVersionInfo"), jObject, out string strError); //App更新接口

                // The code field is not checked here: any reply that has a data field is
                // decrypted. Exceptions from the send, the decryption or the parse all land in the
                // catch below and give null, and strError is dropped.
                if (jRet == null || jRet[HFUploadInfo.data] == null)
                {
                    LogError("App_UPDATE接口" + (jRet == null ? null : jRet.ToString()), null);

                    return null;
                }
                else
                {
                    jRet = JObject.Parse((string)DecryptAes(jRet[HFUploadInfo.data].ToString(), _key, false));
                }

            }
            catch (Exception ex)
            {
                LogError("App_UPDATE接口", ex);
                return null;
            }
            return jRet;
        }
        #endregion

        #region 查询物料接口
        /// <summary>
        /// 查询物料接口
        /// </summary>
        /// <returns></returns>
        public JArray queryMaterialList(out string strError)
        {
            // The decrypted reply is expected to be a JSON array, not an object.
            strError = "";

            JObject jObject = new JObject();

            jObject.Add(HFUploadInfo.INDEXS_ID, _indexId);

            jObject.Add(HFUploadInfo.userId, UserName);

            jObject.Add(HFUploadInfo.code, HFUploadInfo.materialCode);

            jObject.Add(HFUploadInfo.app_id, HF_AppID.getAppID());

            JObject jRet = SendAuthenticatedRequest(BaseUrl.Url + ConfigHelper.Json("HF_configFile.config", "QueryMaterialInfo"), jObject, out strError); //查询物料列表



            // A null reply replaces any error text from the send call with the generic
            // request-failed message.
            if (jRet == null)
            {
                strError = "请求失败！";

                return null;
            }
            else if (jRet[HFUploadInfo.code].ToString().Equals(HFUploadInfo.Success))
            {
                string _data = (string)DecryptAes(jRet[HFUploadInfo.data].ToString(), _key, false);

                JArray jsonObj;

                try
                {
                    jsonObj = JArray.Parse(_data);
                }
                catch (Exception ee)
                {
                    strError = "输出格式有误！";

                    LogError("查询物料列表接口", ee);

                    return null;
                }

                return jsonObj;
            }
            else if (string.IsNullOrEmpty(strError))
            {
                strError = jRet[HFUploadInfo.message].ToString();
            }
            return null;

        }
        #endregion

        /// <summary>
        /// 物理机累计统计量接口
        /// </summary>
        /// <param name="dtStart">统计起始时间</param>
        /// <param name="dtEnd">统计结束时间</param>
        /// <param name="strError">错误信息</param>
        /// <returns></returns>
        public JObject SumStatic(DateTime dtStart, DateTime dtEnd, JArray platDeviceNoList, out string strError)
        {
            strError = "";
            JObject jRet = new JObject();
            // Both bounds use DateFormat. The device number list is added as passed, so an empty
            // array is sent as empty.
            jRet.Add(HFUploadInfo.ENDTIME, dtEnd.ToString(DateFormat));
            jRet.Add(HFUploadInfo.STARTTIME, dtStart.ToString(DateFormat));
            jRet.Add(HFUploadInfo.platDeviceNoList, platDeviceNoList);
            jRet.Add(HFUploadInfo.INDEXS_ID, _indexId);
            jRet.Add(HFUploadInfo.app_id, HF_AppID.getAppID());

            JObject jObj = SendAuthenticatedRequest(BaseUrl.Url + ConfigHelper.Json("HF_configFile.config", "SumStatic"), jRet, out strError);//统计量查询接口
            if (jObj != null)
            {
                string status = jObj[HFUploadInfo.status].ToString();
                string code = jObj[HFUploadInfo.code].ToString();
                // Success needs both fields to match: status must equal verifyToken and code must
                // equal Success. Either mismatch goes to the error branch.
                if (string.Equals(status, HFUploadInfo.verifyToken) && code.Equals(HFUploadInfo.Success))
                {
                    string data = (string)DecryptAes(jObj[HFUploadInfo.data].ToString(), _key, false);
                    JObject jsonObj = null;
                    try
                    {
                        jsonObj = JObject.Parse(data);
                    }
                    catch (Exception ee)
                    {
                        strError = "输出格式有误！";
                        LogError("SumStatic", ee);
                        // A parse failure returns null with the format error text.
                        jsonObj = null;
                    }
                    return jsonObj;
                }
                else
                {
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = jObj[HFUploadInfo.message].ToString();
                    }
                    return null;
                }
            }
            // Reached only when no reply came back. Any error from the send call is overwritten.
            strError = "请求失败！";
            return null;
        }
        #endregion

        #region 登录接口
        /// <summary>
        /// 微信账户信息登陆验证
        /// </summary>
        /// <param name="strError">错误信息</param>
        /// <param name="netErr">网络错误</param>
        /// <returns>是否成功</returns>
        public bool LoginByOpenId(out string strError, out bool netErr)
        {
            strError = "";
            netErr = false;
            JObject jRet = new JObject();
            jRet.Add(HFUploadInfo.object_id, _openId);
            // A nonzero login type sends UserName in the VERSION field; type 0 sends the stored
            // key there instead.
            if (GetLoginType(GetGlobalStatic()) != 0)
            {
                jRet.Add(HFUploadInfo.VERSION, UserName);
            }
            else
            {
                jRet.Add(HFUploadInfo.VERSION, ReadStoredKey());
            }
            // Login goes through SendRequestWithFallback, which gives no error text. A null reply
            // is therefore reported through netErr rather than strError.
            JObject jObj = SendRequestWithFallback(BaseUrl.Url + ConfigHelper.Json("HF_configFile.config", "LoginByOpenId"), jRet);//登录接口
            if (jObj != null)
            {
                string status = jObj[HFUploadInfo.status].ToString();
                string code = jObj[HFUploadInfo.code].ToString();
                if (string.Equals(status, HFUploadInfo.verifyToken) && code.Equals(HFUploadInfo.Success))
                {
                    string data = (string)DecryptAes(jObj[HFUploadInfo.data].ToString(), _key, false);
                    try
                    {
                        JObject jsonObj = JObject.Parse(data);
                        // These assignments replace the session values that the other requests
                        // send. The appid header carries _indexId, not the app id.
                        this._token = jsonObj[HFUploadInfo.token].ToString();
                        this._openId = jsonObj[HFUploadInfo.object_id].ToString();
                        this._indexId = jsonObj[HFUploadInfo.INDEXS_ID].ToString();
                        this.AccountStatus = jsonObj[HFUploadInfo.data].ToString();
                        AddHeader(HFUploadInfo.token, _token);
                        AddHeader(HFUploadInfo.appid, _indexId);
                        AddHeader(HFUploadInfo.object_id, _openId);
                        // When the account status is isNotBindPhone, the token, ids and headers
                        // are already updated, yet the method returns false with
                        // HFUploadInfo.strError.
                        if (string.Equals(this.AccountStatus, HFUploadInfo.isNotBindPhone)) //本方法均由验证code已经结束，只需要在这更改状态
                        {
                            strError = HFUploadInfo.strError;
                            return false;
                        }
                    }
                    catch (Exception ee)
                    {
                        strError = "输出格式有误！";
                        LogError("LoginByOpenId", ee);
                        return false;
                    }
                }
                else
                {
                    // On rejection, the field pulled from the reply is passed to TryAutoLogin. Its
                    // success makes the login count as successful, and otherwise its error text or
                    // the server message is returned.
                    string loginInfo = ParseResponseField(jObj);
                    if (TryAutoLogin(loginInfo, out strError))
                    {
                        return true;
                    }
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = jObj[HFUploadInfo.message].ToString();
                    }
                    return false;
                }
            }
            else
            {
                // No reply at all: netErr is set and strError stays empty, so callers tell network
                // trouble apart from a rejected login.
                netErr = true;
                return false;
            }
            // Reached only after a parsed login whose account status is not isNotBindPhone.
            return true;
        }
        #endregion
    }
}
