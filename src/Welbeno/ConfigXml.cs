/*
 * Keeps settings in one XML file, creating the directory and, when the file is absent, a file
 * holding just an empty root element. Keys are slash-separated element paths under the root: reads
 * walk them child by child, and writes create missing elements along the way. IConvertible values
 * are stored as invariant-culture text, and other objects as JSON flagged with an object attribute
 * so reads can turn them back through ObjectHelper. Every set or delete saves the whole document
 * at once, and ConfigElement is a handle that reads and writes one key through its owner.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Welbeno
{
    /// <summary>
    /// 程序目录下的一个 XML 配置文件。键为根节点下的路径，如 "layout/readTime"；
    /// 值为节点文本，非基本类型的对象以带类型名的 JSON 保存。每次写入即存盘。
    /// </summary>
    public class ConfigXml
    {
        private const string ObjectAttribute = "object";
        private readonly string _path;
        private readonly XmlDocument _doc = new XmlDocument();

        public ConfigXml(string dir, string file, string root)
        {
            Directory.CreateDirectory(dir);
            _path = Path.Combine(dir, file);
            if (File.Exists(_path))
            {
                _doc.Load(_path);
            }
            else
            {
                // A null root name falls back to "configuration", and the new file is written at
                // once.
                _doc.AppendChild(_doc.CreateElement(root ?? "configuration"));
                Save();
            }
        }

        public ConfigElement Element(string name)
        {
            return new ConfigElement(this, name);
        }

        #region 按键读写

        public object GetObjectByKey(string key)
        {
            XmlElement node = GetXmlNode(key) as XmlElement;
            if (node == null)
            {
                return null;
            }
            // Missing paths and non-element nodes give null; plain values come back as text, so an
            // int stored as 80 reads back as "80".
            return node.HasAttribute(ObjectAttribute) ? ObjectHelper.GetObject(node.InnerText) : node.InnerText;
        }

        public object GetValueByKey(string key, object defaultValue)
        {
            // The default replaces only a missing node; an empty element returns an empty string.
            return GetObjectByKey(key) ?? defaultValue;
        }

        public T GetConfigValue<T>(string key, T defaultValue)
        {
            XmlNode node = GetXmlNode(key);
            if (node == null)
            {
                return defaultValue;
            }
            try
            {
                // "True" becomes true and "80" becomes 80. "abc", or "1" read as bool, fails with
                // FormatException and gives the default, but a number too large for T throws
                // OverflowException, which is not caught.
                return (T)Convert.ChangeType(node.InnerText, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// null 删除该键；字符串与数值存为文本，其它对象存为 JSON
        /// </summary>
        public void SetValueByKey(string key, object value)
        {
            if (value == null)
            {
                XmlNode old = GetXmlNode(key);
                if (old != null)
                {
                    // Only the leaf is removed; parent elements left empty stay in place.
                    old.ParentNode.RemoveChild(old);
                }
            }
            else
            {
                XmlElement node = GetOrCreateXmlNode(key);
                if (value is IConvertible)
                {
                    node.RemoveAttribute(ObjectAttribute);
                    // Convert.ToString writes booleans as "True" or "False", which GetConfigValue
                    // reads back.
                    node.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    node.SetAttribute(ObjectAttribute, "true");
                    node.InnerText = ObjectHelper.GetJson(value);
                }
            }
            // Saves even when nothing changed, such as when deleting an absent key.
            Save();
        }

        public void SetConfigValue(string key, object value)
        {
            SetValueByKey(key, value);
        }

        public bool GetBool(string key, bool defaultValue)
        {
            return GetConfigValue(key, defaultValue);
        }

        public int GetInt(string key, int defaultValue)
        {
            return GetConfigValue(key, defaultValue);
        }

        public decimal GetDecimal(string key, decimal defaultValue)
        {
            return GetConfigValue(key, defaultValue);
        }

        #endregion

        #region 按路径读写

        public object ValueGet(string path)
        {
            return GetObjectByKey(path);
        }

        public void ValueSet(string path, object value)
        {
            SetValueByKey(path, value);
        }

        public int ValueGetInt(string path, int defaultValue)
        {
            return GetConfigValue(path, defaultValue);
        }

        public bool ValueGetBool(string path, bool defaultValue)
        {
            return GetConfigValue(path, defaultValue);
        }

        #endregion

        #region 节点

        public XmlNode GetXmlNode(string path)
        {
            XmlNode node = _doc.DocumentElement;
            foreach (string name in path.Split('/'))
            {
                // The indexer returns the first child element with that name, so later duplicates
                // are never reached.
                node = node[name];
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        public XmlElement GetOrCreateXmlNode(string path)
        {
            XmlElement node = _doc.DocumentElement;
            foreach (string name in path.Split('/'))
            {
                node = node[name] ?? CreateXmlNode(node, name);
            }
            return node;
        }

        public XmlElement CreateXmlNode(XmlNode parent, string name)
        {
            XmlElement node = _doc.CreateElement(name);
            parent.AppendChild(node);
            return node;
        }

        public void Save()
        {
            _doc.Save(_path);
        }

        #endregion
    }

    /// <summary>
    /// Element(name) 返回的值
    /// </summary>
    public class ConfigElement
    {
        private readonly ConfigXml _owner;
        private readonly string _name;

        public ConfigElement(ConfigXml owner, string name)
        {
            _owner = owner;
            _name = name;
        }

        public string Value
        {
            // A missing key reads as null; setting null deletes the key.
            get { return (string)_owner.GetObjectByKey(_name); }
            set { _owner.SetValueByKey(_name, value); }
        }

        public bool GetValueBoolean(bool defaultValue)
        {
            // Same parsing and fallbacks as GetConfigValue.
            return _owner.GetConfigValue(_name, defaultValue);
        }

        public void SetOrAddValueBoolean(bool value)
        {
            _owner.SetValueByKey(_name, value);
        }
    }
}
