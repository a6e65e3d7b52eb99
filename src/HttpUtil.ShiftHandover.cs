/*
 * Wraps the platform calls for shift handover (pre-check, save, history list and detail), a
 * payment record report, a goods list and a project list. Each method builds a JSON request body
 * and posts it through SendAuthenticatedRequest to a path under BaseUrl.Url. A reply counts as a
 * success only when IsFail rejects its Status; the encrypted "Data" string is then decrypted with
 * this._key and parsed with Json.NET. Methods with an out strError report failures there and
 * return null, while the two array methods only log them. Instance and global state (_key,
 * _indexId, _openId, _token, DefaultTerminalId, GlobalMemory.ShopNumber, Core.Role_order) must be
 * set before any call.
 */
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using M_Model;


namespace GlobalParams
{
    public partial class HttpUtil : HttpHelper.HttpUtilBase
    {
        /// <summary>
        /// 交接班前
        /// </summary>
        /// <param name="terminalInnerId">终端内码</param>
        /// <param name="strError">错误信息</param>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JObject JiaoJieBanPre(string terminalInnerId, out string strError)
        {
            strError = "";
            Newtonsoft.Json.Linq.JObject jobject = new Newtonsoft.Json.Linq.JObject();
            // A null, empty or whitespace-only id falls back to DefaultTerminalId, so "  " trims
            // to "" and the default is sent; the null test comes first, so Trim is never called on
            // null.
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("terminalInnerId", terminalInnerId == null || terminalInnerId.Trim().Equals("") ? DefaultTerminalId : terminalInnerId));
            // The request body is logged here, before it is sent.
            LogInfo("响应包：" + jobject.ToString(), null);

            // SendAuthenticatedRequest assigns strError through its out parameter, so the empty
            // value set above is replaced by whatever the transport step reports.
            Newtonsoft.Json.Linq.JObject result = this.SendAuthenticatedRequest(BaseUrl.Url + "provider/store/swap_pre/query", jobject, out strError);

            if (result != null)
            {
                // A non-failure Status is what gates decoding; "Data" is only read on this branch,
                // so a failed reply is never decrypted.
                if (!this.IsFail(result.GetValue("Status") + ""))
                {
                    // The payload arrives encoded under "Data" and has to be decrypted
                    // with this._key before it can be parsed as JSON.
                    string data = (string)DecryptAes((string)result.GetValue("Data"), this._key, false);
                    LogInfo("data：" + data, null);
                    Newtonsoft.Json.Linq.JObject jObject;
                    try
                    {
                        // The cast to JObject throws if the decrypted text is a JSON array or a
                        // primitive, and invalid JSON throws while parsing; the catch below turns
                        // either case into a null return with a fixed error text.
                        jObject = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(data);
                    }
                    catch (Exception e)
                    {
                        strError = "response data convert error";
                        LogError("返回错误：", e);
                        jObject = null;
                    }
                    return jObject;
                }
                else
                {
                    // The server's Message is used only when the send step left strError empty, so
                    // an error from that step takes precedence.
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = (string)result.GetValue("Message");
                    }
                    return null;
                }
            }
            else
            {
                // A null reply replaces any error text from the send step with this fixed message.
                strError = "响应包解析失败";
                return null;
            }
        }

         /// <summary>
        /// 交接班保存
        /// </summary>
        /// <param name="terminalInnerId">终端内码</param>
        /// <param name="strError">错误信息</param>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JObject JiaoJieBanSave(string terminalInnerId, out string strError)
        {
            strError = "";
            Newtonsoft.Json.Linq.JObject jobject = new Newtonsoft.Json.Linq.JObject();
            // Uses the same terminal id fallback and reply handling as the pre-check call, but
            // posts to the save endpoint.
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("terminalInnerId", terminalInnerId == null || terminalInnerId.Trim().Equals("") ? DefaultTerminalId : terminalInnerId));
            LogInfo("响应包：" + jobject.ToString(), null);
            Newtonsoft.Json.Linq.JObject result = this.SendAuthenticatedRequest(BaseUrl.Url + "provider/store/swap_save", jobject, out strError);

            if (result != null)
            {
                if (!this.IsFail(result.GetValue("Status") + ""))
                {
                    string data = (string)DecryptAes((string)result.GetValue("Data"), this._key, false);
                    LogInfo("data：" + data, null);
                    Newtonsoft.Json.Linq.JObject jObject;
                    try
                    {
                        jObject = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(data);
                    }
                    catch (Exception e)
                    {
                        strError = "response data convert error";
                        LogError("返回错误：", e);
                        jObject = null;
                    }
                    return jObject;
                }
                else
                {
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = (string)result.GetValue("Message");
                    }
                    return null;
                }
            }
            else
            {
                strError = "响应包解析失败";
                return null;
            }
        }
        /// <summary>
        /// 交接班历史
        /// </summary>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <param name="pageNo">页号</param>
        /// <param name="pageSize">页容</param>
        /// <param name="strError">错误信息</param>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JObject JiaoJieBanLieBiao(DateTime startTime, DateTime endTime, int pageNo, int pageSize, out string strError)
        {
            strError = "";
            Newtonsoft.Json.Linq.JObject jobject = new Newtonsoft.Json.Linq.JObject();
            // The terminal id is added only when Core.Role_order converts to the string "1"; for
            // any other role the request carries no terminalInnerId at all.
            if (Core.Role_order.ToString() == "1")
            {
                jobject.Add(new Newtonsoft.Json.Linq.JProperty("terminalInnerId", DefaultTerminalId));
            }
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("indexId", _indexId));
            // Both dates are formatted with DateFormat, so the server sees only what that format
            // string keeps of each DateTime.
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("startDate", startTime.ToString(DateFormat)));
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("endDate", endTime.ToString(DateFormat)));
            // Page number and size are sent unchanged, with no range check on this side.
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("pageNo", pageNo));
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("pageSize", pageSize));

            
            Newtonsoft.Json.Linq.JObject result = this.SendAuthenticatedRequest(BaseUrl.Url + "provider/store/swap_query", jobject,out strError);

            if (result != null)
            {
                if (!this.IsFail(result.GetValue("Status")+""))
                {
                    // Unlike the other handover calls, this one does not log the decrypted data
                    // before parsing it.
                    string data = (string)DecryptAes((string)result.GetValue("Data"), this._key, false);
                    Newtonsoft.Json.Linq.JObject jObject;
                    try
                    {
                        jObject = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(data);
                    }
                    catch (Exception e)
                    {
                        strError = "response data convert error";
                        LogError("返回错误：", e);
                        jObject = null;
                    }
                    return jObject;
                }
                else
                {
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = (string)result.GetValue("Message");
                    }
                    return null;
                }
            }
            else
            {
                strError = "响应包解析失败";
                return null;
            }
        }

        /// <summary>
        /// 获取交接班历史详情
        /// </summary>
        /// <param name="terminalHandRecordId">交接班id</param>
        /// <param name="strError">错误信息</param>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JObject JiaoJieBanLieBiaoXiangQing(string terminalHandRecordId, out string strError)
        {
            strError = "";
            Newtonsoft.Json.Linq.JObject jobject = new Newtonsoft.Json.Linq.JObject();
            // The record id is sent with no fallback; a null id goes out as a JSON null value.
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("terminalHandRecordId", terminalHandRecordId));
            LogInfo("响应包：" + jobject.ToString(), null);
           
            Newtonsoft.Json.Linq.JObject result = this.SendAuthenticatedRequest(BaseUrl.Url + "provider/store/swap_detail", jobject, out strError);
            if (result != null)
            {
                if (!this.IsFail(result.GetValue("Status")+""))
                {
                    string data = (string)DecryptAes((string)result.GetValue("Data"), this._key, false);
                    LogInfo("data：" + data, null);

                    try
                    {
                        // Returns from inside the try, so a parse or cast failure follows the same
                        // null-and-message path as the other handover calls.
                        return (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(data);
                    }
                    catch (Exception e)
                    {
                        strError = "response data convert error";
                        LogError("返回错误：", e);
                        return null;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = (string)result.GetValue("Message");
                    }
                    return null;
                }
            }
            else
            {
                strError = "响应包解析失败";
                return null;
            }
        }

        /// <summary>
        /// 订单报表
        /// </summary>
        /// <param name="terminalInnerId"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JObject JiaoJieBanLiuShui(string terminalInnerId, string startTime, string endTime, out string strError)
        {
            strError = "";
            Newtonsoft.Json.Linq.JObject jobject = new Newtonsoft.Json.Linq.JObject();
            // Only the terminal id gets the default fallback; the start and end strings below are
            // sent exactly as given, so the caller must format them.
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("terminalInnerId", terminalInnerId == null || terminalInnerId.Trim().Equals("") ? DefaultTerminalId : terminalInnerId));
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("startDate", startTime));
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("endDate", endTime));
            
            // This report goes to an order path instead of the provider/store paths used by the
            // handover calls.
            Newtonsoft.Json.Linq.JObject result = this.SendAuthenticatedRequest(BaseUrl.Url + "order/getPayRecordForPrint", jobject, out strError);            
            if (result != null)
            {
                if (!this.IsFail(result.GetValue("Status")+""))
                {
                    string data = (string)DecryptAes((string)result.GetValue("Data"), this._key, false);
                    LogInfo("data：" + data, null);
                    try
                    {
                        return (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(data);
                    }
                    catch (Exception e)
                    {
                        strError = "response data convert error";
                        LogError("返回错误：", e);
                        return null;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = (string)result.GetValue("Message");
                    }
                    return null;
                }
            }
            else
            {
                strError = "响应包解析失败";
                return null;
            }
        }

        /// <summary>
        /// 获取商品列表
        /// </summary>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JArray GetGoodsList()
        {
            // With no out parameter, strError is a local that only feeds the log line in the
            // failure branch.
            string strError = "";
            Newtonsoft.Json.Linq.JObject jobject = new Newtonsoft.Json.Linq.JObject();
            Newtonsoft.Json.Linq.JArray jarrayShop = new Newtonsoft.Json.Linq.JArray();
            // shopIds is sent as a one-element array holding only the current shop's id; this
            // needs GlobalMemory.ShopNumber to be set before the call.
            jarrayShop.Add(GlobalMemory.ShopNumber);
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("shopIds", jarrayShop));
            // openId, indexId and accessToken are also placed in the body itself, alongside
            // whatever SendAuthenticatedRequest adds.
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("openId", _openId));
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("indexId", _indexId));
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("accessToken", _token));
            Newtonsoft.Json.Linq.JObject result = this.SendAuthenticatedRequest(BaseUrl.Url + "provider/shop/shop_prudect_list", jobject, out strError);
            if (result != null)
            {
                if (!this.IsFail(result.GetValue("Status") + ""))
                {
                    JArray jarray = null;
                    string data = (string)DecryptAes((string)result.GetValue("Data"), this._key, false);
                    LogInfo("data：" + data, null);
                    try
                    {
                        // Only the "results" member of the decrypted object is returned. If that
                        // member is missing, the indexer yields null and the method returns null.
                        // If the decrypted text is not an object, the cast throws and is caught
                        // below.
                        jarray = (Newtonsoft.Json.Linq.JArray)((Newtonsoft.Json.Linq.JObject)(JsonConvert.DeserializeObject(data)))["results"];
                    }
                    catch (Exception e)
                    {
                        // The exception is only logged; jarray stays null, and the caller cannot
                        // tell this apart from an empty or failed reply.
                        LogError("返回错误：", e);
                    }
                    return jarray;
                }
                else
                {
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = (string)result.GetValue("Message");
                    }
                    // Failures from this call go to the error log with no out parameter, so the
                    // error text is logged but not returned to the caller.
                    LogError("错误信息:" + strError, null);
                    return null;
                }
            }
            else
            {
                // A null reply returns null without logging anything here.
                return null;
            }
        }

        /// <summary>
        /// 查询项目列表
        /// </summary>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JArray GetMerList()
        {
            string strError = "";
            Newtonsoft.Json.Linq.JObject jobject = new Newtonsoft.Json.Linq.JObject();
            jobject.Add(new Newtonsoft.Json.Linq.JProperty("indexId", _indexId));
            // An empty path is passed, so this request goes to the platform's base address
            // rather than to a named service.
            Newtonsoft.Json.Linq.JObject result = this.SendAuthenticatedRequest(BaseUrl.Url + "", jobject, out strError);

            if (result != null)
            {
                if (!this.IsFail(result.GetValue("Status")+""))
                {
                    string data = (string)DecryptAes((string)result.GetValue("Data"), this._key, false);
                    LogInfo("data：" + data, null);
                    try
                    {
                        // This call expects the decrypted data to be a top-level JSON array, not
                        // an object, so an object reply fails the cast and returns null.
                        return (Newtonsoft.Json.Linq.JArray)JsonConvert.DeserializeObject(data);
                    }
                    catch (Exception e)
                    {
                        LogError("返回错误：", e);
                        return null;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(strError))
                    {
                        strError = (string)result.GetValue("Message");
                    }
                    LogError("错误信息:" + strError, null);
                    return null;
                }
            }
            else
            {
                // As with the goods list, a null reply gives a silent null return.
                return null;
            }
        }

    }
}
