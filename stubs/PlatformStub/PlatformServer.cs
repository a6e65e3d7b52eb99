// Stand-in for the payment platform that GlobalParams' HttpUtil talks to (see Program.cs); the real one cannot be had here.
// It speaks the protocol for real: an RSA envelope opens an AES session, request and reply bodies are AES under the
// session key, and every answer comes from the request, the data file platform-data.json and the state kept here
// (sessions, tokens, orders paid and refunded, handovers, IoT status). Endpoint paths come from HF_configFile.config.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using GlobalParams;
using Hulu;
using M_Model.GlobalParams;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Welbeno;

namespace PlatformStub
{
    public class PlatformServer : IDisposable
    {
        private class Login
        {
            public JObject Account;
            public string MerNo;
            public string TerminalId;
            public string Token;
            public string OpenId;
            public int Seq;
        }

        private class Order
        {
            public string TradeIndex;
            public string PayIndex;
            public decimal Amount;
            public decimal Refunded;
            public string Status;
            public DateTime Time;
            public string TerminalId;
            public string MerNo;
            public string OperatorName;
            public List<Refund> Refunds = new List<Refund>();
        }

        private class Refund
        {
            public string RefundNo;
            public decimal Amount;
            public DateTime Time;
        }

        private class Call
        {
            public JObject Body;
            public Login Login;
            public string Key;

            public string Enc(JToken data)
            {
                return EncryptHelper.AESEncrypt(data.ToString(Formatting.None), Key);
            }
        }

        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        private readonly object _lock = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dir;
        private readonly JObject _data;
        private readonly JObject _paths;
        private readonly string _privateKey;
        private readonly Dictionary<string, Func<Call, JObject>> _routes = new Dictionary<string, Func<Call, JObject>>();
        private readonly HashSet<string> _loginRoutes = new HashSet<string>();
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, Login> _tokens = new Dictionary<string, Login>();
        private readonly Dictionary<string, Login> _openIds = new Dictionary<string, Login>();
        private readonly HashSet<string> _expiredOpenIds = new HashSet<string>();
        private readonly HashSet<string> _activated = new HashSet<string>();
        private readonly List<Order> _orders = new List<Order>();
        private readonly List<JObject> _handovers = new List<JObject>();
        private readonly Dictionary<string, DateTime> _lastHandover = new Dictionary<string, DateTime>();
        private string _iotStatus = ParamValue.ValueIotCloseStatus;
        private JArray _iotDevices;
        private int _seq;
        private bool _dropContent;

        public PlatformServer(string dir)
        {
            _dir = dir;
            _data = JObject.Parse(File.ReadAllText(Path.Combine(dir, "platform-data.json")));
            _paths = JObject.Parse(File.ReadAllText(Path.Combine(dir, ConfigHelper.ConfigFile)));
            _privateKey = File.ReadAllText(Path.Combine(dir, "platform-private.key"));
            _iotDevices = (JArray)_data["iotDevices"];

            string hbcommon = (string)_paths["hbcommon"];
            Route(hbcommon + "/ydClient/login", DoLogin, true);
            Route(hbcommon + "/ydClient/activate_nologin", Activate, true);
            Route(P("LoginByOpenId"), LoginByOpenId, true);
            Route(P("MngOrderList"), OrderList);
            Route(P("CustGroupUriR003"), RoleList);
            Route(P("CustGroupUriR004"), StoreList);
            Route(P("LoginByRole"), RoleLogin);
            Route(P("PayUrl"), Pay);
            Route(P("RefundUrl"), RefundOrder);
            Route(P("G_OrderProcess"), OrderDetail);
            Route(P("GetVersionInfo"), c => OkHF(c, _data["version"]));
            Route(P("QueryMaterialInfo"), c => OkHF(c, _data["materials"]));
            Route(P("SumStatic"), SumStatic);
            Route("provider/store/swap_pre/query", c => WithTerminal(c, t => Ok6(c, Pending(t))));
            Route("provider/store/swap_save", c => WithTerminal(c, t => Ok6(c, SaveHandover(c.Login, new[] { t }, false))));
            Route("provider/store/swap_query", HandoverList);
            Route("provider/store/swap_detail", c => FindHandover(c, false));
            Route("order/getPayRecordForPrint", PayRecords);
            Route("provider/shop/shop_prudect_list", GoodsList);
            Route("", c => Ok6(c, new JArray(_data["projects"].Where(p => (string)p["merNo"] == c.Login.MerNo))));
            Route(P("ChaoJiJiaoJieBanPre2Api"), c => WithTerminals(c, ts => Ok8(c, SuperPending(ts))));
            Route(P("ChaoJiJiaoJieBanSaveApi"), c => WithTerminals(c, ts => Ok8(c, SaveHandover(c.Login, ts, true))));
            Route(P("ChaoJiJiaoJieBanLieBiaoApi"), SuperHandoverList);
            Route(P("ChaoJiJiaoJieBanLieBiaoXiangQingApi"), c => FindHandover(c, true));
            Route(P("ChaoJiJJBUserListApi"), c => Ok8(c, new JArray(Rows("employees", c.Login.MerNo))));
            Route(P("ChaoJiJJBDeviceListApi"), c => Ok8(c, new JArray(_data["terminals"].Where(t => (string)t["userNo"] == (string)c.Body["userInnerId"]))));
            Route(P("GetEmployeeList"), EmployeeList);
            Route(P("GetTermialList"), TerminalList);
            Route(P("GetIotStatus"), c => Ok7(c, IotStatus()));
            Route(P("UpdateIotStatus"), UpdateIotStatus);
            Route(P("IotDeviceUrl"), IotDevices);
        }

        public void Start(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = _listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Handle(context));
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        #region 供测试模拟过期与残缺应答

        /// <summary>所有会话失效，下一请求得到“验权失败:会话ID无效;”</summary>
        public void ExpireSessions()
        {
            lock (_lock) _sessions.Clear();
        }

        /// <summary>所有登录令牌失效，下一请求得到“TokenExpired”</summary>
        public void ExpireTokens()
        {
            lock (_lock) _tokens.Clear();
        }

        /// <summary>所有 openId 失效，下一请求得到“openId已失效”</summary>
        public void ExpireOpenIds()
        {
            lock (_lock) _expiredOpenIds.UnionWith(_openIds.Keys);
        }

        /// <summary>下一笔带 content 的应答照常入账，但不带 content</summary>
        public void DropNextContent()
        {
            lock (_lock) _dropContent = true;
        }

        #endregion

        #region 传输与会话

        private void Route(string path, Func<Call, JObject> handler, bool login = false)
        {
            _routes[path] = handler;
            if (login)
            {
                _loginRoutes.Add(path);
            }
        }

        private string P(string key)
        {
            return (string)_paths[key];
        }

        private void Handle(HttpListenerContext context)
        {
            string reply;
            try
            {
                string path = context.Request.Url.AbsolutePath.Trim('/');
                if (context.Request.HttpMethod == "GET")
                {
                    ServeFile(context, path);
                    return;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (_lock)
                {
                    reply = Dispatch(path, JObject.Parse(body), context.Request.Headers).ToString(Formatting.None);
                }
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                reply = ex.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "application/json;charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// GET /files/NAME 下载数据目录中的文件
        /// </summary>
        private void ServeFile(HttpListenerContext context, string path)
        {
            string name = path.StartsWith("files/") ? path.Substring(6) : "";
            string file = Path.Combine(_dir, name);
            if (name.Length == 0 || name.Contains("/") || name.Contains("..") || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            byte[] bytes = File.ReadAllBytes(file);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JObject Dispatch(string path, JObject body, NameValueCollection headers)
        {
            if (path == P("SessionKey"))
            {
                return OpenSession(body);
            }
            Func<Call, JObject> handler;
            if (!_routes.TryGetValue(path, out handler))
            {
                throw new InvalidOperationException("unknown endpoint: /" + path);
            }
            string key;
            if (!_sessions.TryGetValue((string)body["sessionId"] ?? "", out key))
            {
                return new JObject { ["errorDesc"] = "验权失败:会话ID无效;" };
            }
            Call call = new Call { Key = key, Body = JObject.Parse(EncryptHelper.AESDecrypt((string)body["data"], key)) };
            if (!_loginRoutes.Contains(path))
            {
                if (_expiredOpenIds.Contains(headers["openId"] ?? ""))
                {
                    return new JObject { ["errorDesc"] = "openId已失效" };
                }
                // 多个头部带令牌时，以最近签发的有效令牌为准
                call.Login = new[] { "Authorization", "X-AUTH-TOKEN", "token" }
                    .Select(h => headers[h]).Where(t => t != null && _tokens.ContainsKey(t))
                    .Select(t => _tokens[t]).OrderByDescending(l => l.Seq).FirstOrDefault();
                if (call.Login == null)
                {
                    return new JObject { ["errorDesc"] = "TokenExpired" };
                }
            }
            JObject reply = handler(call);
            if (_dropContent && reply.Remove("content"))
            {
                _dropContent = false;
            }
            return reply;
        }

        /// <summary>
        /// 用私钥打开客户端的 16 位标识，会话密钥为客户端标识前 8 位加服务端标识后 8 位
        /// </summary>
        private JObject OpenSession(JObject body)
        {
            string clientFlag;
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(_privateKey);
                    clientFlag = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String((string)body["encryptData"]), false));
                }
            }
            catch (CryptographicException)
            {
                return new JObject { ["cmdStatus"] = "fail", ["info"] = new JObject() };
            }
            string serverFlag = PublicHelper.GetRandomChar(16);
            string sessionId = Guid.NewGuid().ToString("N");
            _sessions[sessionId] = clientFlag.Substring(0, 8) + serverFlag.Substring(8, 8);
            return new JObject
            {
                ["cmdStatus"] = "success",
                ["info"] = new JObject { ["sessionID"] = sessionId, ["sessionData"] = EncryptHelper.AESEncrypt(serverFlag, clientFlag) }
            };
        }

        private Login NewLogin(JObject account, string merNo, string terminalId)
        {
            Login login = new Login
            {
                Account = account,
                MerNo = merNo,
                TerminalId = terminalId,
                Token = Guid.NewGuid().ToString("N"),
                OpenId = "o" + Guid.NewGuid().ToString("N"),
                Seq = ++_seq
            };
            _tokens[login.Token] = login;
            _openIds[login.OpenId] = login;
            return login;
        }

        private string NextNo(string prefix)
        {
            return prefix + DateTime.Now.ToString("yyyyMMddHHmmss") + (++_seq).ToString("D4");
        }

        #endregion

        #region 登录

        private JObject Account(string loginName)
        {
            return _data["accounts"].Cast<JObject>().FirstOrDefault(a => (string)a["loginName"] == loginName);
        }

        private static JObject LoginFail(string code, string message)
        {
            return new JObject { ["code"] = code, ["defCode"] = code + "0", ["ifcode"] = code, ["sysDesc"] = message };
        }

        /// <summary>
        /// accessMode 15 为账号密码登录，14 为激活码登录
        /// </summary>
        private JObject DoLogin(Call c)
        {
            JObject reply = new JObject();
            Login login;
            if ((int)c.Body["accessMode"] == 14)
            {
                JObject activation = _data["activations"].Cast<JObject>().FirstOrDefault(a =>
                    (string)a["code"] == (string)c.Body["deviceno"] && (string)a["userName"] == (string)c.Body["userName"]);
                if (activation == null)
                {
                    return LoginFail("20001", "激活码无效");
                }
                if (!_activated.Contains((string)activation["code"]))
                {
                    return LoginFail("20002", "设备未激活，请先激活");
                }
                JObject account = Account((string)activation["userName"]);
                login = NewLogin(account, (string)account["merNo"], (string)activation["terminalId"]);
                reply["iaConID"] = login.TerminalId;
                foreach (string name in new[] { "serviceExpiredDays", "updateServicePassword", "passwordValidate", "terminalSetting" })
                {
                    reply[name] = activation[name];
                }
            }
            else
            {
                JObject account = Account((string)c.Body["loginName"]);
                if (account == null || EncryptHelper.Md5Hex((string)account["password"]) != (string)c.Body["userPassword"])
                {
                    return LoginFail("10001", "用户名或密码错误");
                }
                login = NewLogin(account, (string)account["merNo"], (string)account["terminalId"]);
            }
            reply["X-AUTH-TOKEN"] = login.Token;
            reply["openId"] = login.OpenId;
            reply["indexId"] = login.Account["userInnerId"];
            reply["graYID"] = "0";
            reply["expiredMSG"] = login.Account["expiredMSG"];
            return new JObject { ["code"] = "00000", ["defCode"] = "000000", ["sysDesc"] = "", ["data"] = c.Enc(reply) };
        }

        private JObject Activate(Call c)
        {
            JObject activation = _data["activations"].Cast<JObject>().FirstOrDefault(a =>
                (string)a["code"] == (string)c.Body["deviceno"] && (string)a["userName"] == (string)c.Body["userName"]);
            if (activation == null)
            {
                return LoginFail("20001", "激活码无效");
            }
            _activated.Add((string)activation["code"]);
            return new JObject { ["code"] = "00000", ["defCode"] = "000000", ["sysDesc"] = "激活成功" };
        }

        private JObject LoginByOpenId(Call c)
        {
            Login old;
            if (!_openIds.TryGetValue((string)c.Body[HFUploadInfo.object_id] ?? "", out old))
            {
                return FailHF("openId无效");
            }
            Login login = NewLogin(old.Account, old.MerNo, old.TerminalId);
            return OkHF(c, new JObject
            {
                [HFUploadInfo.token] = login.Token,
                [HFUploadInfo.object_id] = login.OpenId,
                [HFUploadInfo.INDEXS_ID] = login.Account["userInnerId"],
                [HFUploadInfo.data] = string.IsNullOrEmpty((string)login.Account["phone"]) ? HFUploadInfo.isNotBindPhone : "bound"
            });
        }

        #endregion

        #region 角色与门店

        private JObject RoleList(Call c)
        {
            JArray roles = new JArray(c.Login.Account["roles"].Select(r => new JObject
            {
                ["16756"] = r["roleId"],
                ["roleName"] = r["roleName"],
                ["groupId"] = r["groupId"],
                ["merNo"] = r["merNo"]
            }));
            return OkErr(c, new JObject { ["mercRoleList"] = roles }, "请求参数未经加密");
        }

        private JToken Role(Call c)
        {
            return c.Login.Account["roles"].FirstOrDefault(r => (string)r["roleId"] == (string)c.Body["roleId"]);
        }

        private JObject StoreList(Call c)
        {
            JToken role = Role(c);
            return role == null ? FailErr("角色不存在") : OkErr(c, new JObject { ["storeList"] = role["stores"] }, "");
        }

        private JObject RoleLogin(Call c)
        {
            JToken role = Role(c);
            if (role == null || (string)role["merNo"] != (string)c.Body["merNo"])
            {
                return FailErr("角色不存在");
            }
            Login login = NewLogin(c.Login.Account, (string)role["merNo"], c.Login.TerminalId);
            return OkErr(c, new JObject
            {
                ["token"] = login.Token,
                ["openId"] = login.OpenId,
                ["indexId"] = login.Account["userInnerId"],
                ["roleId"] = role["roleId"],
                ["merNo"] = login.MerNo
            }, "请求参数未经加密");
        }

        #endregion

        #region 支付与退款

        private static decimal Amount(JToken value)
        {
            return decimal.Parse((string)value, CultureInfo.InvariantCulture);
        }

        private JObject Pay(Call c)
        {
            decimal amount = Amount(c.Body["amount"]);
            if (string.IsNullOrWhiteSpace((string)c.Body["authNo"]) || amount <= 0)
            {
                return new JObject { ["result"] = "1", ["errorCode"] = "AYB001", ["errorMsg"] = "付款码或金额有误" };
            }
            Order order = new Order
            {
                TradeIndex = NextNo("P"),
                PayIndex = NextNo("T"),
                Amount = amount,
                Status = "COMPLETE",
                Time = DateTime.Now,
                TerminalId = c.Login.TerminalId,
                MerNo = c.Login.MerNo,
                OperatorName = (string)c.Login.Account["name"]
            };
            _orders.Add(order);
            return new JObject
            {
                ["result"] = "0",
                ["errorCode"] = "AYB000",
                ["content"] = c.Enc(new JObject
                {
                    ["tradeIndex"] = order.TradeIndex,
                    ["payIndex"] = order.PayIndex,
                    ["operatorName"] = order.OperatorName,
                    ["subTradeStatus"] = order.Status,
                    ["ResultCode"] = "AYB000"
                })
            };
        }

        private JObject RefundOrder(Call c)
        {
            Order order = _orders.FirstOrDefault(o => o.TradeIndex == (string)c.Body["tradeIndex"]);
            decimal amount = Amount(c.Body["amount"]);
            string error = order == null ? "订单不存在"
                : amount <= 0 || amount > order.Amount - order.Refunded ? "退款金额超过可退金额" : null;
            if (error != null)
            {
                return new JObject { ["errorCode"] = "AYB002", ["errorMsg"] = error };
            }
            Refund refund = new Refund { RefundNo = NextNo("R"), Amount = amount, Time = DateTime.Now };
            order.Refunds.Add(refund);
            order.Refunded += amount;
            order.Status = order.Refunded == order.Amount ? "ALL_REFUND" : "PART_REFUND";
            return new JObject
            {
                ["errorCode"] = "AYB000",
                ["content"] = c.Enc(new JObject { ["errorMsg"] = "", ["tradeIndex"] = refund.RefundNo, ["ResultCode"] = "AYB000" })
            };
        }

        private static JObject OrderJson(Order o)
        {
            return new JObject
            {
                ["tradeIndex"] = o.TradeIndex,
                ["payIndex"] = o.PayIndex,
                ["amount"] = o.Amount.ToString("f2"),
                ["refundAmount"] = o.Refunded.ToString("f2"),
                ["subTradeStatus"] = o.Status,
                ["payTime"] = o.Time.ToString(TimeFormat),
                ["terminalId"] = o.TerminalId,
                ["operatorName"] = o.OperatorName
            };
        }

        /// <summary>
        /// 订单号查支付，退款单号查退款
        /// </summary>
        private JObject OrderDetail(Call c)
        {
            string no = (string)c.Body[HFUploadInfo.ORDER_NO];
            Order order = _orders.FirstOrDefault(o => o.TradeIndex == no || o.Refunds.Any(r => r.RefundNo == no));
            if (order == null)
            {
                return OkHF(c, new JObject { [HFUploadInfo.data] = HFUploadInfo.noResult, [HFUploadInfo.message] = "订单不存在" });
            }
            Refund refund = order.Refunds.FirstOrDefault(r => r.RefundNo == no) ?? order.Refunds.LastOrDefault();
            return OkHF(c, new JObject
            {
                ["subTradeStatus"] = order.Status,
                ["TransIndex"] = order.TradeIndex == no ? order.PayIndex : refund.RefundNo,
                ["Operator"] = order.OperatorName,
                ["DisAmount"] = "0.00",
                ["MerPaidin"] = (order.Amount - order.Refunded).ToString("f2"),
                ["PayAmount"] = order.Amount.ToString("f2"),
                ["RefundAmount"] = refund == null ? "0.00" : refund.Amount.ToString("f2"),
                ["RefundTime"] = refund == null ? "" : refund.Time.ToString(TimeFormat),
                ["ResultCode"] = "AYB000"
            });
        }

        #endregion

        #region 查询

        private static DateTime Date(JToken value)
        {
            return DateTime.Parse((string)value, CultureInfo.CurrentCulture);
        }

        // The client formats these dates with its DateFormat; any other layout is refused.
        private static DateTime ExactDate(JToken value)
        {
            return DateTime.ParseExact((string)value, TimeFormat, CultureInfo.InvariantCulture);
        }

        private IEnumerable<Order> Orders(Call c, DateTime start, DateTime end)
        {
            return _orders.Where(o => o.MerNo == c.Login.MerNo && o.Time >= start && o.Time <= end);
        }

        private static JObject Totals(IEnumerable<Order> orders)
        {
            return new JObject
            {
                ["orderCount"] = orders.Count(),
                ["payAmount"] = orders.Sum(o => o.Amount).ToString("f2"),
                ["refundAmount"] = orders.Sum(o => o.Refunded).ToString("f2"),
                ["orders"] = new JArray(orders.Select(o => o.TradeIndex))
            };
        }

        private static JArray Page(IEnumerable<JToken> rows, JToken pageNo, JToken pageSize)
        {
            int size = Math.Max(1, (int)pageSize);
            return new JArray(rows.Skip((Math.Max(1, (int)pageNo) - 1) * size).Take(size));
        }

        private JObject OrderList(Call c)
        {
            IEnumerable<Order> orders = Orders(c, ExactDate(c.Body["orderDate_start"]), ExactDate(c.Body["orderDate_end"]));
            if (c.Body["orderStatus"] != null)
            {
                orders = orders.Where(o => c.Body["orderStatus"].Values<string>().Contains(o.Status));
            }
            List<JToken> rows = orders.Select(o => (JToken)OrderJson(o)).ToList();
            return OkErr(c, new JObject
            {
                ["total"] = rows.Count,
                ["list"] = Page(rows, c.Body["pageindex"], c.Body["pagesize"])
            }, "");
        }

        private JObject SumStatic(Call c)
        {
            string[] devices = c.Body[HFUploadInfo.platDeviceNoList].Values<string>().ToArray();
            IEnumerable<Order> orders = Orders(c, ExactDate(c.Body[HFUploadInfo.STARTTIME]), ExactDate(c.Body[HFUploadInfo.ENDTIME]))
                .Where(o => devices.Length == 0 || devices.Contains(o.TerminalId));
            JObject totals = Totals(orders);
            totals.Remove("orders");
            return OkHF(c, totals);
        }

        #endregion

        #region 交接班

        private JObject Pending(string terminalId)
        {
            DateTime start;
            if (!_lastHandover.TryGetValue(terminalId, out start))
            {
                start = DateTime.Today;
            }
            JObject pending = Totals(_orders.Where(o => o.TerminalId == terminalId && o.Time > start));
            pending["terminalInnerId"] = terminalId;
            pending["startTime"] = start.ToString(TimeFormat);
            pending["endTime"] = DateTime.Now.ToString(TimeFormat);
            return pending;
        }

        private JObject SuperPending(IEnumerable<string> terminals)
        {
            JArray list = new JArray(terminals.Select(Pending));
            return new JObject
            {
                ["terminals"] = list,
                ["orderCount"] = list.Sum(t => (int)t["orderCount"]),
                ["payAmount"] = list.Sum(t => Amount(t["payAmount"])).ToString("f2"),
                ["refundAmount"] = list.Sum(t => Amount(t["refundAmount"])).ToString("f2")
            };
        }

        /// <summary>
        /// 保存交接班：记下各终端本次交接的订单，下次从此时算起
        /// </summary>
        private JObject SaveHandover(Login login, string[] terminals, bool super)
        {
            JObject record = super ? SuperPending(terminals) : Pending(terminals[0]);
            record["terminalHandRecordId"] = NextNo("H");
            record["userInnerId"] = login.Account["userInnerId"];
            record["merNo"] = login.MerNo;
            record["super"] = super;
            record["endTime"] = DateTime.Now.ToString(TimeFormat);
            foreach (string terminal in terminals)
            {
                _lastHandover[terminal] = DateTime.Now;
            }
            _handovers.Add(record);
            return record;
        }

        private JObject WithTerminal(Call c, Func<string, JObject> action)
        {
            string terminal = (string)c.Body["terminalInnerId"];
            return string.IsNullOrWhiteSpace(terminal) ? Fail6("终端号不能为空") : action(terminal);
        }

        private JObject WithTerminals(Call c, Func<string[], JObject> action)
        {
            string[] terminals = c.Body["terminalInnerIdList"] != null
                ? c.Body["terminalInnerIdList"].Values<string>().ToArray()
                : new[] { (string)c.Body["indexId"] };
            return terminals.Any(string.IsNullOrWhiteSpace) ? Fail8("终端号不能为空") : action(terminals);
        }

        private IEnumerable<JObject> Handovers(bool super, DateTime start, DateTime end)
        {
            return _handovers.Where(h => (bool)h["super"] == super
                && DateTime.Parse((string)h["endTime"]) >= start && DateTime.Parse((string)h["endTime"]) <= end);
        }

        private JObject HandoverList(Call c)
        {
            string terminal = (string)c.Body["terminalInnerId"];
            List<JObject> rows = Handovers(false, ExactDate(c.Body["startDate"]), ExactDate(c.Body["endDate"]))
                .Where(h => (string)h["merNo"] == c.Login.MerNo && (terminal == null || (string)h["terminalInnerId"] == terminal)).ToList();
            return Ok6(c, new JObject { ["total"] = rows.Count, ["list"] = Page(rows, c.Body["pageNo"], c.Body["pageSize"]) });
        }

        private JObject SuperHandoverList(Call c)
        {
            List<JObject> rows = Handovers(true, ExactDate(c.Body["startTime"]), ExactDate(c.Body["endTime"]))
                .Where(h => (string)h["userInnerId"] == (string)c.Body["userInnerId"]).ToList();
            return Ok8(c, new JObject { ["total"] = rows.Count, ["list"] = Page(rows, c.Body["pageNo"], c.Body["pageSize"]) });
        }

        private JObject FindHandover(Call c, bool super)
        {
            JObject record = _handovers.FirstOrDefault(h => (bool)h["super"] == super
                && (string)h["terminalHandRecordId"] == (string)c.Body["terminalHandRecordId"]);
            if (record == null)
            {
                return super ? Fail8("交接班记录不存在") : Fail6("交接班记录不存在");
            }
            return super ? Ok8(c, record) : Ok6(c, record);
        }

        private JObject PayRecords(Call c)
        {
            string terminal = (string)c.Body["terminalInnerId"];
            IEnumerable<Order> orders = Orders(c, Date(c.Body["startDate"]), Date(c.Body["endDate"])).Where(o => o.TerminalId == terminal);
            return Ok6(c, new JObject { ["records"] = new JArray(orders.Select(OrderJson)) });
        }

        #endregion

        #region 商品、员工、终端与物联网

        private IEnumerable<JToken> Rows(string table, string merNo)
        {
            return _data[table].Where(r => (string)r["merNo"] == merNo);
        }

        private JObject GoodsList(Call c)
        {
            string[] shops = c.Body["shopIds"].Values<string>().ToArray();
            return Ok6(c, new JObject { ["results"] = new JArray(_data["goods"].Where(g => shops.Contains((string)g["shopId"]))) });
        }

        private JObject EmployeeList(Call c)
        {
            string[] merNos = c.Body[ParamName.KeyMerNoList].Values<string>().ToArray();
            List<JToken> rows = merNos.SelectMany(m => Rows("employees", m)).ToList();
            return rows.Count == 0 ? Fail7("商户不存在") : Ok7(c, new JArray(rows));
        }

        private JObject TerminalList(Call c)
        {
            string[] merNos = c.Body[ParamName.KeyMerNoList].Values<string>().ToArray();
            string[] users = c.Body[ParamName.KeyUserNoList].Values<string>().Where(u => !string.IsNullOrEmpty(u)).ToArray();
            if (!merNos.SelectMany(m => Rows("employees", m)).Any())
            {
                return Fail7("商户不存在");
            }
            IEnumerable<JToken> rows = merNos.SelectMany(m => Rows("terminals", m))
                .Where(t => users.Length == 0 || users.Contains((string)t["userNo"]));
            return Ok7(c, new JObject { [ParamName.KeyTermList] = new JArray(rows) });
        }

        private JObject IotStatus()
        {
            return new JObject { ["status"] = _iotStatus, ["open"] = _iotStatus == ParamValue.ValueIotOpenStatus };
        }

        private JObject UpdateIotStatus(Call c)
        {
            string status = (string)c.Body[ParamName.KeyType];
            if (status != ParamValue.ValueIotOpenStatus && status != ParamValue.ValueIotCloseStatus)
            {
                return Fail7("状态值无效");
            }
            _iotStatus = status;
            return Ok7(c, IotStatus());
        }

        /// <summary>
        /// 带设备列表时为更新，否则为查询
        /// </summary>
        private JObject IotDevices(Call c)
        {
            JArray devices = c.Body[ParamName.Key_UserNoList] as JArray;
            if (devices != null)
            {
                _iotDevices = devices;
            }
            return Ok7(c, new JObject { ["devices"] = _iotDevices });
        }

        #endregion

        #region 应答格式

        private static JObject OkErr(Call c, JToken data, string message)
        {
            return new JObject { ["errCode"] = "success", ["errMsg"] = message, ["data"] = c.Enc(data) };
        }

        private static JObject FailErr(string message)
        {
            return new JObject { ["errCode"] = "fail", ["errMsg"] = message };
        }

        private static JObject OkHF(Call c, JToken data)
        {
            return new JObject
            {
                [HFUploadInfo.status] = HFUploadInfo.verifyToken,
                [HFUploadInfo.code] = HFUploadInfo.Success,
                [HFUploadInfo.message] = "",
                [HFUploadInfo.data] = c.Enc(data)
            };
        }

        private static JObject FailHF(string message)
        {
            return new JObject { [HFUploadInfo.status] = "invalid", [HFUploadInfo.code] = "1001", [HFUploadInfo.message] = message };
        }

        private static JObject Ok6(Call c, JToken data)
        {
            return new JObject { ["Status"] = 1, ["Message"] = "", ["Data"] = c.Enc(data) };
        }

        private static JObject Fail6(string message)
        {
            return new JObject { ["Status"] = 0, ["Message"] = message };
        }

        private static JObject Ok7(Call c, JToken data)
        {
            return new JObject { [ParamName.KeyResultCode] = 1, [ParamName.KeyResultMsg] = "", [ParamName.KeyData] = c.Enc(data) };
        }

        private static JObject Fail7(string message)
        {
            return new JObject { [ParamName.KeyResultCode] = 0, [ParamName.KeyResultMsg] = message };
        }

        private static JObject Ok8(Call c, JToken data)
        {
            return new JObject { ["success"] = "true", ["resultCode"] = "0000", ["result"] = c.Enc(data) };
        }

        private static JObject Fail8(string message)
        {
            return new JObject { ["success"] = "false", ["resultCode"] = message };
        }

        #endregion
    }
}
