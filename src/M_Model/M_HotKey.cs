/*
 * Describes a keyboard shortcut bound to a command, keeping the plain key, the raw WinForms
 * modifier flags and one simplified modifier. The Keys constructor splits a single key value into
 * those parts. The copy constructor duplicates another hot key member by member, and M_HotKey_Map
 * groups three hot keys.
 */
using System.Windows.Forms;

namespace M_Model
{
    /// <summary>
    /// 快捷键
    /// </summary>
    public class M_HotKey
    {
        public KeyModifiers KeyModifier { get; set; }

        public Keys RealKeyModifier { get; set; }

        public Keys Key { get; set; }

        public EnumCommand Command { get; set; }

        public string CommandParam { get; set; }

        public M_HotKey()
        {
        }

        /// <summary>
        /// 按 Keys 的组成拆分：KeyCode 部分为按键，Modifiers 部分为修饰键
        /// </summary>
        public M_HotKey(Keys keyData)
        {
            // Control plus A gives Key A and RealKeyModifier Control.
            Key = keyData & Keys.KeyCode;
            RealKeyModifier = keyData & Keys.Modifiers;
            // Only one modifier is kept here, Control before Shift before Alt: Control plus Shift
            // plus A records Control while RealKeyModifier keeps both; with no modifier
            // KeyModifier stays None.
            if ((RealKeyModifier & Keys.Control) == Keys.Control)
                KeyModifier = KeyModifiers.Control;
            else if ((RealKeyModifier & Keys.Shift) == Keys.Shift)
                KeyModifier = KeyModifiers.Shift;
            else if ((RealKeyModifier & Keys.Alt) == Keys.Alt)
                KeyModifier = KeyModifiers.Alt;
        }

        public M_HotKey(M_HotKey other)
        {
            KeyModifier = other.KeyModifier;
            RealKeyModifier = other.RealKeyModifier;
            Key = other.Key;
            Command = other.Command;
            CommandParam = other.CommandParam;
        }
    }

    public class M_HotKey_Map
    {
        public M_HotKey yuan { get; set; }

        public M_HotKey to1 { get; set; }

        public M_HotKey to2 { get; set; }
    }

    public enum KeyModifiers
    {
        None,
        Control,
        Shift,
        Alt
    }

    public enum EnumCommand
    {
        None,
        FavourChannelGet,
        DayOrderDetail,
        LockFinish,
        TakeGoodsForm,
        ReceiveMoney,
        SaleCancelForm,
        RecordForm,
        CloseBigFace,
        ScanValue
    }
}
