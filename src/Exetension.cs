/*
 * Converts hotkeys between M_HotKey objects and two text forms: readable Keys names such as
 * "Control+A", and numeric codes such as "131072+65". GetHotKeyChar and ConvertHotKey handle the
 * named form, with ConvertHotKey using GetKeysChar and GetKey to turn each name into a Keys value.
 * GetHotKeyCode and GetHotKeyFromChar handle the numeric form. Both parsers use IsKeyModifiers and
 * GetKeyModifier to decide whether a key becomes the modifier or the main key. GetEnumDisturb
 * separately maps a text name to a DisturbImage value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Hulu;
using M_Model;

namespace GlobalParams
{
    public static class Exetension
    {
        /// <summary>
        /// Builds "Modifier+Key" from RealKeyModifier and Key, leaving out any part that is None.
        /// For example, Control with A gives "Control+A", and A alone gives "A".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetHotKeyChar(this M_HotKey _hotKey)
        {
            string hotkeyVal = "";

            if (_hotKey == null)
                return "";

            if (_hotKey.KeyModifier != KeyModifiers.None)
                hotkeyVal = _hotKey.RealKeyModifier.ToString();

            if (_hotKey.Key != Keys.None)
            {
                if (!string.IsNullOrWhiteSpace(hotkeyVal))
                    hotkeyVal = hotkeyVal + "+" + _hotKey.Key.ToString();
                else
                    hotkeyVal = _hotKey.Key.ToString();
            }

            return hotkeyVal;
        }


        /// <summary>
        /// Each name is resolved to a Keys value. A later modifier replaces an earlier one, and a
        /// later ordinary key replaces an earlier key. An unrecognised name such as "Ctrl" becomes
        /// Keys.None and is stored as Key, so it can be overwritten by a following key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static M_HotKey ConvertHotKey(this string str)
        {
            M_HotKey _HotKeyResult = new M_HotKey();

            foreach (Keys key in GetKeysChar(str))
            {
                if (key.IsKeyModifiers())
                {
                    _HotKeyResult.RealKeyModifier = key;
                    _HotKeyResult.KeyModifier = key.GetKeyModifier();
                }
                else
                    _HotKeyResult.Key = key;

            }

            return _HotKeyResult;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Keys> GetKeysChar(this string str)
        {
            List<Keys> _keyResult = new List<Keys>();
            
            // Both "+" and "," act as separators, and empty pieces are dropped, so "Control++A"
            // still yields two keys.
            foreach (string item in str.Split(new string[] { "+","," }, StringSplitOptions.RemoveEmptyEntries))
            {
                _keyResult.Add(GetKey(item));
            }

            return _keyResult;
        }



        [MethodImpl(MethodImplOptions.NoInlining)] 
        private static Keys GetKey(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return Keys.None;
            }

            // Matching ignores case and surrounding spaces, so " control " finds Keys.Control. A
            // name with no match returns Keys.None.
            name = name.ToUpper().Trim();

            if (name == "+")
                name = "";
                        
            // Enum.GetNames yields every Keys name in turn, so each of the names that share a
            // value (Return and Enter, Capital and CapsLock) finds that value.
            foreach (string k in Enum.GetNames(typeof(Keys)))
            {
                if (k.ToUpper().Trim() == name)
                {
                    return (Keys)Enum.Parse(typeof(Keys), k);
                }
            }

            return Keys.None;
        }


        //判断是否为键盘上的修饰键
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsKeyModifiers(this Keys _key)
        {
            // Alt counts only as the Keys.Alt flag. Menu, LMenu and RMenu are treated as ordinary
            // keys.
            if (_key == Keys.LControlKey ||
                _key == Keys.RShiftKey ||
                _key == Keys.Control ||
                _key == Keys.ShiftKey ||
                _key == Keys.Shift ||
                _key == Keys.Alt ||
                _key == Keys.RControlKey ||
                _key == Keys.LShiftKey ||
                _key == Keys.ControlKey)
                return true;
            else
                return false;

        }

        //获取功能组合键
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static KeyModifiers GetKeyModifier(this Keys _key)
        {
            // Left, right, generic and flag forms of Control and Shift collapse to a single
            // KeyModifiers value. Any other key gives None.
            if (_key == Keys.LControlKey ||
                _key == Keys.Control ||
                _key == Keys.ControlKey ||
                _key == Keys.RControlKey)
                return KeyModifiers.Control;
            else if (_key == Keys.Shift ||
                     _key == Keys.ShiftKey ||
                     _key == Keys.RShiftKey ||
                     _key == Keys.LShiftKey)
                return KeyModifiers.Shift;
            else if (_key == Keys.Alt)
                return KeyModifiers.Alt;
            else
                return KeyModifiers.None;
        }


        //快捷键字符串转热键对象
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static M_HotKey GetHotKeyFromChar(this string keysChar)
        {
            if (string.IsNullOrWhiteSpace(keysChar))
                return new M_HotKey();

            string[] keys = keysChar.Split(new string[] { "+", "," }, StringSplitOptions.RemoveEmptyEntries);
            M_HotKey _hotkeyResult = new M_HotKey();

            for (int i = 0; i < keys.Length; i++)
            {
                // Each piece passes through ToInt and is cast to Keys. For "131072+0", 131072 is
                // Keys.Control and so becomes the modifier, while 0 is Keys.None and becomes Key.
                Keys key = (Keys)keys[i].ToInt(0);
                if (key.IsKeyModifiers())
                {
                    _hotkeyResult.RealKeyModifier = key;
                    _hotkeyResult.KeyModifier = key.GetKeyModifier();
                    continue;
                }
                _hotkeyResult.Key = key;
            }

            return _hotkeyResult;
        }


        //热键对象转字符串
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetHotKeyCode(this M_HotKey _hotKey)
        {
            // This is the form GetHotKeyFromChar reads back. Keys.Control with A is written as
            // "131072+65".
            return ((int)_hotKey.RealKeyModifier).ToString() + "+" + ((int)_hotKey.Key).ToString();
        }
         



        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DisturbImage GetEnumDisturb(this string name)
        {
            DisturbImage ret = 0;

            if (string.IsNullOrWhiteSpace(name))
                return ret;

            // Comparison is on trimmed, lower-cased text. If nothing matches, the zero value set
            // above is returned.
            foreach (var s in Enum.GetValues(typeof(DisturbImage)))
            {
                if (s.ToString().Trim().ToLower() == name.Trim().ToLower())
                {
                    ret = (DisturbImage)s;
                    break;
                }
            }

            return ret;
        }
    }
}
