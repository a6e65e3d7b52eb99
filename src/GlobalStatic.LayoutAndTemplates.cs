/*
 * Exposes the layout, virtual-port, payment and template settings of the partial GlobalStatic
 * class as properties backed either by primaryConfig keys or by template files. Most scalar
 * properties read or write a single config key on every access, and their integer and boolean
 * getters pass a default for when the key is absent. The parent rectangle, the four clear-table
 * lists and the four templates are instead cached in fields that are filled on first read and
 * refreshed by their setters. Clear-table lists travel through ParseClearTables and
 * SaveClearTables, which map each child element under a config path to one M_Model.M_ClearTable
 * and back. Templates are read from files under GetPrinterTemplatePath and seeded with a built-in
 * default when the file is missing or empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using Hulu;
using LogFileHelper;
using Newtonsoft.Json;

namespace GlobalParams
{
    public partial class GlobalStatic
    {
        #region 窗体参数

        /// <summary>
        /// 根据当前窗口接收微信消息的文本框的类名
        /// </summary>
        public string FormControlClassNameNew
        {
            // Read straight from primaryConfig on each get, with no field cache, unlike
            // FormControlPatrentRectangleNew below.
            get { return (string)primaryConfig.ValueGet("layout/formTextBox.ClassName"); }

            set { primaryConfig.ValueSet("layout/formTextBox.ClassName", value); }

        }

        /// <summary>
        /// 根据当前窗口接收微信消息的文本框的矩形区域
        /// </summary>
        public Rectangle FormControlPatrentRectangleNew
        {
            get
            {
                // Rectangle.Empty doubles as the "not loaded" marker, so a stored rectangle of
                // 0,0,0,0 is parsed again on every get.
                if (_parentBounds == Rectangle.Empty)
                {
                    _parentBounds = ParseRectangle(primaryConfig.ValueGet("layout/formTextBox.Parent.Rectangle"));
                }
                return _parentBounds;

            }

            set
            {
                // The cache is set before the config write, and the value is stored as
                // X,Y,Width,Height; a rectangle at 10,20 sized 300 by 400 becomes "10,20,300,400".
                _parentBounds = value;
                primaryConfig.ValueSet("layout/formTextBox.Parent.Rectangle",
                   string.Concat(value.X.ToString(), ",", value.Y.ToString(), ",", value.Width.ToString(), ",", value.Height.ToString()));
            }

        }

        public string FormControlParentClassNameNew
        {
            get { return (string)primaryConfig.ValueGet("layout/formTextBox.Parent.ClassName"); }

            set { primaryConfig.ValueSet("layout/formTextBox.Parent.ClassName", value); }

        }

        public string FormControlParentTextNew
        {
            get { return (string)primaryConfig.ValueGet("layout/formTextBox.Parent.Text"); }
            set { primaryConfig.ValueSet("layout/formTextBox.Parent.Text", value);}

        }

        /// <summary>
        /// 根据当前窗口接收消息的窗体的Text属性
        /// </summary>
        public string FormclassName
        {
            get { return (string)primaryConfig.ValueGet("layout/Form.Text"); }

            set { primaryConfig.ValueSet("layout/Form.Text", value); }

        }

        /// <summary>
        /// 根据微信窗口区域取得的窗口区域
        /// </summary>
        public string FormLoaction
        {
            get { return (string)primaryConfig.ValueGet("layout/Form.Location"); }

            set { primaryConfig.ValueSet("layout/Form.Location", value); }
        }

        /// <summary>
        ///窗口大小
        /// </summary>
        public string FormText
        {
            get { return (string)primaryConfig.ValueGet("layout/Form.Size"); }

            set { primaryConfig.ValueSet("layout/Form.Size", value); }

        }
        /// <summary>
        /// 根据微信窗口取得的GetWindowRect的index
        /// </summary>
        public string FormCindex
        {
            get { return (string)primaryConfig.ValueGet("layout/Form.Index"); }

            set { primaryConfig.ValueSet("layout/Form.Index", value); }

        }
        /// <summary>
        /// 窗口取值的容错范围
        /// </summary>
        public int FormErrorRange
        {
            // Falls back to 20 when the key is missing; the vertical range below uses its own key
            // with the same fallback.
            get { return primaryConfig.ValueGetInt("layout/FormErrorRange", 20); }

            set { primaryConfig.ValueSet("layout/FormErrorRange", value); }

        }

        /// <summary>
        /// 窗口取值的容错范围
        /// </summary>
        public int FormErrorRangeVertical
        {
            get { return primaryConfig.ValueGetInt("layout/FormErrorRange.Vertical", 20); }

            set { primaryConfig.ValueSet("layout/FormErrorRange.Vertical", value); }

        }

        /// <summary>
        /// 窗口显示模式
        /// </summary>
        public string FormWindowDisplay
        {
            // The key text "FormWindowDispaly" must stay as written to keep matching entries
            // already stored under it.
            get { return (string)primaryConfig.ValueGet("layout/FormWindowDispaly"); }

            set { primaryConfig.ValueSet("layout/FormWindowDispaly", value); }
        }
        /// <summary>
        /// 扫描读键盘时间(毫秒)
        /// </summary>
        public int FormTimeRead
        {
            // Falls back to 500 when no value is stored.
            get { return primaryConfig.ValueGetInt("layout/readTime", 500); }

            set { primaryConfig.ValueSet("layout/readTime", value); }
        }
        #endregion

        /// <summary>
        /// Turns every child element under the given config path into one M_ClearTable, in document
        /// order, so an element with no children yields an empty list.
        /// </summary>
        private List<M_Model.M_ClearTable> ParseClearTables(string path)
        {
            var ls = new List<M_Model.M_ClearTable>();
            var nodes = primaryConfig.GetOrCreateXmlNode(path).ChildNodes;
            foreach (XmlNode node in nodes)
            {
                // ToInt receives 1, 100, 0 and 0 for Index, TimeSpan, Way and Step; position is
                // the only attribute read through ?., so a missing one gives a null Location, and
                // enableHuitian counts as true only when it is exactly "True", the text
                // SaveClearTables writes.
                ls.Add(new M_Model.M_ClearTable
                {
                    Index = node.Attributes["lableText"].InnerText.ToInt(1),
                    TimeSpan = node.Attributes["waitTimeOut"].InnerText.ToInt(100),
                    Way = node.Attributes["waitWay"].InnerText.ToInt(0),
                    Step = node.Attributes["waitTimeStep"].InnerText.ToInt(0),
                    KeyGroup = node.Attributes["waitHotKey"].InnerText.GetHotKeyFromChar(),
                    Location = node.Attributes["position"]?.InnerText.ToPoint(),
                    EnableHuitian = node.Attributes["enableHuitian"].InnerText == "True"
                });
            }
            return ls;
        }

        /// <summary>
        /// Rebuilds the config element at the given path from the list, writing one "add" element
        /// per item, then saves the config file; it is the write side of ParseClearTables and uses
        /// the same attribute names.
        /// </summary>
        private void SaveClearTables(List<M_Model.M_ClearTable> lt, string node)
        {
            var tableNode = primaryConfig.GetOrCreateXmlNode(node);
            // Removing the old children first keeps the stored list equal to lt, so saving the
            // same list twice never duplicates entries.
            tableNode.RemoveAll();
            // The file is saved on every call, so a null or empty list clears what was stored.
            if (lt != null && lt.Count > 0)
            {
                foreach (var item in lt)
                {
                    var newNode = primaryConfig.CreateXmlNode(tableNode, "add");
                    newNode.SetAttribute("lableText", item.Index.ToString());
                    newNode.SetAttribute("waitTimeOut", item.TimeSpan.ToString());
                    newNode.SetAttribute("waitWay", item.Way.ToString());
                    newNode.SetAttribute("waitTimeStep", item.Step.ToString());
                    // The hotkey is stored as two integers, modifier first and then key, separated
                    // by a comma; GetHotKeyFromChar is what reads it back.
                    newNode.SetAttribute("waitHotKey", ((int)item.KeyGroup.RealKeyModifier) + "," + ((int)item.KeyGroup.Key));
                    // Omitting position for a null Location is what lets ParseClearTables return
                    // null for it again.
                    if (item.Location != null)
                    {
                        newNode.SetAttribute("position", item.Location.Value.X + "," + item.Location.Value.Y);
                    }
                    newNode.SetAttribute("enableHuitian", item.EnableHuitian ? "True" : "False");

                }
            }
            primaryConfig.Save();
            // This log line is written on every call and is prefixed with the process id.
            LogHelper.Log.Info(
                System.Diagnostics.Process.GetCurrentProcess().Id +
                ">------初始化<" + node + ">结束，执行插入操作完成！！！！！-------------", null);

        }
        /// <summary>
        /// Lazily parsed on first get and cached; the getter hands out the cached list itself, so
        /// edits made in place reach the config file only when a list is assigned back through the
        /// setter.
        /// </summary>
        public List<M_Model.M_ClearTable> ClearTableTongyong
        {
            get
            {
                if (clearTablesGeneral == null)
                {
                    clearTablesGeneral = ParseClearTables("ClearTable/Tongyong");
                }

                return clearTablesGeneral;
            }
            set
            {
                // Saving comes before caching; assigning null clears the stored node and the
                // cache, so the next get parses the now empty node and returns an empty list.
                SaveClearTables(value, "ClearTable/Tongyong");
                clearTablesGeneral = value;
            }
        }

        /// <summary>
        /// Same caching and saving rules as ClearTableTongyong, under "ClearTable/Zhifubao".
        /// </summary>
        public List<M_Model.M_ClearTable> ClearTableZhifubao
        {
            get
            {
                if (clearTablesAlipay == null)
                {
                    clearTablesAlipay = ParseClearTables("ClearTable/Zhifubao");
                }

                return clearTablesAlipay;
            }
            set
            {
                SaveClearTables(value, "ClearTable/Zhifubao");
                clearTablesAlipay = value;
            }
        }

        /// <summary>
        /// Same caching and saving rules as ClearTableTongyong, under "ClearTable/WeChat".
        /// </summary>
        public List<M_Model.M_ClearTable> ClearTableWeChat
        {
            get
            {
                if (clearTablesWeChat == null)
                {
                    clearTablesWeChat = ParseClearTables("ClearTable/WeChat");
                }

                return clearTablesWeChat;
            }
            set
            {
                SaveClearTables(value, "ClearTable/WeChat");
                clearTablesWeChat = value;
            }
        }

        /// <summary>
        /// Same caching and saving rules as ClearTableTongyong.
        /// </summary>
        public List<M_Model.M_ClearTable> ClearTableYunshanfu
        {
            get
            {
                if (clearTablesCloud == null)
                {
                    // The config path "ClearTable/UnionPay" differs from the property name; both
                    // getter and setter must use it to keep matching stored data.
                    clearTablesCloud = ParseClearTables("ClearTable/UnionPay");
                }

                return clearTablesCloud;
            }
            set
            {
                SaveClearTables(value, "ClearTable/UnionPay");
                clearTablesCloud = value;
            }
        }




        /// <summary>
        /// 虚拟串口参数
        /// </summary>   
        #region 虚拟串口参数
        /// <summary>
        /// 输入端设备端口名称
        /// </summary>
        public string VirtualPortNameIn
        {

            get { return (string)primaryConfig.ValueGet("VirtualPort/NameIn"); }

            set { primaryConfig.ValueSet("VirtualPort/NameIn", value); }
        }

        /// <summary>
        /// 输入端设备端口波特率
        /// </summary>
        public int VirtualPortBaurateIn
        {

            // Falls back to 9600 when no value is stored; the output baud rate below does the
            // same.
            get { return primaryConfig.ValueGetInt("VirtualPort/BaurateIn", 9600); }

            set { primaryConfig.ValueSet("VirtualPort/BaurateIn", value); }
        }

        /// <summary>
        /// 输出端设备端口名称
        /// </summary>
        public string VirtualPortNameOut
        {

            get { return (string)primaryConfig.ValueGet("VirtualPort/NameOut"); }

            set { primaryConfig.ValueSet("VirtualPort/NameOut", value); }
        }
        /// <summary>
        /// 输出端设备端口波特率
        /// </summary>
        public int VirtualPortBaurateOut
        {
            get { return primaryConfig.ValueGetInt("VirtualPort/BaurateOut", 9600); }

            set { primaryConfig.ValueSet("VirtualPort/BaurateOut", value); }
        }
        #endregion

        /// <summary>
        /// 微信收款是否可视标识
        /// </summary>
        public bool ReceiveMoenyVisable
        {

            // Reads as false when the key is absent.
            get { return primaryConfig.ValueGetBool("ReceiveMoeny/Visable", false); }

            set { primaryConfig.ValueSet("ReceiveMoeny/Visable", value); }
        }
        /// <summary>
        /// 授权码
        /// </summary>
        public string RegisterCode
        {

            get { return (string)primaryConfig.ValueGet("RegisterCode/RegisterCode"); }

            set { primaryConfig.ValueSet("RegisterCode/RegisterCode", value); }
        }

        /// <summary>
        /// 发送按钮超时
        /// </summary>
        public int Paid_sendkey_timeout
        {

            // Falls back to 100 when no value is stored.
            get { return primaryConfig.ValueGetInt("Paid/sendkey_timeout", 100); }

            set { primaryConfig.ValueSet("Paid/sendkey_timeout", value); }
        }
        /// <summary>
        /// 退款成功模板
        /// </summary>
        public string RefundMoneyTemplate
        {
            // Loads the template from the "refundMoneyTemplate" file on first use and caches it in
            // _refundMoneyTemplate.
            get
            {
                // An empty string counts as not loaded, just like null, so an emptied cache sends
                // the getter back to the file.
                if (string.IsNullOrEmpty(_refundMoneyTemplate))
                {
                    var path = (string)CombinePaths(GetPrinterTemplatePath(), "refundMoneyTemplate");
                    if (FileExists(path))
                    {
                        _refundMoneyTemplate = (string)ReadFileText(path);
                    }
                    if (string.IsNullOrEmpty(_refundMoneyTemplate))
                    {
                        // When the file is missing or empty, the built-in text is written to it,
                        // so later reads, including after a restart, come from the file.
                        _refundMoneyTemplate =
                        "你的微信尾号为{earphone}的号于{xpay-createtime}退款的{xpay-total_fee}元经已经通过微信原路进行退回，请注意查收\\\n再次感谢您的购买，我们会保持继续为您服务。\\\n点击<a href=\"{xpay-refreshUrl}\">此提示</a>手动校正余额。\"";
                        WriteFileText(path, _refundMoneyTemplate);
                    }
                }


                return _refundMoneyTemplate;
            }
            set
            {
                // The comparison is against the cached field; an equal value skips the file write,
                // and while the cache is still unloaded any non-null value is written.
                if (_refundMoneyTemplate != value)
                {
                    var path = (string)CombinePaths(GetPrinterTemplatePath(), "refundMoneyTemplate");
                    _refundMoneyTemplate = value;
                    WriteFileText(path, value);
                }
            }

        }

        /// <summary>
        /// 支付成功模板
        /// </summary>
        public string PaySuccessTemplate
        {
            // Same load, seed and cache pattern as RefundMoneyTemplate, using the
            // "PaySuccessTemplate" file and _paySuccessTemplate.
            get
            {
                if (string.IsNullOrEmpty(_paySuccessTemplate))
                {
                    var path = (string)CombinePaths(GetPrinterTemplatePath(), "PaySuccessTemplate");
                    if (FileExists(path))
                    {
                        _paySuccessTemplate = (string)ReadFileText(path);
                    }
                    if (string.IsNullOrEmpty(_paySuccessTemplate))
                    {
                        _paySuccessTemplate =
                        "交易时间：{xpay-createtime}<br />" +
                        "设备尾号：{earphone}<br />" +
                        "经作支付完成，请等待服务器再次核实!<br />" +
                        "备注信息：{xpay-remark}<br />" +
                        "刷新请<a href=\"{xpay-refreshUrl}\">点击此处</a>!";
                        WriteFileText(path, _paySuccessTemplate);
                    }
                }


                return _paySuccessTemplate;
            }
            set
            {
                // Only a changed value is written to the file, judged against the cache as in
                // RefundMoneyTemplate.
                if (_paySuccessTemplate != value)
                {
                    var path = (string)CombinePaths(GetPrinterTemplatePath(), "PaySuccessTemplate");
                    _paySuccessTemplate = value;
                    WriteFileText(path, value);
                }
            }

        }

        /// <summary>
        /// 换班日志模板
        /// </summary>
        public string ShiftTemplate
        {
            // Same load, seed and cache pattern as RefundMoneyTemplate, using the "shiftTemplate"
            // file and _shiftTemplate.
            get
            {
                if (string.IsNullOrEmpty(_shiftTemplate))
                {
                    var path = (string)CombinePaths(GetPrinterTemplatePath(), "shiftTemplate");
                    if (FileExists(path))
                    {
                        _shiftTemplate = (string)ReadFileText(path);
                    }
                    if (string.IsNullOrEmpty(_shiftTemplate))
                    {
                        _shiftTemplate = "交班Json格式:{<br />\"title\":\"交班日志(设备编号:{earphone})\",<br />\"moren\":\"{{inputname}}交班打印成功\",<br />\"id\":54}";
                        WriteFileText(path, _shiftTemplate);
                    }
                }


                return _shiftTemplate;
            }
            set
            {
                // Only a changed value is written to the file, judged against the cache as in
                // RefundMoneyTemplate.
                if (_shiftTemplate != value)
                {
                    var path = (string)CombinePaths(GetPrinterTemplatePath(), "shiftTemplate");
                    _shiftTemplate = value;
                    WriteFileText(path, value);
                }
            }

        }
        /// <summary>
        /// 换班日志模板内容
        /// </summary>
        public string ShiftTemplateDetails
        {
            // Same pattern as the other templates, using the "shiftTemplateDetails" file, but its
            // built-in default is an empty string.
            get
            {
                if (string.IsNullOrEmpty(_shiftTemplateDetails))
                {
                    var path = (string)CombinePaths(GetPrinterTemplatePath(), "shiftTemplateDetails");
                    if (FileExists(path))
                    {
                        _shiftTemplateDetails = (string)ReadFileText(path);
                    }
                    if (string.IsNullOrEmpty(_shiftTemplateDetails))
                    {
                        // Because the default is empty, the field stays empty after seeding; each
                        // later get finds it empty, reads the file again and, while the file is
                        // still empty, writes "" to it again.
                        _shiftTemplateDetails = "";
                        WriteFileText(path, _shiftTemplateDetails);
                    }
                }


                return _shiftTemplateDetails;
            }
            set
            {
                // Only a changed value is written to the file; assigning "" while the cache holds
                // "" writes nothing.
                if (_shiftTemplateDetails != value)
                {
                    var path = (string)CombinePaths(GetPrinterTemplatePath(), "shiftTemplateDetails");
                    _shiftTemplateDetails = value;
                    WriteFileText(path, value);
                }
            }

        }
    }
}
