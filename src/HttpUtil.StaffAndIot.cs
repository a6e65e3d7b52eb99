/*
 * Each public method wraps one call to the backend through SendAuthenticatedRequest, and all of
 * them follow the same path. It builds a JObject of parameters from the instance fields _indexId
 * and _openId and from Public.OpId. It treats a null response or any result code other than 1 as
 * failure, logging the message and returning null (or false). Otherwise it decrypts the KeyData
 * field with AES using _key and logs the plaintext. The employee and terminal lists take a
 * merchant number and return a JArray; the IoT calls take no merchant and return the parsed
 * object, except the device-list update, which returns only a success flag.
 */
using System;
using Newtonsoft.Json.Linq;
using LogFileHelper;
using GlobalParams.HttpHelper;
using M_Model.GlobalParams;

namespace GlobalParams
{
    /// <summary>
    /// http请求功能类
    /// </summary>
    public partial class HttpUtil : HttpUtilBase
    {
        /// <summary>
        /// 获取商户员工列表
        /// </summary>
        public JArray GetEmployeeList(string merNo)
        {
            // msg is filled as an out value by SendAuthenticatedRequest; on failure it is kept if
            // non-empty and only replaced by the response's result message when empty.
            string msg = "";
            JObject paraMer = new JObject();

            // The request key is a list, so the single merchant number is wrapped in a one-element
            // array.
            JArray paraMerList = new JArray
            {
                merNo
            };

            paraMer.Add(new JProperty(GlobalParams.ParamName.KeyMerNoList, paraMerList));
            paraMer.Add(new JProperty(GlobalParams.ParamName.KeyIndexId, _indexId));

            // A null response returns null silently here, whereas the IoT methods below log a "no
            // response" line first.
            JObject jobjRex = this.SendAuthenticatedRequest(GlobalParams.Url.GetEmployeeList, paraMer, out msg);
            if (jobjRex == null)
            {
                return null;
            }

            // Only result code 1 counts as success; every other code is logged with its message
            // and yields null.
            if ((int)jobjRex[ParamName.KeyResultCode] != 1)
            {
                if (string.IsNullOrEmpty(msg))
                {
                    msg = (string)jobjRex[ParamName.KeyResultMsg];
                }
                LogInfo("获取商户员工列表失败：" + msg, null);
                return null;
            }

            // The payload arrives encrypted in the KeyData field and is decrypted with the
            // instance key _key; the third argument false is passed as given.
            string strRexScrect = (string)DecryptAes((string)jobjRex[GlobalParams.ParamName.KeyData], _key, false);

            // The full decrypted payload is written to the info log before parsing.
            LogInfo(ParamName.KeyDecryptData + strRexScrect, null);

            JArray jArrayReturn;
            try
            {
                // The decrypted payload itself must be the array; if parsing throws or the result
                // is another JSON type, the cast throws and the catch below turns it into null.
                jArrayReturn = (JArray)DeserializeJson(strRexScrect);
            }
            catch (Exception e)
            {
                LogError(ParamName.KeyErrStart, e);
                jArrayReturn = null;
            }

            // A null result covers no response, a non-1 result code and an unparsable payload
            // alike, so callers cannot tell these cases apart.
            return jArrayReturn;
        }

        /// <summary>
        /// 获取商户终端列表
        /// </summary>
        public JArray GetTermialList(string merNo, string userNo)
        {
            string msg = "";
            JObject paraMer = new JObject();

            JArray paraMerList = new JArray
            {
                merNo
            };

            // The user number is sent as a one-element list, matching the merchant list above.
            JArray paraUserNoList = new JArray
            {
                userNo
            };

            paraMer.Add(new JProperty(GlobalParams.ParamName.KeyMerNoList, paraMerList));
            paraMer.Add(new JProperty(GlobalParams.ParamName.KeyUserNoList, paraUserNoList));
            paraMer.Add(new JProperty(GlobalParams.ParamName.KeyIndexId, _indexId));
            // User id and user name are always sent as empty strings.
            paraMer.Add(new JProperty(GlobalParams.ParamName.KeyUserId, ""));
            paraMer.Add(new JProperty(GlobalParams.ParamName.KeyUserName, ""));

            JObject jobjRex = this.SendAuthenticatedRequest(GlobalParams.Url.GetTermialList, paraMer, out msg);
            if (jobjRex == null)
            {
                return null;
            }

            if ((int)jobjRex[ParamName.KeyResultCode] != 1)
            {
                if (string.IsNullOrEmpty(msg))
                {
                    msg = (string)jobjRex[ParamName.KeyResultMsg];
                }
                LogInfo("获取商户终端列表失败：" + msg, null);
                return null;
            }

            // Decryption and logging are the same as in GetEmployeeList; only the shape of the
            // parsed result differs.
            string strRexScrect = (string)DecryptAes((string)jobjRex[GlobalParams.ParamName.KeyData], _key, false);

            LogInfo("获取商户终端列表解密数据：" + strRexScrect, null);

            JArray jArrayReturn;
            try
            {
                // Here the payload is an object and only its KeyTermList property is returned; a
                // missing property gives null without reaching the catch.
                jArrayReturn = (JArray)JObject.Parse(strRexScrect)[ParamName.KeyTermList];
            }
            catch (Exception e)
            {
                LogError(ParamName.KeyErrStart, e);
                jArrayReturn = null;
            }

            return jArrayReturn;
        }

        /// <summary>
        /// 获取物联网状态
        /// </summary>
        public JObject GetIotStatus()
        {
            string msg = "";
            JObject paraIotStatus = new JObject();
            // The IoT requests identify the caller by _openId together with _indexId and
            // Public.OpId, instead of a merchant list.
            paraIotStatus.Add(new JProperty(GlobalParams.ParamName.KeyOpenId, _openId));
            paraIotStatus.Add(new JProperty(GlobalParams.ParamName.KeyIndexId, _indexId));
            paraIotStatus.Add(new JProperty(GlobalParams.ParamName.KeyOpId, Public.OpId));

            JObject jobjRex = this.SendAuthenticatedRequest(GlobalParams.Url.GetIotStatus, paraIotStatus, out msg);
            if (jobjRex == null)
            {
                // Unlike the staff lookups, a missing response is logged before returning null.
                LogInfo("获取物联网状态无响应", null);
                return null;
            }

            if ((int)jobjRex[ParamName.KeyResultCode] != 1)
            {
                if (string.IsNullOrEmpty(msg))
                {
                    msg = (string)jobjRex[ParamName.KeyResultMsg];
                }
                LogInfo("获取物联网状态失败：" + msg, null);
                return null;
            }

            string strRexScrect = (string)DecryptAes((string)jobjRex[GlobalParams.ParamName.KeyData], _key, false);

            LogInfo("获取物联网状态解密数据：" + strRexScrect, null);

            JObject jObjstrRexScrect;
            try
            {
                // The whole decrypted object is returned, so callers read the status fields
                // themselves.
                jObjstrRexScrect = JObject.Parse(strRexScrect);
            }
            catch (Exception e)
            {
                LogError(ParamName.KeyErrStart, e);
                jObjstrRexScrect = null;
            }
            return jObjstrRexScrect;
        }

        /// <summary>
        /// 获取物联网设备列表
        /// </summary>
        public JObject GetIotDeviceList()
        {
            string msg = "";
            JObject paraIotDevice = new JObject();
            // Key_OpId carries the fixed operation name "IOT_IA_GetDeviceList" and is a separate
            // key from KeyOpId, which carries Public.OpId.
            paraIotDevice.Add(new JProperty(GlobalParams.ParamName.Key_OpId, "IOT_IA_GetDeviceList"));
            paraIotDevice.Add(new JProperty(GlobalParams.ParamName.KeyOpenId, _openId));
            paraIotDevice.Add(new JProperty(GlobalParams.ParamName.KeyIndexId, _indexId));
            paraIotDevice.Add(new JProperty(GlobalParams.ParamName.KeyOpId, Public.OpId));

            // This URL is the same one UpdateIotDeviceList posts to; the update request differs by
            // adding the device list under Key_UserNoList.
            JObject jobjRex = this.SendAuthenticatedRequest(GlobalParams.Url.IotDeviceUrl, paraIotDevice, out msg);
            if (jobjRex == null)
            {
                LogInfo("获取物联网设备列表无响应", null);
                return null;
            }

            if ((int)jobjRex[ParamName.KeyResultCode] != 1)
            {
                if (string.IsNullOrEmpty(msg))
                {
                    msg = (string)jobjRex[ParamName.KeyResultMsg];
                }
                LogInfo("获取物联网设备列表失败：" + msg, null);
                return null;
            }

            string strRexScrect = (string)DecryptAes((string)jobjRex[GlobalParams.ParamName.KeyData], _key, false);

            LogInfo("获取物联网设备列表解密数据：" + strRexScrect, null);

            JObject jObjstrRexScrect;
            try
            {
                jObjstrRexScrect = JObject.Parse(strRexScrect);
            }
            catch (Exception e)
            {
                LogError(ParamName.KeyErrStart, e);
                jObjstrRexScrect = null;
            }
            return jObjstrRexScrect;
        }

        /// <summary>
        /// 更新物联网状态
        /// </summary>
        public JObject UpdateIotStatus(bool open)
        {
            string msg = "";
            JObject paraIotStatus = new JObject();
            // The same fixed operation name as the device-list request is sent, but to the
            // UpdateIotStatus URL.
            paraIotStatus.Add(new JProperty(GlobalParams.ParamName.Key_OpId, "IOT_IA_GetDeviceList"));
            paraIotStatus.Add(new JProperty(GlobalParams.ParamName.KeyOpenId, _openId));
            paraIotStatus.Add(new JProperty(GlobalParams.ParamName.KeyIndexId, _indexId));
            paraIotStatus.Add(new JProperty(GlobalParams.ParamName.KeyOpId, Public.OpId));
            // The boolean selects one of two ParamValue constants: true sends ValueIotOpenStatus
            // and false sends ValueIotCloseStatus.
            paraIotStatus.Add(new JProperty(GlobalParams.ParamName.KeyType, open ? ParamValue.ValueIotOpenStatus : ParamValue.ValueIotCloseStatus));

            JObject jobjRex = this.SendAuthenticatedRequest(GlobalParams.Url.UpdateIotStatus, paraIotStatus, out msg);
            if (jobjRex == null)
            {
                LogInfo("更新物联网状态无响应", null);
                return null;
            }

            if ((int)jobjRex[ParamName.KeyResultCode] != 1)
            {
                if (string.IsNullOrEmpty(msg))
                {
                    msg = (string)jobjRex[ParamName.KeyResultMsg];
                }
                LogInfo("更新物联网状态失败：" + msg, null);
                return null;
            }

            string strRexScrect = (string)DecryptAes((string)jobjRex[GlobalParams.ParamName.KeyData], _key, false);

            LogInfo("更新物联网状态解密数据：" + strRexScrect, null);

            JObject jObjstrRexScrect;
            try
            {
                // A successful update still returns the decrypted response object, or null if it
                // cannot be parsed as a JSON object.
                jObjstrRexScrect = JObject.Parse(strRexScrect);
            }
            catch (Exception e)
            {
                LogError(ParamName.KeyErrStart, e);
                jObjstrRexScrect = null;
            }
            return jObjstrRexScrect;
        }

        /// <summary>
        /// 更新物联网设备列表
        /// </summary>
        public bool UpdateIotDeviceList(JArray deviceList)
        {
            string msg = "";
            JObject paraIotDevice = new JObject();
            paraIotDevice.Add(new JProperty(GlobalParams.ParamName.KeyOpenId, _openId));
            paraIotDevice.Add(new JProperty(GlobalParams.ParamName.KeyIndexId, _indexId));
            paraIotDevice.Add(new JProperty(GlobalParams.ParamName.KeyOpId, Public.OpId));
            paraIotDevice.Add(new JProperty(GlobalParams.ParamName.Key_OpId, "IOT_IA_GetDeviceList"));
            // The caller's device array is attached as given under Key_UserNoList; it is neither
            // validated nor copied here.
            paraIotDevice.Add(new JProperty(GlobalParams.ParamName.Key_UserNoList, deviceList));

            JObject jobjRex = this.SendAuthenticatedRequest(GlobalParams.Url.IotDeviceUrl, paraIotDevice, out msg);
            if (jobjRex == null)
            {
                LogInfo("更新物联网设备列表无响应", null);
                // This method reports failure as false instead of null, because it returns only a
                // success flag.
                return false;
            }

            if ((int)jobjRex[ParamName.KeyResultCode] != 1)
            {
                if (string.IsNullOrEmpty(msg))
                {
                    msg = (string)jobjRex[ParamName.KeyResultMsg];
                }
                LogInfo("更新物联网设备列表失败：" + msg, null);
                return false;
            }

            // The decrypted text goes only to the log; the outcome rests solely on the result code
            // check above.
            string strRexScrect = (string)DecryptAes((string)jobjRex[GlobalParams.ParamName.KeyData], _key, false);

            LogInfo("更新物联网设备列表解密数据：" + strRexScrect, null);

            // Reaching this point means result code 1 was received, regardless of the decrypted
            // content.
            return true;
        }
    }
}
