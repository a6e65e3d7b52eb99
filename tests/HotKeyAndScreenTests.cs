/*
 * Checks the text and numeric-code conversions between M_HotKey, Keys and KeyModifiers, the name
 * lookup behind GetEnumDisturb, and how ScreenHelper moves points back onto the screens. Each fact
 * builds its values directly and asserts round trips, so no fact shares state with another. The
 * screen fact takes its expected points from the live primary screen, so the expectations follow
 * the machine's display layout.
 */
using System.Drawing;
using System.Windows.Forms;
using M_Model;
using Xunit;

namespace GlobalParams.Tests
{
    public class HotKeyAndScreenTests
    {
        [Fact]
        public void HotKeyTextConvertsBothWays()
        {
            // Parts are joined by '+'; a modifier key name such as ControlKey sets KeyModifier to
            // Control, while the text still reads back exactly as given.
            M_HotKey hotKey = "ControlKey+A".ConvertHotKey();
            Assert.Equal(KeyModifiers.Control, hotKey.KeyModifier);
            Assert.Equal("ControlKey+A", hotKey.GetHotKeyChar());
            Assert.Equal("ControlKey,A", string.Join(",", "ControlKey+A".GetKeysChar()));
            Assert.True(Keys.ControlKey.IsKeyModifiers());
            // The right-hand shift key is expected to give the same KeyModifiers.Shift value as
            // any other shift.
            Assert.Equal(KeyModifiers.Shift, Keys.RShiftKey.GetKeyModifier());
        }

        [Fact]
        public void HotKeyTextRules()
        {
            // the last modifier wins; Menu is an ordinary key; unknown names become None
            M_HotKey hotKey = "control+shift+a".ConvertHotKey();
            // Only the later modifier survives: shift replaces control. The lowercase names come
            // back in Keys casing.
            Assert.Equal("Shift+A", hotKey.GetHotKeyChar());
            Assert.False(Keys.Menu.IsKeyModifiers());
            // Unknown names give Keys.None, and empty text gives empty text back.
            Assert.Equal(Keys.None, "Nope".ConvertHotKey().Key);
            Assert.Equal("", "".ConvertHotKey().GetHotKeyChar());
            // a Keys value splits into its key and modifier parts
            M_HotKey split = new M_HotKey(Keys.Control | Keys.D);
            // A combined Keys value is split into its key part (D) and its modifier part (Control)
            // by the constructor.
            Assert.Equal("Control+D", split.GetHotKeyChar());
        }

        [Fact]
        public void HotKeyCodesConvertBothWays()
        {
            // The code form holds numeric Keys values joined by '+'. It fills RealKeyModifier,
            // KeyModifier and Key together.
            M_HotKey hotKey = "17+65".GetHotKeyFromChar();
            Assert.Equal(Keys.ControlKey, hotKey.RealKeyModifier);
            Assert.Equal(KeyModifiers.Control, hotKey.KeyModifier);
            Assert.Equal(Keys.A, hotKey.Key);
            Assert.Equal("17+65", hotKey.GetHotKeyCode());
            // Empty text still yields a hot key whose code reads "0+0". A part that is not a
            // number leaves Key as None.
            Assert.Equal("0+0", "".GetHotKeyFromChar().GetHotKeyCode());
            Assert.Equal(Keys.None, "17+x".GetHotKeyFromChar().Key);
        }

        [Fact]
        public void DisturbImageNames()
        {
            // Surrounding spaces and letter case are ignored. Unknown and empty names both fall
            // back to DisturbImage.None.
            Assert.Equal(DisturbImage.Line, " LINE ".GetEnumDisturb());
            Assert.Equal(DisturbImage.None, "unknown".GetEnumDisturb());
            Assert.Equal(DisturbImage.None, "".GetEnumDisturb());
        }

        [Fact]
        public void ScreenPointsStayOnTheScreens()
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // A point 50 pixels short of the right edge is expected at the working area's left X
            // with Y unchanged. A point 5 above the top is expected at the top Y.
            Assert.Equal(new Point(area.X, 10), ScreenHelper.GetPrimaryScreenAreaPoint(new Point(area.Right - 50, 10)));
            Assert.Equal(new Point(20, area.Y), ScreenHelper.GetPrimaryScreenAreaPoint(new Point(20, area.Y - 5)));
            Assert.Equal(new Point(30, 40), ScreenHelper.GetScreenPoint(new Point(30, 40)));
            // A negative X becomes 0, and a Y past the bottom becomes 0. Out-of-range coordinates
            // are reset to zero rather than to the nearest edge.
            Assert.Equal(new Point(0, 40), ScreenHelper.GetScreenPoint(new Point(-5, 40)));
            Assert.Equal(new Point(30, 0), ScreenHelper.GetScreenPoint(new Point(30, area.Bottom + 1)));
        }
    }
}
