/*
 * Round-trips objects through Json.NET with TypeNameHandling.Objects, so GetJson writes each
 * object's type name and GetObject uses it to rebuild the original types; blank input gives null.
 */
using Newtonsoft.Json;

namespace Welbeno
{
    /// <summary>
    /// 对象与 JSON 互转，JSON 中带类型名，读回时还原为原类型
    /// </summary>
    public static class ObjectHelper
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects };

        public static string GetJson(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }

        public static object GetObject(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject(json, Settings);
        }
    }
}
