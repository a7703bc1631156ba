/*
 * Converts CSS rgb()/rgba() strings, HTML hex codes and color names into System.Drawing.Color, and
 * can turn any of these back into a CSS rgba() string. ColorFromCssOrHtml routes the input by its
 * text: "rgb" anywhere, in any case, goes to the rgba parser, then a "#" goes to ColorTranslator,
 * and anything else is looked up as a color name. Bad input raises ApplicationException.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace cz.ZentaVia.Web
{
  public static class ColorCssHtmlParser
  {
    public static Color ColorFromCssRGBA(string input)
    {
      if(string.IsNullOrWhiteSpace(input))
      {
        throw new ApplicationException("ColorCssHtmlParser.ColorFromRGBA: Input rgba is null or empty");
      }

      if(!input.ToLower().Contains("rgb"))
      {
        throw new ApplicationException("ColorCssHtmlParser.ColorFromRGBA: Input rgba has bad format:" + input);
      }

      var indexOf = input.IndexOf('(');
      var lastIndexOf = input.IndexOf(')');

      if(indexOf < 0 || lastIndexOf < 0)
      {
        throw new ApplicationException("ColorCssHtmlParser.ColorFromRGBA: Input rgba has bad format:" + input);
      }

      var splitted = input.Substring(indexOf + 1, lastIndexOf - indexOf - 1).Trim();

      if(string.IsNullOrWhiteSpace(splitted))
      {
        throw new ApplicationException("ColorCssHtmlParser.ColorFromRGBA: Input rgba has bad format:" + input);
      }

      // "rgba(255, 0, 0, 0.5)" splits into "255", " 0", " 0", " 0.5"; int.Parse and double.Parse
      // accept the surrounding spaces by default.
      var parts = splitted.Split(new[] { ',' });

      if(parts == null || parts.Length < 3 || parts.Length > 4)
      {
        throw new ApplicationException("ColorCssHtmlParser.ColorFromRGBA: Input rgba has bad format:" + input);
      }

      var r = int.Parse(parts[0], CultureInfo.InvariantCulture);
      var g = int.Parse(parts[1], CultureInfo.InvariantCulture);
      var b = int.Parse(parts[2], CultureInfo.InvariantCulture);

      if(parts.Length == 3)
      {
        return Color.FromArgb(r, g, b);
      }
      else
      {
        // The alpha fraction becomes a byte by truncation: 0.5 * 255 = 127.5 gives 127. A value
        // above 1 gives more than 255, which FromArgb rejects.
        return Color.FromArgb((int)(double.Parse(parts[3], CultureInfo.InvariantCulture) * 255), r, g, b);
      }
    }

    public static Color ColorFromHtmlHexadecimal(string input)
    {
      if(string.IsNullOrWhiteSpace(input))
      {
        throw new ApplicationException("ColorCssHtmlParser.ColorFromHtmlHexadecimal: Input is empty");
      }

      try
      {
        return System.Drawing.ColorTranslator.FromHtml(input);
      }
      catch (Exception ex)
      {
        throw new ApplicationException("ColorCssHtmlParser.ColorFromHtmlHexadecimal: Input hexadecimal color has bad format:" + input, ex);
      }
    }


    public static Color ColorFromCssOrHtml(string input)
    {
      if(string.IsNullOrWhiteSpace(input))
      {
        throw new ApplicationException("ColorCssHtmlParser.ColorFromCssOrHtml: Input is empty");
      }

      if(input.ToLower().Contains("rgb"))
      {
        return ColorFromCssRGBA(input);
      }
      else if(input.Contains("#"))
      {
        return ColorFromHtmlHexadecimal(input);
      }
      else
      {
        return System.Drawing.Color.FromName(input);
      }
    }    

    public static string ToRGBACssFormat(string input)
    {
      // Text that already contains lowercase "rgba" is returned unchanged and is not checked;
      // "RGBA(...)" fails this test and is parsed and reformatted.
      if(input.Contains("rgba"))
      {
        return input;
      }

      var parsed = ColorFromCssOrHtml(input);

      // The invariant culture keeps "." as the decimal point, so "#ff0000" gives "rgba(255, 0, 0,
      // 1)".
      return string.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})", parsed.R, parsed.G, parsed.B, (double)parsed.A / 255);
    }
  }
}
