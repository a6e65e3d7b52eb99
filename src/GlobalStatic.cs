/*
 * Keeps the application's settings in one lazily created, process-wide object backed by two
 * ConfigXml documents in the startup directory: a user file and a primary file. Most properties
 * read or write a named element every time they are accessed, so a setter's value goes straight
 * into the document. Numeric values fall back to a fixed number when parsing fails, and boolean
 * values use GetValueBoolean with a per-property fallback. The start point, money-receive point
 * and password are cached in fields after their first read. ResetDefault assigns defaults through
 * the public properties rather than the fields, so each default passes through the same setter
 * logic as a normal change.
 */
using System;
using Hulu;
namespace GlobalParams
{
    public partial class GlobalStatic
    {
        #region 私有字段

        /// <summary>
        /// Lock object used only by Instance, so that two threads racing on first access cannot
        /// each build their own GlobalStatic.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Filled on the first read of Instance and never cleared here, so every caller shares the
        /// same config objects and caches.
        /// </summary>
        private static GlobalStatic _instance;
        private Welbeno.ConfigXml _userConfig;
        /// <summary>
        /// Holds screen positions, the Start and MoneyReceivePoint elements, while _userConfig
        /// holds login and behaviour settings.
        /// </summary>
        private Welbeno.ConfigXml primaryConfig;
        /// <summary>
        /// Point.Empty means not loaded yet. A saved point of exactly (0,0) equals Empty, so it is
        /// read again from the config on every get.
        /// </summary>
        private System.Drawing.Point _startPoint = System.Drawing.Point.Empty;
        private System.Drawing.Point _moneyReceivePoint = System.Drawing.Point.Empty;
        /// <summary>
        /// Null means the password has not been read yet. The UserPwd getter fills this field and
        /// the setter overwrites it.
        /// </summary>
        private string _userPWD;
        private System.Collections.Generic.List<System.Tuple<string, string, string>> _payWayRegex;
        private M_Model.M_HotKey _keyReceiveMoeny;
        private M_Model.M_HotKey _keyCloseForm;
        private M_Model.M_HotKey _keyOpenSet;
        private M_Model.M_HotKey _keyDetailPort;
        private M_Model.M_HotKey _keyNumberOne;
        private M_Model.M_HotKey _keyNumberTwo;
        private M_Model.M_HotKey _keyJiaojieban;
        private M_Model.M_HotKey _keysOrderDetail;
        private M_Model.M_HotKey _keysReceiveMoeny;
        private M_Model.M_HotKey _keySumPage;
        private M_Model.M_HotKey _keyReFundPage;
        private M_Model.M_HotKey _keyHideShowKeyBoard;
        private M_Model.M_HotKey _keyLockPort;
        private M_Model.M_HotKey _keyOpenTool;
        private M_Model.M_HotKey _keyPrevious;
        private M_Model.M_HotKey _keyNext;
        private System.Collections.Generic.List<M_Model.M_HotKey_Map> hotKeyMaps;
        private int _soundSpeed;
        private bool _loadSoundSpeed = true;
        private System.Text.Encoding printerEncoding;
        private string _defaultName = "DEFAULT_NAME";
        private System.Drawing.Point lastPoint = System.Drawing.Point.Empty;
        private System.Drawing.Rectangle formBounds = System.Drawing.Rectangle.Empty;
        private System.Drawing.Rectangle _parentBounds = System.Drawing.Rectangle.Empty;
        private System.Collections.Generic.List<M_Model.M_ClearTable> clearTablesWeChat;
        private System.Collections.Generic.List<M_Model.M_ClearTable> clearTablesGeneral;
        private System.Collections.Generic.List<M_Model.M_ClearTable> clearTablesAlipay;
        private System.Collections.Generic.List<M_Model.M_ClearTable> clearTablesCloud;
        private string _formClassNameText = "";
        private string _formTextValue = "";
        private string _formCindexText = "";
        private string _formWindowText = "";
        private string _lastMessage = "";
        private M_Model.M_TicketSet _payTicketSet;
        private M_Model.M_TicketSet _refundTicketSet;
        private M_Model.M_TicketSet _shiftTicketSet;
        private string _defaultCode = "DEFAULT_CODE";
        private string _defaultFormat = "DEFAULT_FORMAT";
        private M_Model.DisturbImage _disturbImage;
        private bool _isVisible = true;
        private int _intCount;
        private string[] _stringItems;
        private M_Model.M_ScanCodeKey_Map _scanCodeKeyMap;
        private int _intIndex;
        private bool _isActive = true;
        private string _refundMoneyTemplate;
        private string _paySuccessTemplate;
        private string _shiftTemplate;
        private string _shiftTemplateDetails;
        private string _serailMoitorSRegexDefault;

        #endregion

        #region 单例

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops a second thread that waited on the lock from constructing again.
        /// </summary>
        public static GlobalStatic Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new GlobalStatic();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to create the object. It logs the current
        /// directory, but both config files are located from Application.StartupPath, which can be
        /// a different folder.
        /// </summary>
        private GlobalStatic()
        {
            LogFileHelper.LogHelper.WriteLog("LOG_MESSAGE" + System.Environment.CurrentDirectory);
            this._userConfig = new Welbeno.ConfigXml(System.Windows.Forms.Application.StartupPath, "USER_CONFIG_FILE", "USER_CONFIG_ROOT");
            this.primaryConfig = new Welbeno.ConfigXml(System.Windows.Forms.Application.StartupPath, "CONFIG_FILE", null);
        }

        #endregion

        /// <summary>
        /// 恢复默认设置
        /// </summary>
        public void ResetDefault()
        {
            // Goes through property setters, so values such as IsRecordPWD = false are written
            // into the user config at once. UserName, UserPwd, LoginType, ProxyPort and FirstLogin
            // are not touched here and keep their stored values.
            IgnoreVersion = "";
            ProxyIP = "";
            IsRecordPWD = false;
            IsAutoLogin = false;
            ScanCodeAutoMoneyPage = true;
            ReceiveMoneyPageScanCodeAutoReceive = false;
            EnableUsbScanCode = true;
            ScanCodeTimeOut = 50;
            EnabelSerialPortScanCode = false;
            SerialPortScanCodeName = "";
            // Hot keys are replaced with new M_HotKey objects. Only KeyHideShowKeyBoard (Tab),
            // KeyCloseForm (Escape) and KeyReceiveMoeny (Return) get an explicit Key; the rest
            // keep M_HotKey's default.
            KeysReceiveMoeny = new M_Model.M_HotKey();
            KeysOrderDetail = new M_Model.M_HotKey();
            KeyJiaojieban = new M_Model.M_HotKey();
            KeyHideShowKeyBoard = new M_Model.M_HotKey { Key = System.Windows.Forms.Keys.Tab };
            KeyReFundPage = new M_Model.M_HotKey();
            KeySumPage = new M_Model.M_HotKey();
            KeyCloseForm = new M_Model.M_HotKey { Key = System.Windows.Forms.Keys.Escape };
            KeyReceiveMoeny = new M_Model.M_HotKey { Key = System.Windows.Forms.Keys.Return };
            KeyOpenSet = new M_Model.M_HotKey();
            KeyDetailPort = new M_Model.M_HotKey();
            KeyNumberTwo = new M_Model.M_HotKey();
            IsProtectProcess = true;
            IsXuanfuSizeType = 2;
            IsStartVoliceService = true;
            SoundType = 0;
            ReceiveSuccessAutoClose = true;
            PrinterType = default(M_Model.M_PrinterType);
            LPTNumber = "LPT_PORT";
            PrinterPort = 9600;
            PrinterIP = "";
            PayPrintEnable = false;
            PayPrinterTime = 1;
            RefundPrinterEnable = false;
            RefundPrinterTime = 1;
            CloseFormAutoTime = decimal.One;
            PrinterEncodeing = null;
            IsPayWayBill = true;
            CurrentMoneyRec = default(M_Model.M_RecoginzeMoneyType);
            OCRX = 0;
            OCRY = 0;
            OCRWidth = 10;
            OCRHeight = 10;
            OCRMillSecond = 700;
            LedSerialPortMoney = "";
            FormclassName = "";
            FormLoaction = "FORM_LOCATION";
            FormText = "";
            FormCindex = "";
            FormErrorRange = 20;
            FormErrorRangeVertical = 20;
            FormWindowDisplay = "";
            FormTimeRead = 500;
            ClearTableTongyong = new System.Collections.Generic.List<M_Model.M_ClearTable>();
            ClearTableZhifubao = new System.Collections.Generic.List<M_Model.M_ClearTable>();
            ClearTableWeChat = new System.Collections.Generic.List<M_Model.M_ClearTable>();
            ClearTableYunshanfu = new System.Collections.Generic.List<M_Model.M_ClearTable>();
            VirtualPortNameIn = "";
            VirtualPortBaurateIn = 9600;
            VirtualPortNameOut = "";
            VirtualPortBaurateOut = 9600;
            ReceiveMoenyVisable = false;
            Paid_sendkey_timeout = 100;
            RefundMoneyTemplate = "";
            PaySuccessTemplate = "";
            ShiftTemplate = "";
            KeyBoardDebug = false;
            IsPayEnable = true;
            LogHttpPostRaw = false;
        }

        #region 公有属性
         
        /// <summary>
        /// The stored point is loaded once from the Start element. On every get the cached point is
        /// then passed through ScreenHelper.GetScreenPoint and the result is stored back, so the
        /// field holds the adjusted value.
        /// </summary>
        public System.Drawing.Point StartPoint
        {
            get
            {
                if(_startPoint == System.Drawing.Point.Empty)
                {
                    _startPoint = this.primaryConfig.Element("Start").Value.ToPoint();
                }
                _startPoint = ScreenHelper.GetScreenPoint(_startPoint);
                return _startPoint;
            }
            set
            {
                // The value is adjusted before both caching and saving, then written as "X,Y". For
                // example, (120, 45) is stored as "120,45", the text the getter converts back with
                // ToPoint.
                _startPoint = ScreenHelper.GetScreenPoint(value);
                this.primaryConfig.Element("Start").Value = _startPoint.X.ToString() + "," + _startPoint.Y.ToString();
            }
        }



        /// <summary>
        /// Follows the same pattern as StartPoint: a lazy load from MoneyReceivePoint, adjustment
        /// on every get, and the setter saving the adjusted point as "X,Y".
        /// </summary>
        public System.Drawing.Point MoneyReceivePoint
        {
            get
            {
                if(_moneyReceivePoint == System.Drawing.Point.Empty)
                {
                    _moneyReceivePoint = this.primaryConfig.Element("MoneyReceivePoint").Value.ToPoint();
                }
                _moneyReceivePoint = ScreenHelper.GetScreenPoint(_moneyReceivePoint);
                return _moneyReceivePoint;
            }
            set
            {
                _moneyReceivePoint = ScreenHelper.GetScreenPoint(value);
                primaryConfig.Element("MoneyReceivePoint").Value = _moneyReceivePoint.X.ToString() + "," + _moneyReceivePoint.Y.ToString();
            }
        }




        #endregion

        #region 用户配置信息


        /// <summary>
        /// Plain string pass-through with no cache; each get reads the element again, so changes
        /// made elsewhere in the document show up immediately.
        /// </summary>
        public string IgnoreVersion
        {
            get
            {
                return this._userConfig.Element("IgnoreVersion").Value;
            }
            set
            {
                this._userConfig.Element("IgnoreVersion").Value = value;
            }
        }
        public string ProxyIP
        {
            get
            {
                 return this._userConfig.Element("ProxyIP").Value;
            }
            set
            {
                 this._userConfig.Element("ProxyIP").Value = value;
            }
        }
        /// <summary>
        /// Parses the stored text each time. "8080" gives 8080, while empty, non-numeric or
        /// out-of-range text such as "99999999999" makes TryParse fail and returns 9600. TryParse
        /// also accepts a negative such as "-1".
        /// </summary>
        public int ProxyPort
        {
            get
            {
                int port = 0;
                if(int.TryParse(this._userConfig.Element("ProxyPort").Value,out port))
                {
                    return port;
                }
                return 9600;
            }
            set
            {
                this._userConfig.Element("ProxyPort").Value = value.ToString();
            }
        }
        /// <summary>
        /// 登录方式
        /// </summary>
        public int LoginType
        {
            get
            {
                int loginType = 1;
                if (Int32.TryParse(this._userConfig.Element("LoginType").Value, out loginType))
                {
                    return loginType;
                }
                return 1;
            }
            set
            {
                this._userConfig.Element("LoginType").Value = value.ToString();
            }
        }


        /// <summary>
        /// 是否记住密码
        /// </summary>
        public bool IsRecordPWD 
        {
            get
            {
                // False is passed to GetValueBoolean, the same value ResetDefault assigns.
                // UserPwd's setter reads this property to decide whether to save the password.
                return this._userConfig.Element("IsRecordPWD").GetValueBoolean(false);
            }
            set
            {
                this._userConfig.Element("IsRecordPWD").SetOrAddValueBoolean(value);
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get
            {
                return this._userConfig.Element("UserName").Value;
            }
            set
            {
                this._userConfig.Element("UserName").Value = value;
            }

        }

        /// <summary>
        /// 密码
        /// </summary>
        public string UserPwd
        {
            // The first get copies the stored password into _userPWD and later gets return that
            // copy without reading the file. If the stored value is null, the cache stays null and
            // the element is read again next time.
            get
            {
                if(_userPWD != null)
                {
                    return _userPWD;
                }
                string val = this._userConfig.Element("UserPwd").Value;
                _userPWD = val;
                return _userPWD;
            }
            // _userPWD is always updated, so the running session keeps the new password even when
            // it is not saved. The password is saved only if IsRecordPWD is true or LoginType is
            // 1. For example, IsRecordPWD false with LoginType 2 writes null, while IsRecordPWD
            // false with LoginType 1 still saves it. Both flags are read at the moment of the set,
            // so turning IsRecordPWD on afterwards does not save an earlier password.
            set
            {
                _userPWD = value;
                if(IsRecordPWD == false && LoginType != 1)
                {
                    this._userConfig.Element("UserPwd").Value = null;
                    return;
                }
                this._userConfig.Element("UserPwd").Value = value;
            }

        }

        public bool IsAutoLogin
        {
            get
            {
                return _userConfig.Element("IsAutoLogin").GetValueBoolean(false);
            }
            set
            {
                _userConfig.Element("IsAutoLogin").SetOrAddValueBoolean(value);
            }
        }


        /// <summary>
        /// 第一次登录
        /// </summary>
        public bool FirstLogin
        {
            // Falls back to true, so a config with no usable value is treated as a first login.
            get
            {
                return this._userConfig.Element("FirstLogin").GetValueBoolean(true);
            }
            set
            {
                _userConfig.Element("FirstLogin").SetOrAddValueBoolean(value);
            }
        }


        /// <summary>
        /// Falls back to true, matching the value ResetDefault writes.
        /// </summary>
        public bool ScanCodeAutoMoneyPage
        {
            get
            {
                return this._userConfig.Element("ScanCodeAutoMoneyPage").GetValueBoolean(true);
            }
            set
            {
                this._userConfig.Element("ScanCodeAutoMoneyPage").SetOrAddValueBoolean(value);
            }
        }

        /// <summary>
        /// 收款页面扫码枪扫到二维码自动收款
        /// </summary>
        public bool ReceiveMoneyPageScanCodeAutoReceive 
        {
            // Falls back to false, matching ResetDefault, so automatic receiving after a scan
            // stays off unless it was explicitly enabled.
            get
            {
                return this._userConfig.Element("ReceiveMoneyPageScanCodeAutoReceive").GetValueBoolean(false);
            }
            set
            {
                this._userConfig.Element("ReceiveMoneyPageScanCodeAutoReceive").SetOrAddValueBoolean(value);
            }
        }
        #endregion
    }
}
