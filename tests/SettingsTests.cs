/*
 * Checks that GlobalStatic settings survive a restart. Each fact writes through
 * GlobalStatic.Instance and reads the values back from a new instance built by Restart, which
 * loads the same files a fresh program start would. ConfigFile opens CONFIG_FILE in the startup
 * folder through ConfigXml so a fact can see how a value was stored. Some facts delete CONFIG_FILE
 * or the PrinterTemplate folder first to reach the built-in defaults, so they rely on the
 * assembly-wide serial run set in Platform.cs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using M_Model;
using Welbeno;
using Xunit;

namespace GlobalParams.Tests
{
    public class SettingsTests
    {
        /// <summary>A new GlobalStatic over the same files, as after a restart of the program.</summary>
        private static GlobalStatic Restart()
        {
            // Passing true lets Activator call a non-public constructor, which gives a separate
            // instance that reads the stored files again.
            return (GlobalStatic)Activator.CreateInstance(typeof(GlobalStatic), true);
        }

        private static ConfigXml ConfigFile()
        {
            return new ConfigXml(Application.StartupPath, "CONFIG_FILE", null);
        }

        [Fact]
        public void LoginSettingsSurviveARestart()
        {
            GlobalStatic settings = GlobalStatic.Instance;
            settings.UserName = "cashier01";
            settings.IsAutoLogin = true;
            settings.FirstLogin = false;
            settings.ProxyIP = "127.0.0.1";
            settings.ProxyPort = 8080;
            settings.IgnoreVersion = "2.0.0";
            settings.ScanCodeAutoMoneyPage = false;
            settings.ReceiveMoneyPageScanCodeAutoReceive = true;
            // No save is called, so each property setter must already have written its value to
            // storage.
            GlobalStatic after = Restart();
            Assert.Equal("cashier01", after.UserName);
            Assert.True(after.IsAutoLogin);
            Assert.False(after.FirstLogin);
            Assert.Equal("127.0.0.1", after.ProxyIP);
            Assert.Equal(8080, after.ProxyPort);
            Assert.Equal("2.0.0", after.IgnoreVersion);
            Assert.False(after.ScanCodeAutoMoneyPage);
            Assert.True(after.ReceiveMoneyPageScanCodeAutoReceive);
        }

        [Fact]
        public void PasswordIsKeptOnlyWhenRecordedOrLoginTypeOne()
        {
            GlobalStatic settings = GlobalStatic.Instance;
            settings.IsRecordPWD = false;
            settings.LoginType = 0;
            settings.UserPwd = "secret";
            Assert.Equal("secret", settings.UserPwd);
            // With IsRecordPWD false and LoginType 0, the password is kept in memory only, and a
            // restart reads null.
            Assert.Null(Restart().UserPwd);
            settings.IsRecordPWD = true;
            settings.UserPwd = "secret";
            Assert.Equal("secret", Restart().UserPwd);
            // IsRecordPWD itself is stored too.
            Assert.True(Restart().IsRecordPWD);
        }

        [Fact]
        public void DeviceSettingsAreStoredAndResetToDefaults()
        {
            GlobalStatic settings = GlobalStatic.Instance;
            // ResetDefault writes defaults that a restart reads back, for example a scan timeout
            // of 50, port 9600 and Escape as the key that closes a form.
            settings.ResetDefault();
            GlobalStatic reset = Restart();
            Assert.Equal(50, reset.ScanCodeTimeOut);
            Assert.Equal("LPT_PORT", reset.LPTNumber);
            Assert.Equal(9600, reset.PrinterPort);
            Assert.Equal(Keys.Escape, reset.KeyCloseForm.Key);
            Assert.Equal("gb2312", reset.PrinterEncodeing.BodyName);
            Assert.True(reset.IsPayEnable);

            settings.PrinterType = M_PrinterType.NetPort;
            settings.PrinterIP = "127.0.0.1";
            settings.PrinterEncodeing = System.Text.Encoding.UTF8;
            settings.CloseFormAutoTime = 2.5m;
            settings.RegisterCode = "REG-1";
            settings.Paid_sendkey_timeout = 300;
            settings.VirtualPortNameIn = "COM3";
            settings.LedSerialPortMoney = "COM4";
            settings.EnableUsbScanCode = false;
            GlobalStatic after = Restart();
            Assert.Equal(M_PrinterType.NetPort, after.PrinterType);
            Assert.Equal("127.0.0.1", after.PrinterIP);
            // The encoding is stored so that it comes back as utf-8.
            Assert.Equal("utf-8", after.PrinterEncodeing.BodyName);
            Assert.Equal(2.5m, after.CloseFormAutoTime);
            Assert.Equal("REG-1", after.RegisterCode);
            Assert.Equal(300, after.Paid_sendkey_timeout);
            Assert.Equal("COM3", after.VirtualPortNameIn);
            // VirtualPortBaurateIn is never set in this fact, so 9600 is the value it already held
            // in storage.
            Assert.Equal(9600, after.VirtualPortBaurateIn);
            Assert.Equal("COM4", after.LedSerialPortMoney);
            Assert.False(after.EnableUsbScanCode);
        }

        [Fact]
        public void SoundSpeedAndScanTimeoutRules()
        {
            // the speed loads and clamps once; a later set is kept as given until the next start
            GlobalStatic settings = Restart();
            // Reading SoundSpeed once performs the load and clamp, so the 7 set afterwards stays
            // unclamped in this instance.
            settings.SoundSpeed.ToString();
            settings.SoundSpeed = 7;
            Assert.Equal(7, settings.SoundSpeed);
            // On a restart the stored 7 is clamped to 4 and -9 to -4, which keeps the speed within
            // -4 to 4.
            Assert.Equal(4, Restart().SoundSpeed);
            settings.SoundSpeed = -9;
            Assert.Equal(-4, Restart().SoundSpeed);

            settings.ScanCodeTimeOut = 5;
            // A timeout of 5 is raised to 50, both in memory and in the file.
            Assert.Equal(50, settings.ScanCodeTimeOut);
            Assert.Equal(50, ConfigFile().GetInt("ScanCodeTimeOut", 0));
        }

        [Fact]
        public void WindowPlacesSurviveARestart()
        {
            GlobalStatic settings = GlobalStatic.Instance;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            settings.StartPoint = new Point(10, 20);
            settings.MoneyReceivePoint = new Point(area.Right + 100, 30);
            settings.FormControlPosionNew = new Point(120, 45);
            settings.FormControlRectangleNew = new Rectangle(10, 20, 300, 200);
            settings.FormControlPatrentRectangleNew = new Rectangle(1, 2, 3, 4);
            settings.FormclassName = "WeChatMainWnd";
            GlobalStatic after = Restart();
            Assert.Equal(new Point(10, 20), after.StartPoint);
            // A point 100 pixels past the right edge is read back with X as 0 and Y kept.
            Assert.Equal(new Point(0, 30), after.MoneyReceivePoint);
            Assert.Equal(new Point(120, 45), after.FormControlPosionNew);
            Assert.Equal(new Rectangle(10, 20, 300, 200), after.FormControlRectangleNew);
            Assert.Equal(new Rectangle(1, 2, 3, 4), after.FormControlPatrentRectangleNew);
            Assert.Equal("WeChatMainWnd", after.FormclassName);
            // StartPoint is stored as "x,y" text in a Start element, and FormclassName under
            // layout/Form.Text.
            Assert.Equal("10,20", ConfigFile().Element("Start").Value);
            Assert.Equal("WeChatMainWnd", ConfigFile().ValueGet("layout/Form.Text"));
        }

        [Fact]
        public void HotKeySettingsHaveDefaultsAndSurviveARestart()
        {
            // Without CONFIG_FILE, the restart falls back to the built-in hot keys.
            File.Delete(Path.Combine(Application.StartupPath, "CONFIG_FILE"));
            GlobalStatic fresh = Restart();
            Assert.Equal("ControlKey+D", fresh.KeyOpenSet.GetHotKeyChar());
            Assert.Equal("17+87", fresh.KeyDetailPort.GetHotKeyCode());
            Assert.Equal("Alt+F7", fresh.KeysReceiveMoeny.GetHotKeyChar());
            Assert.Equal(KeyModifiers.Alt, fresh.KeysReceiveMoeny.KeyModifier);
            Assert.Equal("Alt+F12", fresh.KeyCloseForm.GetHotKeyChar());
            // Defaults include a command and a command parameter alongside the key.
            Assert.Equal(EnumCommand.FavourChannelGet, fresh.KeysReceiveMoeny.Command);
            Assert.Equal("Prev", fresh.KeyNumberOne.CommandParam);

            var properties = typeof(GlobalStatic).GetProperties().Where(p => p.PropertyType == typeof(M_HotKey)).ToList();
            // The count of 14 hot key properties is fixed, so adding one without updating this
            // fact fails here and in the distinct check.
            Assert.Equal(14, properties.Count);
            // no two built-in defaults share a combination
            Assert.Equal(14, properties.Select(p => ((M_HotKey)p.GetValue(fresh)).GetHotKeyCode()).Distinct().Count());
            for (int i = 0; i < properties.Count; i++)
            {
                // Each property gets Shift plus its own letter (A for index 0 up to N for index
                // 13) and its own CommandParam, so any mix-up in storage shows.
                properties[i].SetValue(fresh, new M_HotKey(Keys.Shift | (Keys.A + i)) { CommandParam = "p" + i });
            }
            GlobalStatic after = Restart();
            for (int i = 0; i < properties.Count; i++)
            {
                M_HotKey stored = (M_HotKey)properties[i].GetValue(after);
                Assert.Equal("Shift+" + (Keys.A + i), stored.GetHotKeyChar());
                Assert.Equal("p" + i, stored.CommandParam);
            }
        }

        [Fact]
        public void PayWayRegexWritesDefaultsOnceOrReadsTheFileList()
        {
            File.Delete(Path.Combine(Application.StartupPath, "CONFIG_FILE"));
            // When the file is missing, the three default pay ways are written once into a
            // PayWayRegex node. A later restart reads those three back and does not add more.
            Assert.Equal(new[] { "009", "002", "062" }, Restart().PayWayRegex.Select(t => t.Item1));
            Assert.Equal(3, ConfigFile().GetXmlNode("PayWayRegex").ChildNodes.Count);
            Assert.Equal(3, Restart().PayWayRegex.Count);
            var defaults = Restart().PayWayRegex;
            // Each sample code must match exactly one default regex: 13… gives 009, 28… gives 002,
            // 89… gives 062.
            Assert.Equal(new[] { "009", "002", "062" }, new[] { "130000000000000001", "280000000000000001", "890000000000000001" }
                .Select(code => Assert.Single(defaults, t => Regex.IsMatch(code, t.Item3)).Item1));

            ConfigXml config = ConfigFile();
            var node = config.GetOrCreateXmlNode("PayWayRegex");
            // Once the node exists its entries are used as written: the code attribute, the inner
            // text and the regex attribute form each tuple.
            node.RemoveAll();
            var way = config.CreateXmlNode(node, "Node");
            way.SetAttribute("PayWayCode", "010");
            way.SetAttribute("BarCodeRegex", "^13\\d{16}$");
            way.InnerText = "银联";
            config.Save();
            var list = Restart().PayWayRegex;
            Assert.Equal(Tuple.Create("010", "银联", "^13\\d{16}$"), Assert.Single(list));
        }

        [Fact]
        public void HotKeyMapsSaveAndReadBack()
        {
            GlobalStatic.Instance.M_HotKey_Maps = new List<M_HotKey_Map>
            {
                new M_HotKey_Map { yuan = "17+68".GetHotKeyFromChar(), to1 = "16+65".GetHotKeyFromChar(), to2 = new M_HotKey() }
            };
            // Inside the map node, hot keys are stored as numeric codes joined by commas rather
            // than '+'.
            Assert.Equal("17,68", ConfigFile().GetXmlNode("RALVELIO_Sockets").FirstChild.Attributes["yuanhotkey"].Value);
            M_HotKey_Map map = Assert.Single(Restart().M_HotKey_Maps);
            Assert.Equal("ControlKey+D", map.yuan.GetHotKeyChar());
            Assert.Equal("ShiftKey+A", map.to1.GetHotKeyChar());
            GlobalStatic.Instance.M_HotKey_Maps = null;
            // After setting the maps to null, a restart reads an empty list.
            Assert.Empty(Restart().M_HotKey_Maps);
        }

        [Fact]
        public void ClearTablesSaveUnderTheirOwnNodes()
        {
            GlobalStatic settings = GlobalStatic.Instance;
            Func<int, List<M_ClearTable>> table = i => new List<M_ClearTable>
            {
                new M_ClearTable { Index = i, TimeSpan = 200, Way = 1, Step = 2, KeyGroup = "17+65".GetHotKeyFromChar(), Location = new Point(i, 5), EnableHuitian = true }
            };
            settings.ClearTableTongyong = table(1);
            settings.ClearTableZhifubao = table(2);
            settings.ClearTableWeChat = table(3);
            settings.ClearTableYunshanfu = table(4);
            GlobalStatic after = Restart();
            Assert.Equal(1, Assert.Single(after.ClearTableTongyong).Index);
            Assert.Equal(2, Assert.Single(after.ClearTableZhifubao).Index);
            Assert.Equal(3, Assert.Single(after.ClearTableWeChat).Index);
            M_ClearTable yunshanfu = Assert.Single(after.ClearTableYunshanfu);
            Assert.Equal(new Point(4, 5), yunshanfu.Location);
            Assert.Equal("ControlKey+A", yunshanfu.KeyGroup.GetHotKeyChar());
            Assert.True(yunshanfu.EnableHuitian);
            // Each table is stored under its own node; the Yunshanfu table sits under
            // ClearTable/UnionPay.
            Assert.NotNull(ConfigFile().GetXmlNode("ClearTable/UnionPay"));
            settings.ClearTableWeChat = new List<M_ClearTable>();
            // An empty list replaces the stored table rather than being skipped.
            Assert.Empty(Restart().ClearTableWeChat);
        }

        [Fact]
        public void PrintTemplatesDefaultAndStore()
        {
            string folder = Path.Combine(Application.StartupPath, "PrinterTemplate");
            if (Directory.Exists(folder))
            {
                // Removing the folder makes the template getters write their defaults back out as
                // files.
                Directory.Delete(folder, true);
            }
            string refund = Restart().RefundMoneyTemplate;
            Assert.Contains("{xpay-total_fee}", refund);
            Assert.Equal(refund, File.ReadAllText(Path.Combine(folder, "refundMoneyTemplate")));
            Assert.Contains("{earphone}", Restart().PaySuccessTemplate);
            // ShiftTemplateDetails has no default text and reads as empty.
            Assert.Equal("", Restart().ShiftTemplateDetails);

            GlobalStatic settings = Restart();
            settings.ShiftTemplate = "交班 {earphone}";
            settings.ShiftTemplateDetails = "明细";
            // The setter writes the template file at once, as this read shows before any restart.
            Assert.Equal("交班 {earphone}", File.ReadAllText(Path.Combine(folder, "shiftTemplate")));
            Assert.Equal("交班 {earphone}", Restart().ShiftTemplate);
            Assert.Equal("明细", Restart().ShiftTemplateDetails);
        }
    }
}
