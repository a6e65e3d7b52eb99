/*
 * Adjusts window positions so they stay on screen. One method clamps a point to the primary
 * screen's working area. The other resets each coordinate that falls outside the box covering all
 * screens' working areas.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;

namespace GlobalParams
{
  public class ScreenHelper
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Point GetPrimaryScreenAreaPoint(Point point)
    {
      var workingArea = Screen.PrimaryScreen.WorkingArea;
      // Points within 100 px of the right or bottom edge jump back to the left or top edge and are
      // not pulled inward. For example, with X=0 and Width=1920, X=1850 is greater than 1820 and
      // becomes 0.
      if (point.X > workingArea.X + workingArea.Width - 100)
      {
        point.X = workingArea.X;
      }
      if (point.Y > workingArea.Y + workingArea.Height - 100)
      {
        point.Y = workingArea.Y;
      }
      if (point.X < workingArea.X)
      {
        point.X = workingArea.X;
      }
      if (point.Y < workingArea.Y)
      {
        point.Y = workingArea.Y;
      }
      return point;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Point GetScreenPoint(Point _point)
    {
      var screens = Screen.AllScreens;
      // Because the bounds start at 0, the box always contains the origin, even when every screen
      // lies at positive coordinates.
      int iLeft = 0;
      int iTop = 0;
      int iRight = 0;
      int iBottom = 0;
      for (int i = 0; i < screens.Length; i++)
      {
        var area = screens[i].WorkingArea;
        int iL = area.X;
        int iT = area.Y;
        int iW = area.Width;
        int iH = area.Height;
        if (iL < iLeft)
        {
          iLeft = iL;
        }
        if (iL + iW > iRight)
        {
          iRight = iL + iW;
        }
        if (iT < iTop)
        {
          iTop = iT;
        }
        if (iT + iH > iBottom)
        {
          iBottom = iT + iH;
        }
      }
      // Each axis is reset to 0 on its own. For example, with screens spanning X from -1920 to
      // 1920, the point (2000, 500) becomes (0, 500).
      if (_point.Y > iBottom || _point.Y < iTop)
      {
        _point.Y = 0;
      }
      if (_point.X > iRight || _point.X < iLeft)
      {
        _point.X = 0;
      }
      return _point;
    }
  }
}
