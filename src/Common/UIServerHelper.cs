/*
 * Stores a named string under Software\GlobalParams in the current user's registry, where
 * CreateSubKey opens the key or creates it when it is absent.
 */
using Microsoft.Win32;

namespace Common
{
    public static class UIServerHelper
    {
        /// <summary>
        /// 写入当前用户注册表 Software\GlobalParams 下的值
        /// </summary>
        public static void WriteRegistryValue(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\GlobalParams"))
            {
                key.SetValue(name, value);
            }
        }
    }
}
