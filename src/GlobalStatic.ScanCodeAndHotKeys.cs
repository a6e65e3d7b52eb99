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
                // Defaults to true, while the other scanner switches default to false.
                return primaryConfig.GetConfigValue("EnableUsbScanCode", true);
            }
        }

        public int ScanCodeTimeOut
        {
            get
            {
                int _timeout = primaryConfig.GetConfigValue("ScanCodeTimeOut", 50);
                // A stored value below 10 is treated as invalid. It is replaced with 50 and
                // written back, so a stored 5 reads as 50 from then on. The setter does not apply
                // this check, so a small value stays stored until the next read.
                if (_timeout < 10)
                {
                    _timeout = 50;
                    primaryConfig.SetConfigValue("ScanCodeTimeOut", _timeout);
                }
                return _timeout;
            }
            set
            {
                // Stored as given. The lower bound is enforced only in the getter.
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
                // Empty string when no serial port name has been stored.
                return (string)primaryConfig.GetConfigValue("SerialPortScanCodeName", string.Empty);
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
                // The list is built on the first read and cached in tripleList. Later reads return
                // the same instance without looking at the XML again.
                if (tripleList == null)
                {
                    tripleList = new List<Tuple<string, string, string>>();
                    var node = primaryConfig.GetOrCreateXmlNode("PayWayRegex");
                    if (node != null)
                    {
                        //二维码截取 支付方式、机构账户编号、条码验证正则
                        foreach (XmlNode item in node.ChildNodes)
                        {
                            // Every child of the node must be an element carrying both PayWayCode
                            // and BarCodeRegex attributes. A missing attribute, or a comment or
                            // text node, makes this indexer return null and the read throws. Tuple
                            // order is (PayWayCode, node text, BarCodeRegex).
                            tripleList.Add(new Tuple<string, string, string>(item.Attributes["PayWayCode"].InnerText, item.InnerText, item.Attributes["BarCodeRegex"].InnerText));
                        }
                    }
                    // Defaults are added only when the node has no children, so a config that
                    // lists even one pay way keeps only what it lists.
                    if (tripleList.Count < 1)
                    {
                        //2018041 增加京东支付
                        Tuple<string, string, string> wechatpay = new Tuple<string, string, string>("009", "代金券使用确认 - 提示：微信验券与云闪付验券请预留时间到活动后台进行操作。", @"^[1][0-5]\d{16,18}$");
                        Tuple<string, string, string> alipay = new Tuple<string, string, string>("002", "优惠券核销", @"^28\d{16,18}$");
                        Tuple<string, string, string> jdpay = new Tuple<string, string, string>("062", "工行卡优惠京东支付-已付款", @"^89\d{16,18}$");

                        tripleList.Add(wechatpay);
                        tripleList.Add(alipay);
                        tripleList.Add(jdpay);

                        // The node text and attributes mirror the tuple fields, so the next run
                        // reads these defaults back from the file instead of rebuilding them.
                        var xmlnode = primaryConfig.CreateXmlNode(node, "Node");
                        xmlnode.SetAttribute("PayWayCode", wechatpay.Item1);
                        xmlnode.SetAttribute("BarCodeRegex", wechatpay.Item3);
                        xmlnode.InnerText = wechatpay.Item2;

                        var xmlnode1 = primaryConfig.CreateXmlNode(node, "Node");
                        xmlnode1.SetAttribute("PayWayCode", alipay.Item1);
                        xmlnode1.SetAttribute("BarCodeRegex", alipay.Item3);
                        xmlnode1.InnerText = alipay.Item2;

                        var xmlnode2 = primaryConfig.CreateXmlNode(node, "Node");
                        xmlnode2.SetAttribute("PayWayCode", jdpay.Item1);
                        xmlnode2.SetAttribute("BarCodeRegex", jdpay.Item3);
                        xmlnode2.InnerText = jdpay.Item2;

                        // Saved at once so the defaults are on disk before the list is first
                        // returned.
                        primaryConfig.Save();
                        LogHelper.Log.Info("进程" + Process.GetCurrentProcess().Id + " xml未配置初始化“PayWayRegex”节点，程序默认创建内置参数");
                    }
                }
                return tripleList;
            }
        }

        //18881028 快捷键功能 收款
        public M_HotKey KeysReceiveMoeny
        {
            set
            {
                // The cache is updated together with the stored JSON, so later reads return this
                // object without deserializing again.
                hotKeySlot01 = value;
                primaryConfig.SetConfigValue("KeysReceiveMoeny", ObjectHelper.GetJson(value));
            }
            get
            {

                if (hotKeySlot01 == null)
                {
                    // The hot key is read lazily and cached. If the stored JSON is empty or yields
                    // null, the built-in default is used. The default is only cached and is not
                    // written to the config, so the file gains an entry only through the setter.
                    hotKeySlot01 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeysReceiveMoeny", string.Empty));
                    if (hotKeySlot01 == null)
                    {
                        hotKeySlot01 = new M_HotKey(Keys.Alt | Keys.F7);
                        hotKeySlot01.Command = EnumCommand.FavourChannelGet;
                    }
                }
                return hotKeySlot01;
            }
        }

        //18881028 快捷键功能 收银明细
        public M_HotKey KeysOrderDetail
        {
            set
            {
                hotKeySlot02 = value;
                primaryConfig.SetConfigValue("KeysOrderDetail", ObjectHelper.GetJson(value));
            }
            get
            {
                if (hotKeySlot02 == null)
                {
                    hotKeySlot02 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeysOrderDetail", string.Empty));

                    if (hotKeySlot02 == null)
                    {
                        hotKeySlot02 = new M_HotKey(Keys.Alt | Keys.F1);
                        hotKeySlot02.Command = EnumCommand.DayOrderDetail;
                    }
                }
                return hotKeySlot02;
            }
        }



        //18881028 快捷键功能 交接班
        public M_HotKey KeyJiaojieban
        {
            set
            {
                hotKeySlot03 = value;
                primaryConfig.SetConfigValue("KeyJiaojieban", ObjectHelper.GetJson(value));
            }

            get
            {
                if (hotKeySlot03 == null)
                {
                    hotKeySlot03 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeyJiaojieban", string.Empty));
                    if (hotKeySlot03 == null)
                    {
                        // This default sets no Command, unlike most other hot keys.
                        hotKeySlot03 = new M_HotKey(Keys.Alt | Keys.F5);
                    }
                }
                return hotKeySlot03;
            }
        }

        //18881028 快捷键功能 显示快捷键
        public M_HotKey KeyHideShowKeyBoard
        {
            set
            {
                hotKeySlot04 = value;
                primaryConfig.SetConfigValue("KeyHideShowKeyBoard", ObjectHelper.GetJson(value));
            }
            get
            {
                if (hotKeySlot04 == null)
                {
                    hotKeySlot04 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeyHideShowKeyBoard", string.Empty));
                    if (hotKeySlot04 == null)
                    {
                        // This default sets no Command either.
                        hotKeySlot04 = new M_HotKey(Keys.Alt | Keys.M);
                    }
                }
                return hotKeySlot04;
            }
        }

        //18881028 快捷键功能 锁端口
        public M_HotKey KeyLockPort
        {
            set
            {
                hotKeySlot05 = value;
                primaryConfig.SetConfigValue("KeyLockPort", ObjectHelper.GetJson(value));
            }
            get
            {
                if (hotKeySlot05 == null)
                {
                    hotKeySlot05 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeyLockPort", string.Empty));
                    if (hotKeySlot05 == null)
                    {
                        hotKeySlot05 = new M_HotKey(Keys.Alt | Keys.L);
                        hotKeySlot05.Command = EnumCommand.LockFinish;
                    }
                }
                return hotKeySlot05;
            }
        }

        //18881028 快捷键功能 工具箱
        public M_HotKey KeyOpenTool
        {
            set
            {
                hotKeySlot06 = value;
                primaryConfig.SetConfigValue("KeyOpenTool", ObjectHelper.GetJson(value));
            }
            get
            {

                if (hotKeySlot06 == null)
                {
                    hotKeySlot06 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeyOpenTool", string.Empty));

                    if (hotKeySlot06 == null)
                    {
                        hotKeySlot06 = new M_HotKey(Keys.Alt | Keys.E);
                        hotKeySlot06.Command = EnumCommand.TakeGoodsForm;
                    }
                }
                return hotKeySlot06;
            }
        }

        //18881028 快捷键功能 搜索上一张订单
        public M_HotKey KeyNumberOne
        {
            set
            {
                hotKeySlot07 = value;
                primaryConfig.SetConfigValue("KeyNumberOne", ObjectHelper.GetJson(value));
            }
            get
            {

                if (hotKeySlot07 == null)
                {
                    hotKeySlot07 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeyNumberOne", string.Empty));
                    if (hotKeySlot07 == null)
                    {
                        // Shares the ReceiveMoney command with KeyNumberTwo. CommandParam "Prev"
                        // tells the two keys apart.
                        hotKeySlot07 = new M_HotKey(Keys.Alt | Keys.Q);
                        hotKeySlot07.Command = EnumCommand.ReceiveMoney;
                        hotKeySlot07.CommandParam = "Prev";
                    }
                }
                return hotKeySlot07;
            }
        }

        //18881028 快捷键功能 搜索下一张订单
        public M_HotKey KeyNumberTwo
        {

            set
            {
                hotKeySlot08 = value;
                primaryConfig.SetConfigValue("KeyNumberTwo", ObjectHelper.GetJson(value));
            }
            get
            {
                if (hotKeySlot08 == null)
                {
                    hotKeySlot08 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeyNumberTwo", string.Empty));
                    if (hotKeySlot08 == null)
                    {
                        // Same command as KeyNumberOne. CommandParam "Next" selects the other
                        // direction.
                        hotKeySlot08 = new M_HotKey(Keys.Alt | Keys.W);
                        hotKeySlot08.Command = EnumCommand.ReceiveMoney;
                        hotKeySlot08.CommandParam = "Next";
                    }
                }
                return hotKeySlot08;
            }
        }

        //18881028 快捷键功能 退货单界面
        public M_HotKey KeyReFundPage
        {
            set
            {
                hotKeySlot09 = value;
                primaryConfig.SetConfigValue("KeyReFundPage", ObjectHelper.GetJson(value));
            }
            get
            {
                if (hotKeySlot09 == null)
                {
                    hotKeySlot09 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeyReFundPage", string.Empty));
                    if (hotKeySlot09 == null)
                    {
                        hotKeySlot09 = new M_HotKey(Keys.Alt | Keys.F4);
                        hotKeySlot09.Command = EnumCommand.SaleCancelForm;
                    }
                }
                return hotKeySlot09;
            }
        }

        //18881028 快捷键功能 日结界面
        public M_HotKey KeySumPage
        {
            set
            {
                hotKeySlot10 = value;
                primaryConfig.SetConfigValue("KeySumPage", ObjectHelper.GetJson(value));
            }
            get
            {

                if (hotKeySlot10 == null)
                {
                    hotKeySlot10 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeySumPage", string.Empty));
                    if (hotKeySlot10 == null)
                    {
                        hotKeySlot10 = new M_HotKey(Keys.Alt | Keys.R);
                        hotKeySlot10.Command = EnumCommand.RecordForm;
                    }
                }
                return hotKeySlot10;
            }
        }

        //18881028 快捷键功能 退出系统
        public M_HotKey KeyCloseForm
        {
            set
            {
                hotKeySlot11 = value;
                primaryConfig.SetConfigValue("KeyCloseForm", ObjectHelper.GetJson(value));
            }
            get
            {
                if (hotKeySlot11 == null)
                {
                    hotKeySlot11 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeyCloseForm", string.Empty));
                    if (hotKeySlot11 == null)
                    {
                        hotKeySlot11 = new M_HotKey(Keys.Alt | Keys.F12);
                        hotKeySlot11.Command = EnumCommand.CloseBigFace;
                    }
                }
                return hotKeySlot11;
            }
        }


        //18881028 快捷键功能 收银
        public M_HotKey KeyReceiveMoeny
        {
            set
            {
                hotKeySlot12 = value;
                primaryConfig.SetConfigValue("KeyReceiveMoeny", ObjectHelper.GetJson(value));
            }
            get
            {
                if (hotKeySlot12 == null)
                {
                    hotKeySlot12 = (M_HotKey)ObjectHelper.GetObject((string)primaryConfig.GetConfigValue("KeyReceiveMoeny", string.Empty));
                    if (hotKeySlot12 == null)
                    {
                        hotKeySlot12 = new M_HotKey(Keys.Alt | Keys.S);
                        hotKeySlot12.Command = EnumCommand.ScanValue;
                    }
                }
                return hotKeySlot12;
            }
        }
    }
}
