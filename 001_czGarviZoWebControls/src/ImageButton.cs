/*
 * Image button that also renders a clickable label holding ButtonText, either before the image tag
 * (TextAlign.Left) or after it (TextAlign.Right). The label's for attribute targets the button's
 * ClientID, so clicking the text activates the button. Localize fills the text and, when a tooltip
 * key is set, the tooltip.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;

using cz.belletix.util;

namespace cz.GarviZo.WebControls
{
	/// <summary>
	/// Zakladni rozsireni knihovny pro tlacitka
	/// </summary>
	public class ImageButton : System.Web.UI.WebControls.ImageButton, ILocalizable
	{
		/// <summary>
		/// Nazev pro tlacitko
		/// </summary>
		public string ButtonText
		{
			get
			{
				// Null becomes an empty string, so the Length check in RenderButtonText never
				// fails.
				return (string)ViewState["text"] ?? String.Empty;
			}
			set { ViewState["text"] = value; }
		}

		// Zarovnavani
		private TextAlign _textAlign = TextAlign.Right;
		/// <summary>
		/// Kept in a field rather than view state, so a value set from code lasts only for the
		/// current request.
		/// </summary>
		public TextAlign TextAlign
		{
			get { return this._textAlign; }
			set { this._textAlign = value; }
		}	

		
		/// <summary>
		/// Writes nothing when the text is empty. The tooltip is repeated as the label's title.
		/// </summary>
		private void RenderButtonText(HtmlTextWriter writer)
		{
			if (ButtonText.Length <= 0) { return; }
			writer.Write("<label for=\"{0}\" unselectable=\"on\" style=\"cursor: pointer;\"", this.ClientID);
			if (!String.IsNullOrEmpty(this.ToolTip))
			{
				writer.Write(" title=\"{0}\"", this.ToolTip);
			}
			writer.Write(">{0}</label>", ButtonText);
		}

		/// <summary>
		/// Vsi override
		/// </summary>
		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			if (this._textAlign == TextAlign.Left)
			{
				RenderButtonText(writer);
			}
			base.RenderBeginTag(writer);
		}
		public override void RenderEndTag(HtmlTextWriter writer)
		{
			base.RenderEndTag(writer);
			if (this._textAlign == TextAlign.Right)
			{
				RenderButtonText(writer);
			}
		}

		#region == ILocalizable ==

		private string _lngKey = null;
		private string _lngToolTipKey;

		[Category("Localization"), DefaultValue("")]
		public string lngKey
		{
			get { return _lngKey == null ? this.ID.ToLower() : _lngKey; }
			set { _lngKey = value == null ? value : value.ToLower(); }
		}

		[Category("Localization"), DefaultValue("")]
		public string lngToolTipKey
		{
			get { return _lngToolTipKey; }
			set { _lngToolTipKey = value; }
		}


		public void Localize(cz.belletix.util.ILocalizationContext lng, string section)
		{
			this.ButtonText = lng.GetText(section, this.lngKey);
			// The tooltip is replaced only when a tooltip key has been set. Otherwise it keeps its
			// value.
			if (_lngToolTipKey != null)
			{
				this.ToolTip = lng.GetText(section, _lngToolTipKey);
			}
		}

		public void getLanguageKeys(LanguageKeyList list)
		{
			list.Add(lngKey, ButtonText);
			if (_lngToolTipKey != null)
			{
				list.Add(_lngToolTipKey, this.ToolTip);
			}
		}

		#endregion
	}
}
