/*
 * Sends pay and refund requests to a payment service and turns its replies into a PayResult plus
 * out values, and reads back pay and refund status. Pay and RefundMoney build a JObject body from
 * the merchant number, the amount and the partial class's shared _openId, _indexId and _token.
 * They post it through SendAuthenticatedRequest to a URL taken from ContextFactory's context. When
 * the service reports success, the encrypted "content" field is AES-decrypted with _key and parsed
 * as JSON. The query methods get their JSON from QueryOrderDetails instead. All four map status
 * strings through MapSubTradeStatus and ParsePayResult, so the same codes give the same results
 * everywhere.
 */
using Hulu;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using M_Model;
using Welbeno;
using LogFileHelper;

namespace GlobalParams
{
    public partial class HttpUtil : HttpHelper.HttpUtilBase
    {
        #region 支付/退款相关

        /// <summary>
        /// 支付交易
        /// </summary>
        /// <param name="_money">交易金额</param>
        /// <param name="code">授权码或会员码</param>
        /// <param name="goodsDetail">商品明细</param>
        /// <param name="_orderNo">返回订单号</param>
        /// <param name="_errorMessage">交易失败消息</param>
        /// <param name="_subTradeStatus">交易状态</param>
        /// <param name="_transIndex">平台流水号</param>
        /// <param name="operatorName">收银员</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PayResult Pay(string code, decimal _money, List<M_Model.M_Goods> goodsDetail, out string _orderNo, out string _transIndex, out string _errorMessage, out SubTradeStatus _subTradeStatus, out string operatorName)
        {
            // Every out value gets a default first, so a caller reading them after a failed
            // request sees WCXD and empty strings rather than leftover data.
            _subTradeStatus = SubTradeStatus.WCXD;
            _errorMessage = _orderNo = _transIndex = operatorName = "";          
            JObject body = new JObject();
            body.Add(new JProperty("merchantId", GlobalMemory.ShopNumber));
            // The amount is sent as text with two decimals, so 12.5 becomes "12.50".
            body.Add(new JProperty("amount", _money.ToString("f2")));
            body.Add(new JProperty("authNo", code));
            body.Add(new JProperty("notifyAddress", ReadStoredKey()));

            // With a null list no goodsDetail key is sent at all; with a list whose counts are all
            // zero the key is still sent, holding the string "[]".
            if (goodsDetail != null)
            {
                JArray goodsArr = new JArray();
                JObject goods = null;
                foreach (var row in goodsDetail)
                {
                    // Rows with a zero or negative goodsCount are left out of the request.
                    if (row.goodsCount > 0)
                    {
                        goods = new JObject();
                        goods.Add(new JProperty("goodsCode", row.goodsCode));
                        goods.Add(new JProperty("goodsName", row.goodsName));
                        goods.Add(new JProperty("goodsCount", row.goodsCount.ToString()));
                        goods.Add(new JProperty("goodsPrice", row.goodsPrice));
                        goodsArr.Add(goods);
                    }
                }
                // The goods array is stored as a serialized JSON string inside the body, not as a
                // nested array.
                body.Add("goodsDetail", JsonConvert.SerializeObject(goodsArr));
            }
            // The body is logged before openId, tradeIndex and token are added, so those three
            // values do not appear in this log line.
            LogHelper.Log.Warn("商品详情" + JsonConvert.SerializeObject(body));
            body.Add(new JProperty("openId", _openId));
            body.Add(new JProperty("tradeIndex", _indexId));
            body.Add(new JProperty("token", _token));
            AddHeader("openId", _openId);
            //调用支付接口
            var url = ContextFactory.GetContext().GetPayUrl();
            // On a transport or authentication failure ret is null; any message the helper set in
            // _errorMessage is then replaced with a generic one.
            JObject ret = SendAuthenticatedRequest(url, body, out _errorMessage);
            if (ret == null)
            {
                _errorMessage = "接口请求异常";
                return PayResult.WCXD;
            }
            string result = ret["result"].ToStringNew();
            string resultCode = ret["errorCode"].ToStringNew();
            // Both checks must pass: result "0" together with errorCode "AYB000". Any other pair,
            // for example result "0" with another errorCode, takes the else branch and returns E.
            if (result == "0" && resultCode == "AYB000")
            {
                try
                {
                    // Only this success branch decrypts content, so any exception from a malformed
                    // or undecryptable reply lands in the catch below and yields WCXD.
                    string contents = EncryptHelper.AESDecrypt(ret["content"].ToString(), _key, false);
                    LogHelper.Log.Warn("返回的详细数据的json" + contents);
                    JObject arrayJson = JObject.Parse(contents);
                    _orderNo = arrayJson["tradeIndex"].ToStringNew();
                    _transIndex = arrayJson["payIndex"].ToStringNew();
                    operatorName = arrayJson["operatorName"].ToStringNew();
                    string _status = arrayJson["subTradeStatus"].ToStringNew();
                    // The sub-status and the PayResult come from different fields of the decrypted
                    // JSON. A caller can therefore get, say, PAYING together with R or WCXD.
                    _subTradeStatus = MapSubTradeStatus(_status);
                    PayResult _paystatus = ParsePayResult(arrayJson);
                    // errorMsg overwrites the message only when the key is present, so a
                    // successful reply without it leaves whatever SendAuthenticatedRequest put
                    // there.
                    if (arrayJson["errorMsg"] != null)
                    {
                        _errorMessage = arrayJson["errorMsg"].ToStringNew();
                    }
                    return _paystatus;
                }
                catch (Exception ex)
                {
                    LogHelper.Log.Error("支付接口解析错误", ex);
                    _errorMessage = "接口请求异常";
                    return PayResult.WCXD;
                }
            }
            else
            {
                // A message already set by SendAuthenticatedRequest takes priority; the reply's
                // errorMsg is used only when that one is blank.
                if (string.IsNullOrWhiteSpace(_errorMessage))
                {
                    _errorMessage = ret["errorMsg"].ToStringNew();
                }
                return PayResult.E;
            }
        }

        /// <summary>
        /// Matches the service's status text exactly and is case-sensitive. Null, empty, lower-case
        /// or unknown values all map to WCXD, so an unexpected status never throws here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SubTradeStatus MapSubTradeStatus(string status)
        {
            switch (status)
            {
                case "PAYING":
                    return SubTradeStatus.PAYING;
                case "COMPLETE":
                    return SubTradeStatus.COMPLETE;
                case "REFUNDING":
                    return SubTradeStatus.REFUNDING;
                case "ALL_REFUND":
                    return SubTradeStatus.ALL_REFUND;
                case "PART_REFUND":
                    return SubTradeStatus.PART_REFUND;
                case "CLOSE":
                    return SubTradeStatus.CLOSE;
                case "CANCEL":
                    return SubTradeStatus.CANCEL;
                case "FAILED":
                    return SubTradeStatus.FAILED;
                default:
                    return SubTradeStatus.WCXD;
            }
        }

        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="_money">退款金额</param>
        /// <param name="_orderNo">扫呗支付订单号</param>
        /// <param name="pwd">退款密码,可为空</param>
        /// <param name="_refundNo">扫呗退款单号</param> 
        /// <param name="strError">错误消息</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PayResult RefundMoney(decimal _money, string _orderNo, string pwd, out string _refundNo, out string strError)
        {
            strError = "";
            _refundNo = "";
            JObject body = new JObject();
            // UserName is sent as terminalId; unlike Pay, this body carries no goods list and no
            // notifyAddress.
            body.Add("terminalId", UserName);
            body.Add("openId", _openId);
            body.Add("tradeIndex", _orderNo);
            // refundPwd is sent only when a non-blank password is given, and then as the ToMd5
            // result rather than the raw text.
            if (!string.IsNullOrWhiteSpace(pwd))
            {
                body.Add("refundPwd", pwd.ToMd5());
            }
            body.Add("amount", _money.ToString("f2"));
            body.Add(new JProperty("tradeTime", _indexId));
            body.Add("merchantId", GlobalMemory.ShopNumber);
            LogHelper.Log.Warn("开始退款");
            // The log copy is a deep clone with refundPwd removed, so the hashed password is not
            // written to the log while the real body keeps it.
            JObject logBody = (JObject)body.DeepClone();
            logBody.Remove("refundPwd");
            LogHelper.Log.Warn("退款请求参数" + JsonConvert.SerializeObject(logBody));
            // token is added after the log line, so it stays out of the logged parameters.
            body.Add("token", _token);

            //请求后台      
            var url = ContextFactory.GetContext().GetRefundUrl();
            // From here on every return passes through the finally block, so "退款结束" is logged once
            // for each call, whether it succeeds, fails or throws.
            JObject ret = SendAuthenticatedRequest(url, body, out strError);
            // Any exception while reading or decrypting the reply is logged and returns WCXD, as
            // the refund may have gone through. The finally block logs the end of the refund on
            // every path.
            try
            {
                if (ret == null)
                {
                    strError = "接口请求出现异常";
                    return PayResult.WCXD;
                }
                else if (ret["errorCode"].ToStringNew() == "AYB000")
                {
                    // Success here depends only on errorCode "AYB000"; unlike Pay, the "result"
                    // field is not checked.
                    string JsonContent = EncryptHelper.AESDecrypt(ret["content"].ToStringNew(), _key, false);
                    LogHelper.Log.Warn("退款返回结果" + JsonContent);
                    JObject arrayJson = (JObject)JsonConvert.DeserializeObject(JsonContent);
                    // strError is set from errorMsg even on success, so it may hold a message when
                    // the result is S.
                    strError = arrayJson["errorMsg"].ToStringNew();
                    _refundNo = arrayJson["tradeIndex"].ToStringNew();
                    // The refund number comes from the tradeIndex field of the decrypted reply,
                    // and the outcome from its Result or ResultCode.
                    return ParsePayResult(arrayJson);
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(strError))
                    {
                        strError = ret["errorMsg"].ToStringNew();
                    }
                    // The service answered but rejected the refund, so E is returned rather than
                    // WCXD.
                    return PayResult.E;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log.Error("退款接口解析错误", ex);
                strError = "接口请求异常";
                return PayResult.WCXD;
            }
            finally
            {
                LogHelper.Log.Warn("退款结束");
            }
        }

        //设置最新支付状态
        [MethodImpl(MethodImplOptions.NoInlining)]
        private PayResult ParsePayResult(JObject o)
        {
            string state = null;
            PayResult _result;
            // Result is read first and ResultCode is used only when Result is null or blank. For
            // example, {"Result":"","ResultCode":"AYB000"} gives S, while
            // {"Result":"X","ResultCode":"AYB000"} gives WCXD.
            state = o["Result"].ToStringNew();
            if (state.IsNullOrWhiteSpace())
            {
                state = o["ResultCode"].ToStringNew();
            }
            // The codes map as "R" to R, "1" to E and "AYB000" to S; any other value, including a
            // blank one, gives WCXD.
            if (state == "R")
            {
                _result = PayResult.R;
            }
            else if (state == "1")
            {
                _result = PayResult.E;
            }
            else if (state == "AYB000")
            {
                _result = PayResult.S;
            }
            else
            {
                _result = PayResult.WCXD;
            }
            return _result;
        }
        #endregion

        #region 查询接口
        /// <summary>
        /// 退款订单查询
        /// </summary>
        /// <param name="_orderNo">订单号</param>
        /// <param name="transIndex">扫呗退款流水</param>
        /// <param name="_strError"></param>
        /// <param name="tradeTime">交易时间</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PayResult QueryRefundStatus(string _orderNo, out string transIndex, out string _strError, out string tradeTime)
        {
            _strError = transIndex = "";
            // tradeTime starts as the local current time in DateFormat, so a failed query still
            // hands back a time string. It is replaced by RefundTime when details are found.
            tradeTime = DateTime.Now.ToString(DateFormat);
            // The isPayOrder flag is discarded here. When QueryOrderDetails returns null the
            // method returns WCXD, and _strError holds whatever that call set.
            JObject arrayJson = QueryOrderDetails(_orderNo, out bool isPayOrder, out _strError);
            if (arrayJson == null)
            {
                return PayResult.WCXD;
            }
            // These field names start with capitals, unlike the lower-case fields read from the
            // decrypted pay reply.
            tradeTime = arrayJson["RefundTime"].ToStringNew();
            transIndex = arrayJson["TransIndex"].ToStringNew();       
            return ParsePayResult(arrayJson);
        }

        /// <summary>
        /// 查询订单状态
        /// </summary>
        /// <param name="_orderNo">订单号</param>
        /// <param name="transIndex">扫呗支付流水号</param>
        /// <param name="_status">支付状态</param>
        /// <param name="strError">错误消息</param>
        /// <param name="operatorName">操作员工号</param>
        /// <param name="disAmount">优惠金额</param>
        /// <param name="merPaidin">入账商家金额</param>
        /// <param name="payAmount">实付金额</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PayResult QueryOrderStatus(string _orderNo, out string transIndex, out SubTradeStatus _status, out string strError, out string operatorName, out string disAmount, out string merPaidin, out string payAmount)
        {
            _status = SubTradeStatus.WCXD;
            bool isPayOrder = false;
            strError = transIndex = operatorName = disAmount = merPaidin = payAmount = "";
            // strError is reset to empty above and then filled only by QueryOrderDetails. No later
            // step writes it, even when the parsed status is E.
            JObject arrayJson = QueryOrderDetails(_orderNo, out isPayOrder, out strError);
            string _subTradeStatus;
            if (arrayJson == null)
            {               
                return PayResult.WCXD;
            }

            // The sub-status is read from "subTradeStatus" with a lower-case first letter, while
            // the amounts and operator below use capitalised keys.
            _subTradeStatus = arrayJson["subTradeStatus"].ToStringNew();
            _status = MapSubTradeStatus(_subTradeStatus);
            transIndex = arrayJson["TransIndex"].ToStringNew();
            operatorName = arrayJson["Operator"].ToStringNew();
            disAmount = arrayJson["DisAmount"].ToStringNew();
            merPaidin = arrayJson["MerPaidin"].ToStringNew();
            payAmount = arrayJson["PayAmount"].ToStringNew();               
            // The amounts are passed on as the text the service returned, without numeric parsing,
            // so a missing field becomes an empty string rather than zero.
            return ParsePayResult(arrayJson);
        }
        #endregion

    }
}
