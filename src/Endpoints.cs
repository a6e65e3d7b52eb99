/*
 * Builds platform endpoint addresses from a JSON config file in the program directory. Each lookup
 * rereads and reparses the file, takes the BaseUrl entry and appends the path stored under the
 * requested key. Url and ContextFactory expose one key per member through ConfigHelper.Address,
 * which returns null for a missing key, so callers can tell an unconfigured endpoint from a
 * configured one. Nothing is cached, so edits to the file take effect on the next read, and a
 * missing or malformed file throws on every read. ContextFactory holds no state, so the shared
 * Default and any new instance give the same results.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GlobalParams
{
    /// <summary>
    /// 平台地址：程序目录下的 HF_configFile.config (JSON) 中的基地址与各接口路径
    /// </summary>
    public static class ConfigHelper
    {
        public const string ConfigFile = "HF_configFile.config";

        /// <summary>
        /// Reads the file from the application base directory rather than the working directory and
        /// parses it on every call; a key that is absent yields null.
        /// </summary>
        public static string Json(string file, string key)
        {
            JObject config = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)));
            return (string)config[key];
        }

        /// <summary>
        /// 基地址加接口路径；未配置的接口为 null
        /// </summary>
        internal static string Address(string key)
        {
            string path = Json(ConfigFile, key);
            // Plain string concatenation, so any slash between the two parts must come from the
            // config: base X with path /pay gives X/pay; with no BaseUrl entry the null base drops
            // out and the path alone is returned.
            return path == null ? null : BaseUrl.Url + path;
        }
    }

    public static class BaseUrl
    {
        public static string Url
        {
            // Rereads the config on each access, so no value is cached across calls.
            get { return ConfigHelper.Json(ConfigHelper.ConfigFile, "BaseUrl"); }
        }
    }

    public static class Url
    {
        /// <summary>
        /// Static counterparts of the ContextFactory properties, each one a fresh config read.
        /// </summary>
        public static string GetEmployeeList { get { return ConfigHelper.Address("GetEmployeeList"); } }

        public static string GetTermialList { get { return ConfigHelper.Address("GetTermialList"); } }

        public static string GetIotStatus { get { return ConfigHelper.Address("GetIotStatus"); } }

        public static string IotDeviceUrl { get { return ConfigHelper.Address("IotDeviceUrl"); } }

        public static string UpdateIotStatus { get { return ConfigHelper.Address("UpdateIotStatus"); } }
    }

    public class ContextFactory
    {
        /// <summary>
        /// Shared instance returned by GetContext; the class has no instance fields, so it answers
        /// exactly as any instance from CreateNewContext does.
        /// </summary>
        public static readonly ContextFactory Default = new ContextFactory();

        public static ContextFactory GetContext()
        {
            return Default;
        }

        public static ContextFactory CreateNewContext()
        {
            return new ContextFactory();
        }

        /// <summary>
        /// Each property or Get method looks up the key that matches its name without the Get
        /// prefix, and yields null when that key is not configured.
        /// </summary>
        public string SessionKey { get { return ConfigHelper.Address("SessionKey"); } }
        public string MngOrderList { get { return ConfigHelper.Address("MngOrderList"); } }
        public string CustGroupUriR003 { get { return ConfigHelper.Address("CustGroupUriR003"); } }
        public string CustGroupUriR004 { get { return ConfigHelper.Address("CustGroupUriR004"); } }
        public string LoginByRole { get { return ConfigHelper.Address("LoginByRole"); } }
        public string ActivationLogin { get { return ConfigHelper.Address("ActivationLogin"); } }
        public string LoginByOpenId { get { return ConfigHelper.Address("LoginByOpenId"); } }
        public string ChaoJiJiaoJieBanPre2Api { get { return ConfigHelper.Address("ChaoJiJiaoJieBanPre2Api"); } }
        public string ChaoJiJiaoJieBanSaveApi { get { return ConfigHelper.Address("ChaoJiJiaoJieBanSaveApi"); } }
        public string ChaoJiJiaoJieBanLieBiaoApi { get { return ConfigHelper.Address("ChaoJiJiaoJieBanLieBiaoApi"); } }
        public string ChaoJiJiaoJieBanLieBiaoXiangQingApi { get { return ConfigHelper.Address("ChaoJiJiaoJieBanLieBiaoXiangQingApi"); } }
        public string ChaoJiJJBUserListApi { get { return ConfigHelper.Address("ChaoJiJJBUserListApi"); } }
        public string ChaoJiJJBDeviceListApi { get { return ConfigHelper.Address("ChaoJiJJBDeviceListApi"); } }

        public string GetPayUrl() { return ConfigHelper.Address("PayUrl"); }
        public string GetRefundUrl() { return ConfigHelper.Address("RefundUrl"); }
        public string GetContextKey() { return ConfigHelper.Address("ContextKey"); }

        #region 其它接口地址
        /// <summary>
        /// Same lookup pattern as above, one config key per method.
        /// </summary>
        public string GetData() { return ConfigHelper.Address("Data"); }
        public string GetId() { return ConfigHelper.Address("Id"); }
        public string GetCode() { return ConfigHelper.Address("Code"); }
        public string GetTicket() { return ConfigHelper.Address("Ticket"); }
        public string GetTime() { return ConfigHelper.Address("Time"); }
        public string GetStatus() { return ConfigHelper.Address("Status"); }
        public string GetRole() { return ConfigHelper.Address("Role"); }
        public string GetAccount() { return ConfigHelper.Address("Account"); }
        public string GetNick() { return ConfigHelper.Address("Nick"); }
        public string GetLevel() { return ConfigHelper.Address("Level"); }
        public string GetToken() { return ConfigHelper.Address("Token"); }
        public string GetIdentity() { return ConfigHelper.Address("Identity"); }
        public string GetDevice() { return ConfigHelper.Address("Device"); }
        public string GetOrigin() { return ConfigHelper.Address("Origin"); }
        public string GetCookie() { return ConfigHelper.Address("Cookie"); }
        public string GetVersion() { return ConfigHelper.Address("Version"); }
        public string GetScope() { return ConfigHelper.Address("Scope"); }
        public string GetRegion() { return ConfigHelper.Address("Region"); }
        public string GetLanguage() { return ConfigHelper.Address("Language"); }
        public string GetChannel() { return ConfigHelper.Address("Channel"); }
        public string GetSource() { return ConfigHelper.Address("Source"); }
        public string GetPlatform() { return ConfigHelper.Address("Platform"); }
        public string GetAgent() { return ConfigHelper.Address("Agent"); }
        public string GetRefresh() { return ConfigHelper.Address("Refresh"); }
        public string GetExpiry() { return ConfigHelper.Address("Expiry"); }
        public string GetProfile() { return ConfigHelper.Address("Profile"); }
        public string GetWallet() { return ConfigHelper.Address("Wallet"); }
        public string GetHeader() { return ConfigHelper.Address("Header"); }
        public string GetCertificate() { return ConfigHelper.Address("Certificate"); }
        public string GetSecret() { return ConfigHelper.Address("Secret"); }
        public string GetNonce() { return ConfigHelper.Address("Nonce"); }
        public string GetSignature() { return ConfigHelper.Address("Signature"); }
        public string GetRoute() { return ConfigHelper.Address("Route"); }
        #endregion
    }
}
