/*
 * Collects the constant field names and fixed values of the platform protocol, plus process-wide
 * static state. HFUploadInfo and ParamName supply JSON keys and message texts, and HF_AppID and
 * DeviceType return constant identifiers that requests carry. Core holds a flag set by the host
 * program, and GlobalMemory keeps shop, version, user and location data for the running process.
 */
using M_Model;

namespace GlobalParams
{
    /// <summary>
    /// 平台协议的字段名与取值
    /// </summary>
    public static class HFUploadInfo
    {
        /// <summary>
        /// The constant name differs from its value; this key is the same text as
        /// ParamName.KeyOpenId.
        /// </summary>
        public const string object_id = "openId";
        public const string token = "token";
        public const string ORDER_NO = "orderNo";
        public const string app_id = "app_id";
        public const string appid = "appid";
        public const string INDEXS_ID = "indexId";
        public const string code = "code";
        /// <summary>
        /// Result code value for success, distinct from the "1" status that HttpUtil.IsFail checks.
        /// </summary>
        public const string Success = "0000";
        public const string data = "data";
        public const string noResult = "noResult";
        public const string message = "message";
        public const string type = "type";
        public const string VERSION = "version";
        public const string userId = "userId";
        public const string materialCode = "material";
        public const string STARTTIME = "startTime";
        public const string ENDTIME = "endTime";
        public const string platDeviceNoList = "platDeviceNoList";
        public const string status = "status";
        public const string verifyToken = "verified";
        public const string isNotBindPhone = "notBindPhone";
        public const string strError = "账户未绑定手机号";
    }

    public static class ParamName
    {
        public const string KeyMerNoList = "merNoList";
        public const string KeyUserNoList = "userNoList";
        /// <summary>
        /// Differs from KeyUserNoList only by the leading underscore; the same holds for Key_OpId
        /// and KeyOpId.
        /// </summary>
        public const string Key_UserNoList = "_userNoList";
        public const string KeyIndexId = "indexId";
        public const string KeyOpenId = "openId";
        public const string KeyOpId = "opId";
        public const string Key_OpId = "_opId";
        public const string KeyUserId = "userId";
        public const string KeyUserName = "userName";
        public const string KeyType = "type";
        public const string KeyResultCode = "resultCode";
        public const string KeyResultMsg = "resultMsg";
        public const string KeyData = "data";
        public const string KeyTermList = "termList";
        /// <summary>
        /// Log message prefixes, not field names.
        /// </summary>
        public const string KeyDecryptData = "获取商户员工列表解密数据：";
        public const string KeyErrStart = "解析返回数据出错：";
    }

    public static class HF_AppID
    {
        public static string getAppID()
        {
            return "hfcashier";
        }
    }

    public static class DeviceType
    {
        public static string getDeviceType()
        {
            return "PC";
        }
    }

    public static class Core
    {
        /// <summary>
        /// 由宿主程序设置：为 1 时交接班历史只查本终端
        /// </summary>
        public static int Role_order;
    }

    /// <summary>
    /// 运行时状态
    /// </summary>
    public static class GlobalMemory
    {
        /// <summary>
        /// Static properties, so values last for the life of the process and start as null or false
        /// until set.
        /// </summary>
        public static string ShopNumber { get; set; }

        public static string ShopName { get; set; }

        public static string Version { get; set; }

        public static string Version_Minor { get; set; }

        public static M_People CurrentUser { get; set; }

        public static string ChajianDeviceName { get; set; }

        public static bool IsSelectedStore { get; set; }

        public static M_IPAdress M_IPAdress { get; set; }
    }
}
