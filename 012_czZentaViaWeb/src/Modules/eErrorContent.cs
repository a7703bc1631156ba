/*
 * Bit flags selecting the parts of an error report; All is 127, every flag from 1 to 64.
 */
using System;

namespace cz.ZentaVia.Web.Modules
{
  [Flags]
  public enum eErrorContent : byte
  {
    None = 0,
    Request = 1,
    Exception = 2,
    ExceptionInner = 4,
    FormData = 8,
    Session = 16,
    Cache = 32,
    Cookies = 64,
    All = 127,
    /// <summary>
    /// XOR clears only the Cache bit: 127 ^ 32 = 95.
    /// </summary>
    AllWithoutCache = All ^ Cache,
  }
}
