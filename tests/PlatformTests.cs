/*
 * Exercises HttpUtil end to end against the shared PlatformServer: proxies, file downloads,
 * session and token renewal, sign-in refusals, roles, pay and refund, order queries, shift
 * handovers, and the lists the client fetches. Most facts begin with Platform.LoggedIn or
 * Platform.Activated, which act on HttpUtil.Instance, so each fact sets up its own sign-in and
 * does not depend on the order facts run in. Server hooks such as ExpireSessions, ExpireTokens,
 * ExpireOpenIds and DropNextContent change how the server answers next, which exercises the
 * client's recovery paths. Orders made in one fact stay on the server, so the assertions look for
 * their own order numbers or compare before-and-after counts instead of expecting exact totals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using M_Model;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GlobalParams.Tests
{
    public class PlatformTests
    {
        private static readonly DateTime Today = DateTime.Today;
        private static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);
        /// <summary>
        /// xUnit creates a new instance for each fact, so these out-parameter sinks are never
        /// shared between facts.
        /// </summary>
        private string error;
        private bool netErr;

        private string PayOrder(HttpUtil http, decimal amount)
        {
            string orderNo, transIndex, operatorName;
            SubTradeStatus status;
            // The pay code begins with 28, which the default pay-way regexes in SettingsTests map
            // to 002. Passing null for the goods list is accepted.
            Assert.Equal(PayResult.S, http.Pay("280000000000000001", amount, null, out orderNo, out transIndex, out error, out status, out operatorName));
            return orderNo;
        }

        private static string TempFile()
        {
            // GUID-named paths in the temp folder keep downloads from overwriting each other; the
            // files are not deleted afterwards.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void RequestsGoThroughTheProxySet()
        {
            // A new HttpUtil is used here, so the proxy settings never reach HttpUtil.Instance.
            HttpUtil util = new HttpUtil();
            using (RecordingProxy proxy = new RecordingProxy())
            {
                // ProxUrlPort keeps the port as text, which is why it is compared with
                // proxy.Port.ToString().
                util.SetProxy("127.0.0.1", proxy.Port);
                Assert.Equal("127.0.0.1", util.ProxyURL);
                Assert.Equal(proxy.Port.ToString(), util.ProxUrlPort);
                // The .invalid host can never resolve, so a recorded request line proves the
                // download went through the proxy. The proxy's 404 makes DownFile return false.
                Assert.False(util.DownFile("http://platform.invalid/files/a.txt", TempFile()));
                Assert.Equal("GET http://platform.invalid/files/a.txt HTTP/1.1", proxy.RequestLine);
            }
            using (RecordingProxy proxy = new RecordingProxy())
            {
                // SetAutoProxy stores host and port joined as host:port, and downloads still pass
                // through that proxy.
                util.SetAutoProxy("127.0.0.1", proxy.Port);
                Assert.Equal("127.0.0.1:" + proxy.Port, util.AutoProxyURL);
                Assert.False(util.DownFile("http://platform.invalid/files/b.txt", TempFile()));
                Assert.Equal("GET http://platform.invalid/files/b.txt HTTP/1.1", proxy.RequestLine);
            }
        }

        [Fact]
        public void DownloadsSaveWhatThePlatformServes()
        {
            Platform.Server.ToString();
            HttpUtil http = HttpUtil.Instance;
            string path = TempFile();
            Assert.True(http.DownFile(BaseUrl.Url + "files/platform-data.json", path));
            // The saved file must match, text for text, the platform-data.json that sits next to
            // the test binaries.
            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform-data.json")), File.ReadAllText(path));
            Assert.False(http.DownFile(BaseUrl.Url + "files/missing.json", TempFile()));

            var done = new ManualResetEvent(false);
            var results = new List<bool>();
            // The callback receives success, file and message. It keeps only the success flag and
            // wakes the waiting thread.
            Action<bool, string, string> completed = (ok, file, message) => { results.Add(ok); done.Set(); };
            // DownFileAsync returns true once the download starts, even for a missing file; the
            // failure arrives later through the callback.
            Assert.True(http.DownFileAsync(BaseUrl.Url + "files/platform-data.json", TempFile(), null, completed));
            Assert.True(done.WaitOne(10000));
            // Resetting the event makes the next wait block until the second callback, not return
            // at once because of the first.
            done.Reset();
            Assert.True(http.DownFileAsync(BaseUrl.Url + "files/missing.json", TempFile(), null, completed));
            Assert.True(done.WaitOne(10000));
            // The order true, then false, holds because each wait ends before the next download is
            // started.
            Assert.Equal(new[] { true, false }, results);
        }

        [Fact]
        public void ExpiredSessionRenewsTheKeyAndResends()
        {
            HttpUtil http = Platform.LoggedIn();
            // With the server's session key invalidated, the next call is expected to renew the
            // key and resend, so the role list still arrives.
            Platform.Server.ExpireSessions();
            Assert.NotNull(http.GetUserRollListNew(out error));
        }

        [Fact]
        public void SignInAndItsRefusals()
        {
            HttpUtil http = Platform.LoggedIn();
            Assert.True(http.LoginByOpenId(out error, out netErr), error);
            Assert.False(http.Login("cashier01", "wrong", out error, out netErr));
            // A refusal carries the platform's message and leaves netErr false, which tells it
            // apart from a network failure.
            Assert.Equal("用户名或密码错误", error);
            Assert.False(netErr);
            Assert.False(http.Activation("cashier01", "ACT-9999", out error));
            Assert.Equal("激活码无效", error);

            // Activation sign-in fills TerminalSetting, ServiceExpiredDays and PasswordValidate on
            // GlobalStatic.Instance from the platform's reply.
            Platform.Activated();
            Assert.Equal("{\"printer\":\"LPT1\"}", GlobalStatic.Instance.TerminalSetting);
            Assert.Equal("365", GlobalStatic.Instance.ServiceExpiredDays);
            Assert.Equal("1", GlobalStatic.Instance.PasswordValidate);
        }

        [Fact]
        public void ExpiredTokenOrOpenIdLogsInAgainByItself()
        {
            HttpUtil http = Platform.LoggedIn();
            // After the token expires, and then the open id, the client is expected to sign in
            // again on its own and the call still returns roles.
            Platform.Server.ExpireTokens();
            Assert.NotNull(http.GetUserRollListNew(out error));
            Platform.Server.ExpireOpenIds();
            Assert.NotNull(http.GetUserRollListNew(out error));

            // The same recovery is expected after an activation sign-in, where LoginType is 1.
            Platform.Activated();
            Platform.Server.ExpireTokens();
            Assert.NotNull(http.GetUserRollListNew(out error));

            // after a role switch, a login again that is refused keeps its refusal and switches no role
            http = Platform.LoggedIn();
            http.GetUserRollListNew(out error);
            Assert.False(http.Login("cashier01", "wrong", out error, out netErr));
            Assert.NotNull(http.ChangeRollLogin("R02", "G02", "M100002", out error, out netErr));
            Platform.Server.ExpireTokens();
            string orderNo, transIndex, operatorName;
            SubTradeStatus status;
            // After the refused password and then a role switch, an expired token makes Pay's own
            // sign-in fail with the password error, so Pay returns E instead of paying.
            Assert.Equal(PayResult.E, http.Pay("280000000000000001", 1m, null, out orderNo, out transIndex, out error, out status, out operatorName));
            Assert.Equal("用户名或密码错误", error);
        }

        [Fact]
        public void RolesStoresAndRoleLogin()
        {
            // Without any sign-in, ChangeRollLogin returns null and the error holds a platform
            // code rather than readable text.
            Assert.Null(new HttpUtil().ChangeRollLogin("R01", "G01", "M100001", out error, out netErr));
            Assert.Equal("16906", error);

            HttpUtil http = Platform.LoggedIn();
            JObject roles = http.GetUserRollListNew(out error);
            // Role codes come back in the order the server sends them, R01 and then R02.
            Assert.Equal(new[] { "R01", "R02" }, roles["mercRoleList"].Select(r => (string)r["16756"]));
            bool ok;
            Assert.Equal(2, http.GetStoreNew(0, out ok, out error).Count);
            JObject role = http.ChangeRollLogin("R02", "G02", "M100002", out error, out netErr);
            Assert.Equal("M100002", (string)role["merNo"]);
            // A role switch also writes the new merchant number into the current user's registry
            // under Software\GlobalParams, value "Main No".
            Assert.Equal("M100002", Registry.CurrentUser.OpenSubKey(@"Software\GlobalParams").GetValue("Main No"));
            // An unknown role returns null together with the platform's message.
            Assert.Null(http.ChangeRollLogin("R09", "G09", "M100009", out error, out netErr));
            Assert.Equal("角色不存在", error);
        }

        [Fact]
        public void PayAndRefundWithTheirRefusals()
        {
            HttpUtil http = Platform.LoggedIn();
            var goods = new List<M_Goods>
            {
                new M_Goods { goodsCode = "G001", goodsName = "矿泉水", goodsCount = 2, goodsPrice = 2m },
                new M_Goods { goodsCode = "G002", goodsName = "面包", goodsCount = 0, goodsPrice = 6.5m }
            };
            string orderNo, transIndex, operatorName, refundNo;
            SubTradeStatus status;
            Assert.Equal(PayResult.S, http.Pay("280000000000000001", 12.50m, goods, out orderNo, out transIndex, out error, out status, out operatorName));
            Assert.Equal(SubTradeStatus.COMPLETE, status);
            Assert.Equal("王小明", operatorName);
            // An empty pay code is refused with PayResult.E and the platform's message.
            Assert.Equal(PayResult.E, http.Pay("", 1m, null, out orderNo, out transIndex, out error, out status, out operatorName));
            Assert.Equal("付款码或金额有误", error);

            orderNo = PayOrder(http, 12.50m);
            // Refunding 5.00 of 12.50 leaves 7.50 refundable, so the 8.00 refund below goes over
            // that amount and is refused.
            Assert.Equal(PayResult.S, http.RefundMoney(5.00m, orderNo, "", out refundNo, out error));
            // Refund numbers are expected to start with "R".
            Assert.StartsWith("R", refundNo);
            Assert.Equal(PayResult.E, http.RefundMoney(8.00m, orderNo, "123", out refundNo, out error));
            Assert.Equal("退款金额超过可退金额", error);
            Assert.Equal(PayResult.E, http.RefundMoney(1.00m, "P-unknown", "", out refundNo, out error));
            Assert.Equal("订单不存在", error);

            // accepted, but the reply's content is missing: the state is unknown, not failed
            Platform.Server.DropNextContent();
            // DropNextContent strips the body from the next accepted reply, so Pay reports WCXD
            // (outcome unknown) rather than E.
            Assert.Equal(PayResult.WCXD, http.Pay("280000000000000001", 2m, null, out orderNo, out transIndex, out error, out status, out operatorName));
            orderNo = PayOrder(http, 2m);
            Platform.Server.DropNextContent();
            // A refund reply without content is also reported as WCXD rather than E.
            Assert.Equal(PayResult.WCXD, http.RefundMoney(1.00m, orderNo, "", out refundNo, out error));
        }

        [Fact]
        public void OrderQueries()
        {
            HttpUtil http = Platform.LoggedIn();
            string orderNo = PayOrder(http, 12.50m), transIndex, operatorName, disAmount, merPaidin, payAmount, refundNo, tradeTime;
            SubTradeStatus status;
            // payAmount comes back as text with two decimal places.
            Assert.Equal(PayResult.S, http.QueryOrderStatus(orderNo, out transIndex, out status, out error, out operatorName, out disAmount, out merPaidin, out payAmount));
            Assert.Equal(SubTradeStatus.COMPLETE, status);
            Assert.Equal("12.50", payAmount);

            http.RefundMoney(5.00m, orderNo, "", out refundNo, out error);
            http.QueryOrderStatus(orderNo, out transIndex, out status, out error, out operatorName, out disAmount, out merPaidin, out payAmount);
            // After 5.00 of 12.50 is refunded, the status becomes PART_REFUND and merPaidin reads
            // 7.50.
            Assert.Equal(SubTradeStatus.PART_REFUND, status);
            Assert.Equal("7.50", merPaidin);
            Assert.Equal(PayResult.S, http.QueryRefundStatus(refundNo, out transIndex, out error, out tradeTime));
            // QueryRefundStatus returns the refund number through transIndex.
            Assert.Equal(refundNo, transIndex);
            Assert.NotEmpty(tradeTime);

            bool isContinueFind;
            http.QueryOrderDetails("P-unknown", out isContinueFind, out error);
            // An unknown order stops paging (isContinueFind is false) and reports the platform's
            // message.
            Assert.False(isContinueFind);
            Assert.Equal("订单不存在", error);

            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under a day-first culture, the date range must still select today's orders.
            CultureInfo.CurrentCulture = new CultureInfo("en-GB"); // writes the day first
            try
            {
                JObject list = http.QueryOrderList(Today, Tomorrow, 1, 500, out error, "", "");
                Assert.Contains(orderNo, list["list"].Select(o => (string)o["tradeIndex"]));
                // The COMPLETE filter leaves this order out, because the refund above made it
                // PART_REFUND.
                list = http.QueryOrderList(Today, Tomorrow, 1, 500, out error, "COMPLETE", "");
                Assert.DoesNotContain(orderNo, list["list"].Select(o => (string)o["tradeIndex"]));
            }
            finally
            {
                // Restoring the culture in finally keeps a failed assertion from leaving later
                // facts running under en-GB.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ClientData()
        {
            HttpUtil http = Platform.LoggedIn();
            Assert.Equal("2.1.0", (string)http.GetUpdateNew()["version"]);
            Assert.Equal(2, http.queryMaterialList(out error).Count);
            // The count is read before and after one payment. An empty terminal array applies no
            // terminal filter, while T9999 matches nothing and gives 0.
            int before = (int)http.SumStatic(Today, Tomorrow, new JArray(), out error)["orderCount"];
            PayOrder(http, 1m);
            Assert.Equal(before + 1, (int)http.SumStatic(Today, Tomorrow, new JArray(), out error)["orderCount"]);
            Assert.Equal(0, (int)http.SumStatic(Today, Tomorrow, new JArray("T9999"), out error)["orderCount"]);
        }

        [Fact]
        public void ShiftHandover()
        {
            HttpUtil http = Platform.Activated();
            string orderNo = PayOrder(http, 3m);
            JObject pre = http.JiaoJieBanPre("", out error);
            // An activation sign-in ties the session to terminal T0002, and the pre-handover lists
            // that terminal's new order.
            Assert.Equal("T0002", (string)pre["terminalInnerId"]);
            Assert.Contains(orderNo, pre["orders"].Values<string>());
            // Saving the handover empties the pending orders, so the next pre-handover lists none.
            // A blank argument is accepted here, and null below.
            string id = (string)http.JiaoJieBanSave("  ", out error)["terminalHandRecordId"];
            Assert.Empty(http.JiaoJieBanPre(null, out error)["orders"]);
            Assert.Contains(id, http.JiaoJieBanLieBiao(Today, Tomorrow, 1, 500, out error)["list"].Select(h => (string)h["terminalHandRecordId"]));
            Assert.Contains(orderNo, http.JiaoJieBanLieBiaoXiangQing(id, out error)["orders"].Values<string>());
            Assert.Null(http.JiaoJieBanLieBiaoXiangQing("H-unknown", out error));
            Assert.Equal("交接班记录不存在", error);
            // This call takes its range as yyyy-MM-dd HH:mm:ss strings rather than DateTime
            // values.
            JObject flow = http.JiaoJieBanLiuShui("", Today.ToString("yyyy-MM-dd HH:mm:ss"), Tomorrow.ToString("yyyy-MM-dd HH:mm:ss"), out error);
            Assert.Contains(orderNo, flow["records"].Select(r => (string)r["tradeIndex"]));
        }

        [Fact]
        public void SuperShiftHandover()
        {
            HttpUtil http = Platform.Activated();
            string orderNo = PayOrder(http, 4m);
            JObject pre = http.ChaoJiJiaoJieBanPre2(new List<string> { "T0002", "T0003" }, out error);
            // Terminals come back in the requested order: T0002, which took the payment, lists the
            // order, and T0003 lists none.
            Assert.Contains(orderNo, pre["terminals"][0]["orders"].Values<string>());
            Assert.Empty(pre["terminals"][1]["orders"]);
            string id = (string)http.ChaoJiJiaoJieBanSave(null, out error)["terminalHandRecordId"];
            Assert.Contains(id, http.ChaoJiJiaoJieBanLieBiao(Today, Tomorrow, 1, 500, out error)["list"].Select(h => (string)h["terminalHandRecordId"]));
            Assert.Contains(orderNo, http.ChaoJiJiaoJieBanLieBiaoXiangQing(id, out error)["terminals"][0]["orders"].Values<string>());
            Assert.Equal(2, http.ChaoJiJJBUserList(out error).Count);
            // The device list for employee E01 holds T0001 and T0002 in that order.
            Assert.Equal(new[] { "T0001", "T0002" }, http.ChaoJiJJBDeviceList("E01", out error).Select(t => (string)t["terminalId"]));
        }

        [Fact]
        public void GoodsAndProjects()
        {
            HttpUtil http = Platform.LoggedIn();
            // GetGoodsList takes no shop argument and reads GlobalMemory.ShopNumber, so that value
            // is set first.
            GlobalMemory.ShopNumber = "S01";
            Assert.Equal(new[] { "G001", "G002" }, http.GetGoodsList().Select(g => (string)g["goodsCode"]));
            Assert.Equal(2, http.GetMerList().Count);
        }

        [Fact]
        public void StaffAndTerminals()
        {
            HttpUtil http = Platform.LoggedIn();
            Assert.Equal(2, http.GetEmployeeList("M100001").Count);
            Assert.Equal(new[] { "T0001", "T0002" }, http.GetTermialList("M100001", "E01").Select(t => (string)t["terminalId"]));
            // An unknown merchant number gives null, not an empty list.
            Assert.Null(http.GetEmployeeList("M999999"));
        }

        [Fact]
        public void IotStatusAndDevices()
        {
            HttpUtil http = Platform.LoggedIn();
            // Turning IoT status on returns "1", which a read then confirms; turning it off reads
            // back "0".
            Assert.Equal("1", (string)http.UpdateIotStatus(true)["status"]);
            Assert.Equal("1", (string)http.GetIotStatus()["status"]);
            http.UpdateIotStatus(false);
            Assert.Equal("0", (string)http.GetIotStatus()["status"]);
            // The device uploaded here is expected as the first entry GetIotDeviceList returns.
            Assert.True(http.UpdateIotDeviceList(new JArray(new JObject { ["deviceNo"] = "IOT09" })));
            Assert.Equal("IOT09", (string)http.GetIotDeviceList()["devices"][0]["deviceNo"]);
        }
    }
}
