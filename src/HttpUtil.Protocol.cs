/*
 * Supplies protocol helpers for HttpUtil requests and replies. Service addresses come from the
 * shared config lookup, and common fields stamp fixed app and device identifiers onto a request
 * object. A status counts as success only when it is exactly "1". The Set helpers cast untyped
 * arguments to GlobalStatic and string before storing login-returned terminal settings.
 */
using System;
using Newtonsoft.Json.Linq;

namespace GlobalParams
{
    public partial class HttpUtil : HttpHelper.HttpUtilBase
    {
        private string ServicePassword;
        private string PasswordValidate;
        private bool IsRefreshToken;

        #region 平台协议

        /// <summary>
        /// 平台服务的地址，如 "hbcommon"
        /// </summary>
        private static string GetURL(string name)
        {
            return ConfigHelper.Address(name);
        }

        /// <summary>
        /// 字段名以编号传递，平台按编号识别
        /// </summary>
        private static string LookupString(int id)
        {
            // Returns the number's decimal text: 12 gives "12".
            return id.ToString();
        }

        private static void AppendCommonParams(JObject postObj)
        {
            // The JObject indexer replaces existing values, so these two fields always end up
            // holding the fixed identifiers.
            postObj[HFUploadInfo.app_id] = HF_AppID.getAppID();
            postObj[HFUploadInfo.type] = DeviceType.getDeviceType();
        }

        private static string GetDefaultQueryValue()
        {
            return "ALL";
        }

        private bool IsFail(string status)
        {
            // Null, "0" or " 1" all count as failure.
            return status != "1";
        }

        private static string GetPhoneModel()
        {
            return Environment.OSVersion.VersionString;
        }

        #endregion

        #region 辅助方法

        internal static void SetExpiredMsg(object globalStatic, object value)
        {
            ((GlobalStatic)globalStatic).ExpiredMsg = (string)value;
        }

        /// <summary>
        /// Unlike its siblings, this one fetches its target through GetGlobalStatic instead of
        /// taking it as an argument.
        /// </summary>
        internal static void SetPorExp(object value)
        {
            ((GlobalStatic)GetGlobalStatic()).ServiceExpiredDays = (string)value;
        }

        internal static void SetServicePassword(object globalStatic, object value)
        {
            ((GlobalStatic)globalStatic).ServicePassword = (string)value;
        }

        internal static void SetPasswordValidate(object globalStatic, object value)
        {
            ((GlobalStatic)globalStatic).PasswordValidate = (string)value;
        }

        internal static void SetTerminalSetting(object globalStatic, object value)
        {
            ((GlobalStatic)globalStatic).TerminalSetting = (string)value;
        }

        #endregion
    }
}
