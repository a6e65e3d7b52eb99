/*
 * Exposes device settings of the partial GlobalStatic class as properties backed by primaryConfig:
 * hotkeys, speech, printing, OCR window geometry, serial LED text and the control form's last
 * position and size. Most getters read their key on every access and fall back to a typed default,
 * and most setters pass the value straight to SetValueByKey. The hotkey map list, the sound speed,
 * the printer encoding and the form point and rectangle are instead cached in fields on first
 * read, and their setters update the field and config together. Only the hotkey map setter
 * rebuilds an XML node, calls Save and logs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.Drawing;
using Hulu;
using LogFileHelper;

namespace GlobalParams
{
    /// <summary>
    /// 全局静态变量
    /// </summary>
    public partial class GlobalStatic
    {
        /// <summary>
        /// 打开设置快捷键
        /// </summary>
        public M_Model.M_HotKey KeyOpenSet
        {
            // Reads the stored object on every access, so a change written to config is picked up
            // at once. A stored object that is not an M_HotKey makes the direct cast throw rather
            // than fall back.
            get
            {
                _keyOpenSet = (M_Model.M_HotKey)primaryConfig.GetObjectByKey("KeyOpenSet");
                // The Ctrl+D default is built fresh each time no hotkey is stored and is never
                // written back. Reads keep returning a new default object until the setter runs.
                if (_keyOpenSet == null)
                {
                    _keyOpenSet = new M_Model.M_HotKey()
                    {
                        KeyModifier = M_Model.KeyModifiers.Control,
                        RealKeyModifier = System.Windows.Forms.Keys.ControlKey,
                        Key = System.Windows.Forms.Keys.D
                    };
                }
                return _keyOpenSet;
            }
            set
            {
                _keyOpenSet = value;
                // Config receives a new M_HotKey built from value, while _keyOpenSet keeps the
                // caller's instance. Later edits to that instance reach the field but not the
                // stored entry.
                primaryConfig.SetValueByKey("KeyOpenSet", new M_Model.M_HotKey(value));
            }
        }

        /// <summary>
        /// 明细快捷键
        /// </summary>
        public M_Model.M_HotKey KeyDetailPort
        {
            // Same read-every-time pattern as KeyOpenSet, with Ctrl+W as the unsaved default when
            // nothing is stored.
            get
            {
                _keyDetailPort = (M_Model.M_HotKey)primaryConfig.GetObjectByKey("KeyDetailPort");
                if (_keyDetailPort == null)
                {
                    _keyDetailPort = new M_Model.M_HotKey()
                    {
                        KeyModifier = M_Model.KeyModifiers.Control,
                        RealKeyModifier = System.Windows.Forms.Keys.ControlKey,
                        Key = System.Windows.Forms.Keys.W
                    };
                }
                return _keyDetailPort;
            }
            set
            {
                _keyDetailPort = value;
                // As with KeyOpenSet, config stores an M_HotKey constructed from value, not the
                // instance assigned to _keyDetailPort.
                primaryConfig.SetValueByKey("KeyDetailPort", new M_Model.M_HotKey(value));
            }
        }

        /// <summary>
        /// 窗体套接字map
        /// </summary>
        public List<M_Model.M_HotKey_Map> M_HotKey_Maps
        {
            get
            {
                // The list is built from XML only while hotKeyMaps is null, and the same instance
                // is returned afterwards. Adding to or removing from it changes the cache but not
                // config until the setter is called.
                if (hotKeyMaps == null)
                {
                    hotKeyMaps = new List<M_Model.M_HotKey_Map>();

                    // When the RALVELIO_Sockets node is absent, an empty list is cached and
                    // returned, and no node is created.
                    XmlNode xmlNode = primaryConfig.GetXmlNode("RALVELIO_Sockets");
                    if (xmlNode != null)
                    {
                        foreach (XmlNode item in xmlNode.ChildNodes)
                        {
                            // Every child of RALVELIO_Sockets must carry yuanhotkey, to1hotkey and
                            // to2hotkey. A missing attribute gives null from the Attributes
                            // indexer, and the read throws.
                            hotKeyMaps.Add(new M_Model.M_HotKey_Map()
                            {
                                yuan = Exetension.GetHotKeyFromChar(item.Attributes["yuanhotkey"].InnerText),
                                to1 = Exetension.GetHotKeyFromChar(item.Attributes["to1hotkey"].InnerText),
                                to2 = Exetension.GetHotKeyFromChar(item.Attributes["to2hotkey"].InnerText)
                            });
                        }
                    }
                }
                return hotKeyMaps;
            }
            set
            {
                // Assigning null stores an empty list. The loop below then writes no children, so
                // every saved socket entry is cleared.
                hotKeyMaps = value ?? new List<M_Model.M_HotKey_Map>();
                XmlNode xmlNode = primaryConfig.GetOrCreateXmlNode("RALVELIO_Sockets");
                // Clears the old children and attributes first so that rewritten entries are not
                // appended to the previous ones.
                xmlNode.RemoveAll();
                foreach (var item in hotKeyMaps)
                {
                    XmlElement xe1 = primaryConfig.CreateXmlNode(xmlNode, "RALVELIO_Socket");
                    // Each hotkey is written as two integers, modifier then key. For example,
                    // Keys.ControlKey (17) with Keys.D (68) gives "17,68", and GetHotKeyFromChar
                    // has to parse that pair back on the next load. A null yuan, to1 or to2 throws
                    // here.
                    xe1.SetAttribute("yuanhotkey", "" + ((int)item.yuan.RealKeyModifier) + "," + ((int)item.yuan.Key));
                    xe1.SetAttribute("to1hotkey", "" + ((int)item.to1.RealKeyModifier) + "," + ((int)item.to1.Key));
                    xe1.SetAttribute("to2hotkey", "" + ((int)item.to2.RealKeyModifier) + "," + ((int)item.to2.Key));
                }
                // Save is called only after all children are rewritten. The other setters in this
                // file call only SetValueByKey.
                primaryConfig.Save();
                LogHelper.Log.Info("Save Config Files OK! ProcessId PID：" + Process.GetCurrentProcess().Id, null);
            }
        }

        /// <summary>
        /// 是设置随机启动
        /// </summary>
        public bool IsAutoRun
        {
            get
            {
                // A missing key reads as true, so auto-run counts as enabled until it is
                // explicitly set false.
                return primaryConfig.GetBool("IsAutoRun", true);
            }
            set
            {
                primaryConfig.SetValueByKey("IsAutoRun", value);
            }
        }

        /// <summary>
        /// 是否进程守护
        /// </summary>
        public bool IsProtectProcess
        {
            get
            {
                // Also defaults to true when the key is absent.
                return primaryConfig.GetBool("IsProtectProcess", true);
            }
            set
            {
                primaryConfig.SetValueByKey("IsProtectProcess", value);
            }
        }

        /// <summary>
        /// 悬浮窗大小类型
        /// </summary>
        public int IsXuanfuSizeType
        {
            get
            {
                // The size type defaults to 2 when nothing is stored. No range is checked here.
                return primaryConfig.GetInt("IsXuanfuSizeType", 2);
            }
            set
            {
                primaryConfig.SetValueByKey("IsXuanfuSizeType", value);
            }
        }

        /// <summary>
        /// 是否启动语音播报
        /// </summary>
        public bool IsStartVoliceService
        {
            get
            {
                return primaryConfig.GetBool("IsStartVoliceService", true);
            }
            set
            {
                primaryConfig.SetValueByKey("IsStartVoliceService", value);
            }
        }

        /// <summary>
        /// 语音播报方式
        /// </summary>
        public int SoundType
        {
            get
            {
                // Defaults to 0 when unset.
                return primaryConfig.GetInt("SoundType", 0);
            }
            set
            {
                primaryConfig.SetValueByKey("SoundType", value);
            }
        }

        /// <summary>
        /// 语音速度
        /// </summary>
        public int SoundSpeed
        {
            get
            {
                if (_loadSoundSpeed)
                {
                    // Only on the first read is the speed loaded from config and clamped to
                    // -4..4. For example, a stored 7 reads as 4 and a stored -9 as -4. Otherwise
                    // the last value held in _soundSpeed is returned as it is.
                    _soundSpeed = primaryConfig.GetInt("SoundSpeed", 0);
                    if (_soundSpeed < -4)
                        _soundSpeed = -4;
                    if (_soundSpeed > 4)
                        _soundSpeed = 4;
                    // Once the flag is cleared, later reads never consult config again. A value
                    // written to the SoundSpeed key by other code is not seen until the flag is
                    // reset.
                    _loadSoundSpeed = false;
                }

                return _soundSpeed;
            }
            set
            {
                // The setter keeps value unclamped in both the field and config, so an
                // out-of-range speed is returned raw; only the first read after a start clamps it.
                _soundSpeed = value;
                primaryConfig.SetValueByKey("SoundSpeed", value);
            }
        }

        /// <summary>
        /// 是否语音播报支付宝到账金额
        /// </summary>
        public int SoundAlipay
        {
            get
            {
                // Stored as an int flag rather than a bool, defaulting to 1 (on). SoundWX and
                // SoundYunShanFu follow the same convention.
                return primaryConfig.GetInt("SoundAlipay", 1);
            }
            set
            {
                primaryConfig.SetValueByKey("SoundAlipay", value);
            }
        }

        /// <summary>
        /// 是否语音播报微信到账金额
        /// </summary>
        public int SoundWX
        {
            get
            {
                return primaryConfig.GetInt("SoundWX", 1);
            }
            set
            {
                primaryConfig.SetValueByKey("SoundWX", value);
            }
        }

        /// <summary>
        /// 是否语音播报云闪付到账金额
        /// </summary>
        public int SoundYunShanFu
        {
            get
            {
                return primaryConfig.GetInt("SoundYunShanFu", 1);
            }
            set
            {
                primaryConfig.SetValueByKey("SoundYunShanFu", value);
            }
        }

        /// <summary>
        /// 接收成功自动关闭
        /// </summary>
        public bool ReceiveSuccessAutoClose
        {
            get
            {
                return primaryConfig.GetBool("ReceiveSuccessAutoClose", true);
            }
            set
            {
                primaryConfig.SetValueByKey("ReceiveSuccessAutoClose", value);
            }
        }

        /// <summary>
        ///  自动关闭时间
        /// </summary>
        public decimal CloseFormAutoTime
        {
            get
            {
                // Read as a decimal with a default of 1. No lower bound is enforced, so 0 or a
                // negative value passes through unchanged.
                return primaryConfig.GetDecimal("CloseFormAutoTime", 1);
            }
            set
            {
                primaryConfig.SetValueByKey("CloseFormAutoTime", value);
            }
        }

        /// <summary>
        /// 打印机类型
        /// </summary>
        public M_Model.M_PrinterType PrinterType
        {
            get
            {
                // The int is cast to the enum without validation, so a stored number with no
                // matching member still comes back as an M_PrinterType value.
                return (M_Model.M_PrinterType)primaryConfig.GetInt("PrinterType", 0);
            }
            set
            {
                primaryConfig.SetValueByKey("PrinterType", (int)value);
            }
        }

        /// <summary>
        /// 逻辑LPT1
        /// </summary>
        public string LPTNumber
        {
            get
            {
                // There is no default here. A stored value of a type other than string makes the
                // cast throw.
                return (string)primaryConfig.GetObjectByKey("LPTNumber");
            }
            set
            {
                primaryConfig.SetValueByKey("LPTNumber", value);
            }
        }

        /// <summary>
        /// 网口打印机端口号
        /// </summary>
        public int PrinterPort
        {
            get
            {
                // The network printer port defaults to 0 when unset and is not range-checked.
                return primaryConfig.GetInt("PrinterPort", 0);
            }
            set
            {
                primaryConfig.SetValueByKey("PrinterPort", value);
            }
        }

        /// <summary>
        /// 网口打印机Ip
        /// </summary>
        public string PrinterIP
        {
            get
            {
                return (string)primaryConfig.GetObjectByKey("PrinterIP");
            }
            set
            {
                primaryConfig.SetValueByKey("PrinterIP", value);
            }
        }

        /// <summary>
        /// 收款启用打印
        /// </summary>
        public bool PayPrintEnable
        {
            get
            {
                // Printing on payment is off unless explicitly enabled, and the refund setting
                // below works the same way.
                return primaryConfig.GetBool("PayPrintEnable", false);
            }
            set
            {
                primaryConfig.SetValueByKey("PayPrintEnable", value);
            }
        }

        /// <summary>
        /// 收款打印次数
        /// </summary>
        public int PayPrinterTime
        {
            get
            {
                // The print count defaults to 1. Zero or negative values are stored and returned
                // as given.
                return primaryConfig.GetInt("PayPrinterTime", 1);
            }
            set
            {
                primaryConfig.SetValueByKey("PayPrinterTime", value);
            }
        }

        /// <summary>
        /// 退款时启用打印
        /// </summary>
        public bool RefundPrinterEnable
        {
            get
            {
                return primaryConfig.GetBool("RefundPrinterEnable", false);
            }
            set
            {
                primaryConfig.SetValueByKey("RefundPrinterEnable", value);
            }
        }

        /// <summary>
        /// 退款打印次数
        /// </summary>
        public int RefundPrinterTime
        {
            get
            {
                return primaryConfig.GetInt("RefundPrinterTime", 1);
            }
            set
            {
                primaryConfig.SetValueByKey("RefundPrinterTime", value);
            }
        }

        /// <summary>
        /// 打印编码
        /// </summary>
        public Encoding PrinterEncodeing
        {
            get
            {
                // The encoding is resolved only on the first read and cached. Encoding.GetEncoding
                // throws for a stored name the runtime does not recognise.
                if (printerEncoding == null)
                {
                    string value = (string)primaryConfig.GetValueByKey("PrinterEncodeing", "GBK");
                    printerEncoding = Encoding.GetEncoding(value);
                }
                return printerEncoding;
            }
            set
            {
                // Null falls back to GBK. The encoding's BodyName is stored, and that name is what
                // GetEncoding receives on the next load once the cache is empty.
                printerEncoding = value ?? Encoding.GetEncoding("GBK");
                primaryConfig.SetValueByKey("PrinterEncodeing", printerEncoding.BodyName);
            }
        }

        /// <summary>
        /// 是否生成账单
        /// </summary>
        public bool IsPayWayBill
        {
            get
            {
                return primaryConfig.GetBool("IsPayWayBill", false);
            }
            set
            {
                primaryConfig.SetValueByKey("IsPayWayBill", value);
            }
        }

        /// <summary>
        /// 当前金额识别方式
        /// </summary>
        public M_Model.M_RecoginzeMoneyType CurrentMoneyRec
        {
            get
            {
                // The default of -1 is cast straight to the enum, so with no stored value callers
                // get -1 whether or not the enum defines it.
                return (M_Model.M_RecoginzeMoneyType)primaryConfig.GetInt("CurrentMoneyRec", -1);
            }
            set
            {
                primaryConfig.SetValueByKey("CurrentMoneyRec", (int)value);
            }
        }

        /// <summary>
        /// OCR窗口X位置
        /// </summary>
        public int OCRX
        {
            get
            {
                // The OCR window coordinates and size all default to 0 and are stored separately
                // under their own keys.
                return primaryConfig.GetInt("OCRX", 0);
            }
            set
            {
                primaryConfig.SetValueByKey("OCRX", value);
            }
        }

        /// <summary>
        /// OCR窗口Y位置
        /// </summary>
        public int OCRY
        {
            get
            {
                return primaryConfig.GetInt("OCRY", 0);
            }
            set
            {
                primaryConfig.SetValueByKey("OCRY", value);
            }
        }

        /// <summary>
        /// OCR窗口宽
        /// </summary>
        public int OCRWidth
        {
            get
            {
                return primaryConfig.GetInt("OCRWidth", 0);
            }
            set
            {
                primaryConfig.SetValueByKey("OCRWidth", value);
            }
        }

        /// <summary>
        /// OCR窗口高
        /// </summary>
        public int OCRHeight
        {
            get
            {
                return primaryConfig.GetInt("OCRHeight", 0);
            }
            set
            {
                primaryConfig.SetValueByKey("OCRHeight", value);
            }
        }

        /// <summary>
        /// OCR识别时间
        /// </summary>
        public int OCRMillSecond
        {
            get
            {
                // Defaults to 700 when no OCR interval is stored.
                return primaryConfig.GetInt("OCRMillSecond", 700);
            }
            set
            {
                primaryConfig.SetValueByKey("OCRMillSecond", value);
            }
        }

        /// <summary>
        /// 串口读条码等待时间
        /// </summary>
        public int LedSerialPortTimeOut
        {
            get
            {
                // Defaults to 200 when no serial timeout is stored.
                return primaryConfig.GetInt("LedSerialPortTimeOut", 200);
            }
            set
            {
                primaryConfig.SetValueByKey("LedSerialPortTimeOut", value);
            }
        }

        /// <summary>
        /// 串口发送LED显示文字
        /// </summary>
        public string LedSerialPortMoney
        {
            get
            {
                // Returns the stored text with no default. A non-string value makes the cast
                // throw.
                return (string)primaryConfig.GetObjectByKey("LedSerialPortMoney");
            }
            set
            {
                primaryConfig.SetValueByKey("LedSerialPortMoney", value);
            }
        }


        /// <summary>
        /// 监控串口正则表达式
        /// </summary>
        public string SerailMoitorSRegex
        {
            get
            {
                // Read-only. The pattern falls back to _serailMoitorSRegexDefault, and the key
                // changes only through other code writing to primaryConfig.
                return (string)primaryConfig.GetValueByKey("SerailMoitorSRegex", _serailMoitorSRegexDefault);
            }
        }

        /// <summary>
        /// ocr窗口支付类别
        /// </summary>
        public string OCRWindowClassInfo
        {
            get
            {
                // No default is supplied, and the setter stores the string as given.
                return (string)primaryConfig.GetObjectByKey("OCRWindowClassInfo");
            }
            set
            {
                primaryConfig.SetValueByKey("OCRWindowClassInfo", value);
            }
        }

        /// <summary>
        /// 控件窗体上次位置
        /// </summary>
        public Point FormControlPosionNew
        {
            get
            {
                // Point.Empty (0,0) doubles as the "not loaded" marker. A saved position of
                // exactly 0,0 is therefore reread and parsed from config on every access.
                if (lastPoint == Point.Empty)
                {
                    lastPoint = ((string)primaryConfig.GetObjectByKey("FormControlPosionNew")).ToPoint();
                }
                return lastPoint;
            }
            set
            {
                // Assigning Point.Empty here makes the next read reload the position from config
                // instead of returning the cached point.
                lastPoint = value;
                // Stored as "X,Y", e.g. a point at 120,45 becomes "120,45". ToPoint has
                // to read this format back.
                primaryConfig.SetValueByKey("FormControlPosionNew", value.X.ToString() + "," + value.Y.ToString());
            }
        }

        /// <summary>
        /// 控件窗体上次大小
        /// </summary>
        public Rectangle FormControlRectangleNew
        {
            get
            {
                // Rectangle.Empty is likewise the "not loaded" marker, so an all-zero rectangle is
                // reparsed on every read.
                if (formBounds == Rectangle.Empty)
                {
                    formBounds = ParseRectangle((string)primaryConfig.GetObjectByKey("FormControlRectangleNew"));
                }
                return formBounds;
            }
            set
            {
                formBounds = value;
                // Written as "X,Y,Width,Height". For example, a rectangle at 10,20 sized 300×200
                // becomes "10,20,300,200", which is the form ParseRectangle reads back in the
                // getter.
                primaryConfig.SetValueByKey("FormControlRectangleNew", string.Concat(value.X.ToString(), ",", value.Y.ToString(), ",", value.Width.ToString(), ",", value.Height.ToString()));
            }
        }

    }
}
