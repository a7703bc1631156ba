/*
 * Tooltip triggers are bit flags, so Manual (zero) means no trigger bit is set.
 */
using System;

namespace cz.ZentaVia.Web.Controls
{
  [Flags]
  public enum eToolTipTrigger : byte
  {
    Manual = 0,
    Hover = 1,
    MouseEnter = 2,
    MouseLeave = 4,
    Focus = 8,
    Blur = 16,
  }
}
