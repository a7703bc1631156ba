using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.util;

namespace cz.GarviZo.WebControls.Forms
{
  public class FormCalendar : Calendar
  {
    /// <summary>
    /// Composite format applied to Date, e.g. "{0:d}" gives the short date of the current culture.
    /// </summary>
    private string _staticDisplayFormat = "{0:d}";
    private string _emptyDateText = "&nbsp;";

    public string StaticDisplayFormat { get { return _staticDisplayFormat; } set { _staticDisplayFormat = value; } }
    public string EmptyDateText { get { return _emptyDateText; } set { _emptyDateText = value; } }


    private bool _isEdit;
    protected override void OnPreRender(EventArgs e)
    {
      if(Page is IFormPage) _isEdit = ((IFormPage)Page).IsEditMode; 
      else _isEdit = false;
      // turn off calendar rendering
      _emitClientSideScript = _isEdit;

      base.OnPreRender(e);
    }

    protected override void Render(HtmlTextWriter writer)
    {
      // calendar when edit mode
      if (!_isEdit)
      {
        // DateTime.MinValue marks no date; EmptyDateText is written raw, so it may hold entities
        // such as &nbsp;.
        if (Date == DateTime.MinValue) writer.Write("<span>{0}</span>", _emptyDateText);
        else writer.Write("<span>" + _staticDisplayFormat +"</span>", Date);
        return;
      } 

      // dymamic
      base.Render(writer); 
    }

  }
}
