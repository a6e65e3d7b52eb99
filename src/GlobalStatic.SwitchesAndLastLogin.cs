/*
 * Exposes switches, login-returned terminal settings and last-login values of GlobalStatic as
 * properties that read and write through config stores, plus file and text helpers. The switches
 * and terminal settings go through primaryConfig by key, each boolean with its own default, while
 * the last-login values go through named elements of _userConfig. The helpers take and return
 * object so callers can pass values untyped. They cast to string inside, so a non-string argument
 * throws InvalidCastException while null passes the cast.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GlobalParams
{
    public partial class GlobalStatic
    {
        #region 调试与支付开关

        /// <summary>
        /// 键盘调试
        /// </summary>
        public bool KeyBoardDebug
        {
            get
            {
                // The default false applies when the store has no usable value.
                return primaryConfig.GetBool("KeyBoardDebug", false);
            }
            set
            {
                primaryConfig.SetValueByKey("KeyBoardDebug", value);
            }
        }

        /// <summary>
        /// 是否启用支付
        /// </summary>
        public bool IsPayEnable
        {
            get
            {
                // Unlike the other switches, payment defaults to enabled.
                return primaryConfig.GetBool("IsPayEnable", true);
            }
            set
            {
                primaryConfig.SetValueByKey("IsPayEnable", value);
            }
        }

        /// <summary>
        /// 是否记录 HTTP 原始报文
        /// </summary>
        public bool LogHttpPostRaw
        {
            get
            {
                return primaryConfig.GetBool("LogHttpPostRaw", false);
            }
            set
            {
                primaryConfig.SetValueByKey("LogHttpPostRaw", value);
            }
        }

        #endregion

        #region 登录返回的终端设置

        /// <summary>
        /// 是否需要修改服务密码
        /// </summary>
        public string ServicePassword
        {
            // The string cast lets null through but throws if the store returns another type.
            get { return (string)primaryConfig.GetObjectByKey("ServicePassword"); }
            set { primaryConfig.SetValueByKey("ServicePassword", value); }
        }

        /// <summary>
        /// 密码校验
        /// </summary>
        public string PasswordValidate
        {
            get { return (string)primaryConfig.GetObjectByKey("PasswordValidate"); }
            set { primaryConfig.SetValueByKey("PasswordValidate", value); }
        }

        /// <summary>
        /// 过期提示
        /// </summary>
        public string ExpiredMsg
        {
            get { return (string)primaryConfig.GetObjectByKey("ExpiredMsg"); }
            set { primaryConfig.SetValueByKey("ExpiredMsg", value); }
        }

        /// <summary>
        /// 服务剩余天数
        /// </summary>
        public string ServiceExpiredDays
        {
            get { return (string)primaryConfig.GetObjectByKey("ServiceExpiredDays"); }
            set { primaryConfig.SetValueByKey("ServiceExpiredDays", value); }
        }

        /// <summary>
        /// 终端设置
        /// </summary>
        public string TerminalSetting
        {
            get { return (string)primaryConfig.GetObjectByKey("TerminalSetting"); }
            set { primaryConfig.SetValueByKey("TerminalSetting", value); }
        }

        #endregion

        #region 上次登录

        public string LastLoginShopNo
        {
            get { return this._userConfig.Element("LastLoginShopNo").Value; }
            set { this._userConfig.Element("LastLoginShopNo").Value = value; }
        }

        public string LastLoginShopName
        {
            get { return this._userConfig.Element("LastLoginShopName").Value; }
            set { this._userConfig.Element("LastLoginShopName").Value = value; }
        }

        public string LastLoginRoleName
        {
            get { return this._userConfig.Element("LastLoginRoleName").Value; }
            set { this._userConfig.Element("LastLoginRoleName").Value = value; }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 读 "X,Y,Width,Height"，无法解析时为 Rectangle.Empty
        /// </summary>
        private static Rectangle ParseRectangle(object text)
        {
            // A null argument becomes an empty string, which splits into one part and so returns
            // Empty; "10,20,300,40" gives Rectangle(10, 20, 300, 40), while "10,20,300" or any
            // non-integer part gives Empty.
            string[] parts = ((string)text ?? "").Split(',');
            int x, y, width, height;
            if (parts.Length == 4 && int.TryParse(parts[0], out x) && int.TryParse(parts[1], out y)
                && int.TryParse(parts[2], out width) && int.TryParse(parts[3], out height))
            {
                return new Rectangle(x, y, width, height);
            }
            return Rectangle.Empty;
        }

        internal static object CombinePaths(object first, object second)
        {
            // If second is a rooted path, Path.Combine returns it alone and drops first; a null
            // argument throws ArgumentNullException.
            return Path.Combine((string)first, (string)second);
        }

        /// <summary>
        /// 程序目录下的打印模板目录，不存在时创建
        /// </summary>
        internal static object GetPrinterTemplatePath()
        {
            // CreateDirectory returns the existing directory unchanged when it is already there,
            // so repeated calls do not fail.
            return Directory.CreateDirectory(Path.Combine(Application.StartupPath, "PrinterTemplate")).FullName;
        }

        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        internal static object ReadFileText(object path)
        {
            // Reads the whole file at once; a missing file throws FileNotFoundException.
            return File.ReadAllText((string)path);
        }

        internal static void WriteFileText(object path, object text)
        {
            // Creates the file or overwrites all of its contents.
            File.WriteAllText((string)path, (string)text);
        }

        #endregion
    }
}
