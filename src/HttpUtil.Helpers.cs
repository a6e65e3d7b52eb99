/*
 * Static forwarding helpers for HttpUtil: each one takes loosely typed object arguments, casts
 * them to the concrete type it expects, and makes a single call or member access on JSON tokens,
 * strings, log output, session context, login state or IP-address models. No helper keeps state of
 * its own. The static ones read or write shared GlobalMemory fields, so a value set here is seen
 * by every later reader in the process. A wrong argument type raises InvalidCastException at the
 * cast. A null context or model passes the cast and then fails with NullReferenceException at the
 * member access.
 */
using System;
using System.Linq;
using M_Model;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Security.Cryptography;
using System.Windows.Forms;
using Welbeno;
using LogFileHelper;


namespace GlobalParams
{
    public partial class HttpUtil :GlobalParams.HttpHelper.HttpUtilBase
    {
        /// <summary>
        /// Always returns false, so any caller branching on it takes the disabled path.
        /// </summary>
        internal static bool IsFeatureEnabled()
        {
            return false;
        }

        /// <summary>
        /// The explicit string-to-JToken conversion wraps the text as a JSON string value; it does
        /// not parse it, so "{}" becomes the string "{}", not an object. Use DeserializeJson to
        /// parse.
        /// </summary>
        internal static object ToJsonToken(object text)
        {
            return (JToken)(string)text;
        }

        /// <summary>
        /// The JObject indexer replaces any existing property of the same name, unlike
        /// AddJsonProperty, which rejects duplicates.
        /// </summary>
        internal static void SetJsonProperty(object target, object key, object value)
        {
            ((JObject)target)[(string)key] = (JToken)value;
        }

        internal static void LogError(object message, object exception)
        {
            LogHelper.Log.Error((string)message, (Exception)exception);
        }

        /// <summary>
        /// The JToken indexer takes a string key on a JObject and an int index on a JArray. On a
        /// plain value token it throws instead of returning null.
        /// </summary>
        internal static object GetTokenValue(object token, object key)
        {
            return ((JToken)token)[key];
        }

        /// <summary>
        /// Casts the argument back to HttpUtil so a caller holding only an object can reach the
        /// instance GetKey method.
        /// </summary>
        internal static object GetBaseKey(object util)
        {
            return ((HttpUtil)util).GetKey();
        }

        /// <summary>
        /// Blocks the calling thread for the whole interval; on the Windows Forms UI thread this
        /// freezes the window until it returns.
        /// </summary>
        internal static void SleepMilliseconds(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// The argument must be an actual string[]; null elements are joined as empty strings.
        /// </summary>
        internal static object ConcatStrings(object parts)
        {
            return string.Concat((string[])parts);
        }

        internal static int GetLoginType(object globalStatic)
        {
            return ((GlobalStatic)globalStatic).LoginType;
        }

        internal static object ConcatFour(object first, object second, object third, object fourth)
        {
            return string.Concat((string)first, (string)second, (string)third, (string)fourth);
        }

        internal static object ComputeMd5Hex(object text)
        {
            return EncryptHelper.Md5Hex((string)text);
        }

        internal static object GetVersion()
        {
            return GlobalMemory.Version;
        }

        internal static object GetSessionData(object context)
        {
            return ((ContextFactory)context).GetData();
        }

        internal static object GetCurrentUser()
        {
            return GlobalMemory.CurrentUser;
        }

        internal static void SetRealName(object people, object value)
        {
            ((M_People)people).RealName = (string)value;
        }

        /// <summary>
        /// Same shape as LogError and LogWarn; only the log level differs.
        /// </summary>
        internal static void LogFatal(object message, object exception)
        {
            LogHelper.Log.Fatal((string)message, (Exception)exception);
        }

        internal static object GetSessionId(object context)
        {
            return ((ContextFactory)context).GetId();
        }

        internal static object GetActivationLogin(object context)
        {
            return ((ContextFactory)context).ActivationLogin;
        }

        internal static void SetDeviceName(object value)
        {
            GlobalMemory.ChajianDeviceName = (string)value;
        }

        internal static void SetShopNumber(object value)
        {
            GlobalMemory.ShopNumber = (string)value;
        }

        /// <summary>
        /// Mirrors a value into GlobalStatic. Callers that also set GlobalMemory.ShopNumber through
        /// SetShopNumber keep the two copies in step themselves.
        /// </summary>
        internal static void SetLastLoginShopNo(object globalStatic, object value)
        {
            ((GlobalStatic)globalStatic).LastLoginShopNo = (string)value;
        }

        internal static void SetShopName(object value)
        {
            GlobalMemory.ShopName = (string)value;
        }

        internal static void SetLastLoginShopName(object globalStatic, object value)
        {
            ((GlobalStatic)globalStatic).LastLoginShopName = (string)value;
        }

        internal static void SetRollName(object people, object value)
        {
            ((M_People)people).RollName = (string)value;
        }

        internal static void SetLastLoginRoleName(object globalStatic, object value)
        {
            ((GlobalStatic)globalStatic).LastLoginRoleName = (string)value;
        }

        /// <summary>
        /// Shared flag in GlobalMemory; every later reader in the process sees the new value.
        /// </summary>
        internal static void SetIsSelectedStore(bool value)
        {
            GlobalMemory.IsSelectedStore = value;
        }

        internal static object GetShopNumber()
        {
            return GlobalMemory.ShopNumber;
        }

        /// <summary>
        /// JArray.Add appends at the end, so tokens stay in the order they are added.
        /// </summary>
        internal static void AddJsonToken(object array, object token)
        {
            ((JArray)array).Add((JToken)token);
        }

        /// <summary>
        /// The options decide whether empty entries between adjacent separators are kept. For
        /// "a,,b" split on ',', None gives three parts and RemoveEmptyEntries gives two.
        /// </summary>
        internal static object SplitString(object text, object separators, StringSplitOptions options)
        {
            return ((string)text).Split((char[])separators, options);
        }

        internal static object SerializeToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        internal static object GetSessionCode(object context)
        {
            return ((ContextFactory)context).GetCode();
        }

        /// <summary>
        /// Uses the string inequality operator, an ordinal, case-sensitive comparison. Two nulls
        /// count as equal, and null differs from "".
        /// </summary>
        internal static bool IsNotEqualString(object left, object right)
        {
            return (string)left != (string)right;
        }

        internal static object GetSessionTicket(object context)
        {
            return ((ContextFactory)context).GetTicket();
        }

        internal static object GetSessionTime(object context)
        {
            return ((ContextFactory)context).GetTime();
        }

        internal static object GetSessionStatus(object context)
        {
            return ((ContextFactory)context).GetStatus();
        }

        /// <summary>
        /// ToUpper without a culture uses the current thread culture, so results can differ between
        /// machine locales.
        /// </summary>
        internal static object ToUpperString(object text)
        {
            return ((string)text).ToUpper();
        }

        internal static object TrimString(object text)
        {
            return ((string)text).Trim();
        }

        /// <summary>
        /// Computes the 32-bit FNV-1a hash: start from the offset basis 2166136261, then for each
        /// UTF-16 char XOR it in and multiply by the prime 16777619. The multiply wraps modulo 2^32
        /// inside unchecked.
        /// </summary>
        internal static uint ComputeStringHash(object value)
        {
            string text = (string)value;
            // Null yields 0, while an empty string yields the offset basis 2166136261, so null and
            // "" hash differently.
            uint hash = 0u;
            if (text != null)
            {
                hash = 2166136261u;
                for (int i = 0; i < text.Length; i++)
                {
                    // Worked example for "a" (97): 0x811C9DC5 ^ 0x61 = 0x811C9DA4, and multiplying
                    // by 0x01000193 modulo 2^32 gives 0xE40C292C.
                    hash = unchecked((text[i] ^ hash) * 16777619u);
                }
            }
            return hash;
        }

        /// <summary>
        /// JObject.Add throws if a property with this name already exists; use SetJsonProperty to
        /// overwrite.
        /// </summary>
        internal static void AddJsonProperty(object target, object name, object value)
        {
            ((JObject)target).Add((string)name, (JToken)value);
        }

        internal static void LogWarn(object message, object exception)
        {
            LogHelper.Log.Warn((string)message, (Exception)exception);
        }

        internal static object GetSessionRole(object context)
        {
            return ((ContextFactory)context).GetRole();
        }

        /// <summary>
        /// Local wall-clock time, so values shift with the machine's time zone and daylight-saving
        /// changes.
        /// </summary>
        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        internal static object FormatDateTime(DateTime value)
        {
            return WelbenoCoreExtensions.ToDateTimeFormat(value);
        }

        internal static object GetSessionAccount(object context)
        {
            return ((ContextFactory)context).GetAccount();
        }

        internal static object GetSessionNick(object context)
        {
            return ((ContextFactory)context).GetNick();
        }

        internal static object GetUserName(object globalStatic)
        {
            return ((GlobalStatic)globalStatic).UserName;
        }

        internal static object GetSessionLevel(object context)
        {
            return ((ContextFactory)context).GetLevel();
        }

        /// <summary>
        /// Without a target type, Newtonsoft returns a JObject, JArray or JValue depending on the
        /// text. Null or empty input returns null, and malformed text throws JsonReaderException.
        /// </summary>
        internal static object DeserializeJson(object json)
        {
            return JsonConvert.DeserializeObject((string)json);
        }

        internal static object GetSessionToken(object context)
        {
            return ((ContextFactory)context).GetToken();
        }

        /// <summary>
        /// Returns the property value itself rather than calling a method, like GetActivationLogin.
        /// </summary>
        internal static object GetLoginByOpenId(object context)
        {
            return ((ContextFactory)context).LoginByOpenId;
        }

        internal static object GetSessionIdentity(object context)
        {
            return ((ContextFactory)context).GetIdentity();
        }

        internal static object GetSessionDevice(object context)
        {
            return ((ContextFactory)context).GetDevice();
        }

        internal static object GetSessionOrigin(object context)
        {
            return ((ContextFactory)context).GetOrigin();
        }

        internal static object GetSessionCookie(object context)
        {
            return ((ContextFactory)context).GetCookie();
        }

        internal static object GetSessionVersion(object context)
        {
            return ((ContextFactory)context).GetVersion();
        }

        internal static object GetSessionScope(object context)
        {
            return ((ContextFactory)context).GetScope();
        }

        internal static object GetSessionRegion(object context)
        {
            return ((ContextFactory)context).GetRegion();
        }

        internal static object GetSessionLanguage(object context)
        {
            return ((ContextFactory)context).GetLanguage();
        }

        internal static object GetSessionChannel(object context)
        {
            return ((ContextFactory)context).GetChannel();
        }

        internal static object GetSessionSource(object context)
        {
            return ((ContextFactory)context).GetSource();
        }

        internal static object GetSessionPlatform(object context)
        {
            return ((ContextFactory)context).GetPlatform();
        }

        internal static object GetSessionAgent(object context)
        {
            return ((ContextFactory)context).GetAgent();
        }

        internal static object GetSessionRefresh(object context)
        {
            return ((ContextFactory)context).GetRefresh();
        }

        internal static object GetSessionExpiry(object context)
        {
            return ((ContextFactory)context).GetExpiry();
        }

        internal static int GetStringLength(object text)
        {
            return ((string)text).Length;
        }

        internal static object GetSessionProfile(object context)
        {
            return ((ContextFactory)context).GetProfile();
        }

        internal static object GetVersionMinor()
        {
            return GlobalMemory.Version_Minor;
        }

        /// <summary>
        /// Returns the shared model instance. The SetIp, SetProvince, SetCity and SetArea helpers
        /// change it in place for all readers if given this object.
        /// </summary>
        internal static object GetIpAddressModel()
        {
            return GlobalMemory.M_IPAdress;
        }

        internal static object GetIp(object address)
        {
            return ((M_IPAdress)address).Ip;
        }

        internal static object GetProvince(object address)
        {
            return ((M_IPAdress)address).Province;
        }

        internal static object GetCity(object address)
        {
            return ((M_IPAdress)address).City;
        }

        internal static object GetArea(object address)
        {
            return ((M_IPAdress)address).Area;
        }

        internal static object GetSessionWallet(object context)
        {
            return ((ContextFactory)context).GetWallet();
        }

        /// <summary>
        /// Returns null when the property is absent, unlike GetTokenValue on a non-object token.
        /// </summary>
        internal static object GetJsonProperty(object target, object name)
        {
            return ((JObject)target)[(string)name];
        }

        internal static object GetSessionHeader(object context)
        {
            return ((ContextFactory)context).GetHeader();
        }

        /// <summary>
        /// Environment.OSVersion is reported by the runtime, and on newer Windows it can depend on
        /// the application manifest. GetOperatingSystemVersion and GetMajorVersion then extract its
        /// parts.
        /// </summary>
        internal static object GetOsVersion()
        {
            return Environment.OSVersion;
        }

        internal static object GetOperatingSystemVersion(object operatingSystem)
        {
            return ((OperatingSystem)operatingSystem).Version;
        }

        internal static int GetMajorVersion(object version)
        {
            return ((Version)version).Major;
        }

        /// <summary>
        /// Forwards the URL unchanged to HttpTransferData.HttpGetRaw, which does the request and
        /// returns the raw response.
        /// </summary>
        internal static object HttpGetRawData(object transfer, object url)
        {
            return ((HttpTransferData)transfer).HttpGetRaw((string)url);
        }

        internal static void SetIp(object address, object value)
        {
            ((M_IPAdress)address).Ip = (string)value;
        }

        internal static void SetProvince(object address, object value)
        {
            ((M_IPAdress)address).Province = (string)value;
        }

        internal static void SetCity(object address, object value)
        {
            ((M_IPAdress)address).City = (string)value;
        }

        internal static void SetArea(object address, object value)
        {
            ((M_IPAdress)address).Area = (string)value;
        }

        internal static object GetSessionCertificate(object context)
        {
            return ((ContextFactory)context).GetCertificate();
        }

        internal static object GetSessionSecret(object context)
        {
            return ((ContextFactory)context).GetSecret();
        }

        internal static object GetSessionNonce(object context)
        {
            return ((ContextFactory)context).GetNonce();
        }

        internal static object GetSessionSignature(object context)
        {
            return ((ContextFactory)context).GetSignature();
        }

        internal static object GetSessionRoute(object context)
        {
            return ((ContextFactory)context).GetRoute();
        }

        /// <summary>
        /// Forwards to LogSetup.Initialize. It is named as a startup step, so calling it before the
        /// logging helpers above is the natural order.
        /// </summary>
        internal static void RunStartupTask()
        {
            LogSetup.Initialize();
        }

        internal static void RunShutdownTask()
        {
            // Forwards to StartupHost.Shutdown; the paired counterpart of RunStartupTask.
            StartupHost.Shutdown();
        }
    }
}
