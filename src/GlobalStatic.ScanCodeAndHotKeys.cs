/*
 * Exposes scanner, automatic-payment and keyboard shortcut settings of GlobalStatic as properties
 * backed by primaryConfig, each reading and writing a named key through
 * GetConfigValue/SetConfigValue with a fallback default. The plain flags and strings are not
 * cached, so every get reads the store again. PayWayRegex and the hot key properties instead fill
 * a backing field on their first read and return that same instance afterwards, so changes made
 * directly to the store later are not seen by them. Hot key setters update the backing field and
 * the store together, and their getters build a built-in key combination only when nothing usable
 * is stored.
 */
using Welbeno;
using LogFileHelper;
using M_Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;

namespace GlobalParams
{
    public partial class GlobalStatic
    {
        //20170117 是否开启条码枪功能

        public bool EnableUsbScanCode
        {
            set
            {
                primaryConfig.SetConfigValue("EnableUsbScanCode", value);
            }
            get
            {
                // Defaults to true when the key is absent, so the USB scanner path is on unless it
                // has been turned off; the other scan flags in this file default to false.
                return primaryConfig.GetConfigValue("EnableUsbScanCode", true);
            }
        }

        public int ScanCodeTimeOut
        {
            get
            {
                int _timeout = primaryConfig.GetConfigValue("ScanCodeTimeOut", 50);
                // A stored value below 10 is treated as invalid. For example, a stored 5 is
                // replaced by 50 and 50 is written back, so the next read finds 50 directly; a
                // stored 10 or more is returned unchanged.
                if (_timeout < 10)
                {
                    _timeout = 50;
                    primaryConfig.SetConfigValue("ScanCodeTimeOut", _timeout);
                }
                return _timeout;
            }
            set
            {
                // The setter does not enforce the minimum of 10, so a smaller value is stored as
                // given and only corrected by the next get.
                primaryConfig.SetConfigValue("ScanCodeTimeOut", value);
            }
        }

        //18881028 是否启用推客扫一扫
        public bool EnableInspireScanCode
        {
            set
            {
                primaryConfig.SetConfigValue("EnableInspireScanCode", value);
            }
            get
            {
                return primaryConfig.GetConfigValue("EnableInspireScanCode", false);
            }
        }

        /// <summary>
        /// 是否启用串口扫码枪
        /// </summary>
        public bool EnabelSerialPortScanCode
        {
            set
            {
                // The store key keeps the spelling EnabelSerialPortScanCode; reads and writes meet
                // only because both use this exact string.
                primaryConfig.SetConfigValue("EnabelSerialPortScanCode", value);
            }
            get
            {
                return primaryConfig.GetConfigValue("EnabelSerialPortScanCode", false);
            }
        }
        public string SerialPortScanCodeName
        {
            set
            {
                primaryConfig.SetConfigValue("SerialPortScanCodeName", value);
            }
            get
            {
                // An empty result means no port name has been stored.
                return primaryConfig.GetConfigValue("SerialPortScanCodeName", string.Empty);
            }
        }
        //20180126自动支付
        public bool ScanCodeAutoPay
        {
            set
            {
                primaryConfig.SetConfigValue("ScanCodeAutoPay", value);
            }
            get
            {
                return primaryConfig.GetConfigValue("ScanCodeAutoPay", false);
            }
        }

        /// <summary>
        /// 支付方式条码正则解析 增加新的支付方式需要手动设置xml
        /// </summary>
        public List<Tuple<string, string, string>> PayWayRegex
        {
            get
            {
                // The list is built on the first read and cached in _payWayRegex. Later reads return
                // the same instance without looking at the XML again.
                if (_payWayRegex == null)
                {
                    _payWayRegex = new List<Tuple<string, string, string>>();
                    // When the PayWayRegex node has no children, the loop below adds nothing and
                    // the count check afterwards supplies the built-in entries.
                    var node = primaryConfig.GetOrCreateXmlNode("PayWayRegex");
                    if (node != null)
                    {
                        //二维码截取 支付方式、机构账户编号、条码验证正则
                        foreach (XmlNode item in node.ChildNodes)
                        {
                            // Each tuple holds the PayWayCode attribute in Item1, the node's inner
                            // text in Item2 and the BarCodeRegex attribute in Item3. The built-in
                            // entries below follow the same order, and every child read here is
                            // expected to carry both attributes.
                            _payWayRegex.Add(new Tuple<string, string, string>(item.Attributes["PayWayCode"].InnerText, item.InnerText, item.Attributes["BarCodeRegex"].InnerText));
                        }
                    }
                    // Built-in entries are used only when nothing was read; if even one node is
                    // configured, none of the three is added.
                    if (_payWayRegex.Count < 1)
                    {
                        //2018041 增加京东支付
                        Tuple<string, string, string> wechatpay = new Tuple<string, string, string>("009", "代金券使用确认 - 提示：微信验券与云闪付验券请预留时间到活动后台进行操作。", @"^[1][0-5]\d{16,18}$");
                        Tuple<string, string, string> alipay = new Tuple<string, string, string>("002", "优惠券核销", @"^28\d{16,18}$");
                        Tuple<string, string, string> jdpay = new Tuple<string, string, string>("062", "工行卡优惠京东支付-已付款", @"^89\d{16,18}$");

                        // The in-memory list is filled first. The nodes written below mirror it,
                        // so the next start reads the same three entries from the file instead of
                        // falling back to the built-ins again.
                        _payWayRegex.Add(wechatpay);
                        _payWayRegex.Add(alipay);
                        _payWayRegex.Add(jdpay);

                        // Each built-in entry becomes a child element with PayWayCode and
                        // BarCodeRegex attributes and the description as inner text, the same
                        // shape the loop above reads.
                        var wechatpayNode = primaryConfig.CreateXmlNode(node, "Node");
                        wechatpayNode.SetAttribute("PayWayCode", wechatpay.Item1);
                        wechatpayNode.SetAttribute("BarCodeRegex", wechatpay.Item3);
                        wechatpayNode.InnerText = wechatpay.Item2;

                        var alipayNode = primaryConfig.CreateXmlNode(node, "Node");
                        alipayNode.SetAttribute("PayWayCode", alipay.Item1);
                        alipayNode.SetAttribute("BarCodeRegex", alipay.Item3);
                        alipayNode.InnerText = alipay.Item2;

                        var jdpayNode = primaryConfig.CreateXmlNode(node, "Node");
                        jdpayNode.SetAttribute("PayWayCode", jdpay.Item1);
                        jdpayNode.SetAttribute("BarCodeRegex", jdpay.Item3);
                        jdpayNode.InnerText = jdpay.Item2;

                        // Save runs once, after all three nodes are added, so they are persisted
                        // together.
                        primaryConfig.Save();
                        // The log entry includes the current process id so it shows which running
                        // instance wrote the built-in entries.
                        LogHelper.Log.Info("进程" + Process.GetCurrentProcess().Id + " xml未配置初始化“PayWayRegex”节点，程序默认创建内置参数");
                    }
                }
                // Returns the cached list itself. A caller that adds or removes items changes what
                // every later read sees, without touching the XML.
                return _payWayRegex;
            }
        }

        //18881028 快捷键功能 收款
        public M_HotKey KeysReceiveMoeny
        {
            set
            {
                // The field is assigned as well as the store, so the next get returns this value
                // at once instead of deserializing the JSON written below.
                _keysReceiveMoeny = value;
                primaryConfig.SetConfigValue("KeysReceiveMoeny", ObjectHelper.GetJson(value));
            }
            get
            {

                // Null means not loaded yet; the stored JSON is deserialized only on this first
                // read.
                if (_keysReceiveMoeny == null)
                {
                    // An empty string is the fallback when the key is absent. When the stored text
                    // yields no object, the default binding is built below.
                    _keysReceiveMoeny = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeysReceiveMoeny", string.Empty));
                    if (_keysReceiveMoeny == null)
                    {
                        // Alt and F7 are combined as flags of the Keys enumeration, so the binding
                        // is F7 pressed with Alt. This default lives only in the field and is not
                        // written to the store until the setter is used.
                        _keysReceiveMoeny = new M_HotKey(Keys.Alt | Keys.F7);
                        _keysReceiveMoeny.Command = EnumCommand.FavourChannelGet;
                    }
                }
                return _keysReceiveMoeny;
            }
        }

        //18881028 快捷键功能 收银明细
        public M_HotKey KeysOrderDetail
        {
            set
            {
                _keysOrderDetail = value;
                primaryConfig.SetConfigValue("KeysOrderDetail", ObjectHelper.GetJson(value));
            }
            get
            {
                if (_keysOrderDetail == null)
                {
                    _keysOrderDetail = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeysOrderDetail", string.Empty));

                    if (_keysOrderDetail == null)
                    {
                        // The built-in binding is Alt+F1 for DayOrderDetail; like the other
                        // defaults here, it is kept in memory only.
                        _keysOrderDetail = new M_HotKey(Keys.Alt | Keys.F1);
                        _keysOrderDetail.Command = EnumCommand.DayOrderDetail;
                    }
                }
                return _keysOrderDetail;
            }
        }



        //18881028 快捷键功能 交接班
        public M_HotKey KeyJiaojieban
        {
            set
            {
                // A null assignment empties the field, so the next get goes back to the store and,
                // if that yields nothing, to the default.
                _keyJiaojieban = value;
                primaryConfig.SetConfigValue("KeyJiaojieban", ObjectHelper.GetJson(value));
            }

            get
            {
                if (_keyJiaojieban == null)
                {
                    _keyJiaojieban = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeyJiaojieban", string.Empty));
                    if (_keyJiaojieban == null)
                    {
                        // Unlike most defaults in this file, no Command is assigned, so this
                        // binding keeps whatever the M_HotKey constructor sets.
                        _keyJiaojieban = new M_HotKey(Keys.Alt | Keys.F5);
                    }
                }
                return _keyJiaojieban;
            }
        }

        //18881028 快捷键功能 显示快捷键
        public M_HotKey KeyHideShowKeyBoard
        {
            set
            {
                _keyHideShowKeyBoard = value;
                primaryConfig.SetConfigValue("KeyHideShowKeyBoard", ObjectHelper.GetJson(value));
            }
            get
            {
                if (_keyHideShowKeyBoard == null)
                {
                    _keyHideShowKeyBoard = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeyHideShowKeyBoard", string.Empty));
                    if (_keyHideShowKeyBoard == null)
                    {
                        // As with KeyJiaojieban, only the combination Alt+M is set, and Command is
                        // left to the constructor.
                        _keyHideShowKeyBoard = new M_HotKey(Keys.Alt | Keys.M);
                    }
                }
                return _keyHideShowKeyBoard;
            }
        }

        //18881028 快捷键功能 锁端口
        public M_HotKey KeyLockPort
        {
            set
            {
                _keyLockPort = value;
                primaryConfig.SetConfigValue("KeyLockPort", ObjectHelper.GetJson(value));
            }
            get
            {
                if (_keyLockPort == null)
                {
                    _keyLockPort = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeyLockPort", string.Empty));
                    if (_keyLockPort == null)
                    {
                        _keyLockPort = new M_HotKey(Keys.Alt | Keys.L);
                        // The default is Alt+L, mapped to LockFinish.
                        _keyLockPort.Command = EnumCommand.LockFinish;
                    }
                }
                return _keyLockPort;
            }
        }

        //18881028 快捷键功能 工具箱
        public M_HotKey KeyOpenTool
        {
            set
            {
                _keyOpenTool = value;
                primaryConfig.SetConfigValue("KeyOpenTool", ObjectHelper.GetJson(value));
            }
            get
            {

                if (_keyOpenTool == null)
                {
                    _keyOpenTool = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeyOpenTool", string.Empty));

                    if (_keyOpenTool == null)
                    {
                        // The default is Alt+E, mapped to TakeGoodsForm.
                        _keyOpenTool = new M_HotKey(Keys.Alt | Keys.E);
                        _keyOpenTool.Command = EnumCommand.TakeGoodsForm;
                    }
                }
                return _keyOpenTool;
            }
        }

        //18881028 快捷键功能 搜索上一张订单
        public M_HotKey KeyNumberOne
        {
            set
            {
                _keyNumberOne = value;
                primaryConfig.SetConfigValue("KeyNumberOne", ObjectHelper.GetJson(value));
            }
            get
            {

                if (_keyNumberOne == null)
                {
                    _keyNumberOne = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeyNumberOne", string.Empty));
                    if (_keyNumberOne == null)
                    {
                        // KeyNumberOne and KeyNumberTwo both default to the ReceiveMoney command
                        // and differ only by CommandParam: "Prev" here with Alt+Q, and "Next" with
                        // Alt+W. The two bindings can therefore be told apart only by that
                        // parameter.
                        _keyNumberOne = new M_HotKey(Keys.Alt | Keys.Q);
                        _keyNumberOne.Command = EnumCommand.ReceiveMoney;
                        _keyNumberOne.CommandParam = "Prev";
                    }
                }
                return _keyNumberOne;
            }
        }

        //18881028 快捷键功能 搜索下一张订单
        public M_HotKey KeyNumberTwo
        {

            set
            {
                _keyNumberTwo = value;
                primaryConfig.SetConfigValue("KeyNumberTwo", ObjectHelper.GetJson(value));
            }
            get
            {
                if (_keyNumberTwo == null)
                {
                    _keyNumberTwo = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeyNumberTwo", string.Empty));
                    if (_keyNumberTwo == null)
                    {
                        // This mirrors KeyNumberOne with Alt+W and the "Next" parameter.
                        _keyNumberTwo = new M_HotKey(Keys.Alt | Keys.W);
                        _keyNumberTwo.Command = EnumCommand.ReceiveMoney;
                        _keyNumberTwo.CommandParam = "Next";
                    }
                }
                return _keyNumberTwo;
            }
        }

        //18881028 快捷键功能 退货单界面
        public M_HotKey KeyReFundPage
        {
            set
            {
                _keyReFundPage = value;
                primaryConfig.SetConfigValue("KeyReFundPage", ObjectHelper.GetJson(value));
            }
            get
            {
                if (_keyReFundPage == null)
                {
                    _keyReFundPage = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeyReFundPage", string.Empty));
                    if (_keyReFundPage == null)
                    {
                        // The default is Alt+F4, mapped to SaleCancelForm.
                        _keyReFundPage = new M_HotKey(Keys.Alt | Keys.F4);
                        _keyReFundPage.Command = EnumCommand.SaleCancelForm;
                    }
                }
                return _keyReFundPage;
            }
        }

        //18881028 快捷键功能 日结界面
        public M_HotKey KeySumPage
        {
            set
            {
                _keySumPage = value;
                primaryConfig.SetConfigValue("KeySumPage", ObjectHelper.GetJson(value));
            }
            get
            {

                if (_keySumPage == null)
                {
                    _keySumPage = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeySumPage", string.Empty));
                    if (_keySumPage == null)
                    {
                        // The default is Alt+R, mapped to RecordForm.
                        _keySumPage = new M_HotKey(Keys.Alt | Keys.R);
                        _keySumPage.Command = EnumCommand.RecordForm;
                    }
                }
                return _keySumPage;
            }
        }

        //18881028 快捷键功能 退出系统
        public M_HotKey KeyCloseForm
        {
            set
            {
                _keyCloseForm = value;
                primaryConfig.SetConfigValue("KeyCloseForm", ObjectHelper.GetJson(value));
            }
            get
            {
                if (_keyCloseForm == null)
                {
                    _keyCloseForm = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeyCloseForm", string.Empty));
                    if (_keyCloseForm == null)
                    {
                        // The default is Alt+F12, mapped to CloseBigFace.
                        _keyCloseForm = new M_HotKey(Keys.Alt | Keys.F12);
                        _keyCloseForm.Command = EnumCommand.CloseBigFace;
                    }
                }
                return _keyCloseForm;
            }
        }


        //18881028 快捷键功能 收银
        public M_HotKey KeyReceiveMoeny
        {
            set
            {
                // KeyReceiveMoeny is a separate setting from KeysReceiveMoeny above. It has its
                // own config key, its own field, and a default of Alt+S with ScanValue instead of
                // Alt+F7 with FavourChannelGet.
                _keyReceiveMoeny = value;
                primaryConfig.SetConfigValue("KeyReceiveMoeny", ObjectHelper.GetJson(value));
            }
            get
            {
                if (_keyReceiveMoeny == null)
                {
                    // The same lazy load as the other hot keys applies: the store is read only
                    // while the field is null.
                    _keyReceiveMoeny = (M_HotKey)ObjectHelper.GetObject(primaryConfig.GetConfigValue("KeyReceiveMoeny", string.Empty));
                    if (_keyReceiveMoeny == null)
                    {
                        _keyReceiveMoeny = new M_HotKey(Keys.Alt | Keys.S);
                        _keyReceiveMoeny.Command = EnumCommand.ScanValue;
                    }
                }
                return _keyReceiveMoeny;
            }
        }
    }
}
