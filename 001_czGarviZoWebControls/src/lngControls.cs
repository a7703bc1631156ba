/*
 * Localizable versions of Literal, Label and Button. Each takes its lngKey from the lower-cased ID
 * unless one is set, and Localize overwrites Text, plus ToolTip when a tooltip key is set.
 * getLanguageKeys reports the current values so they can be listed as key definitions. The button
 * also accepts NavigateURL, which turns a click into client-side navigation instead of a postback.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.ComponentModel;

using cz.belletix.util;

namespace cz.GarviZo.WebControls
{
    //
    // LITERAL LOKALIZOVATELNY
	public class lngLiteral : Literal, ILocalizable
	{

		private string _lngKey = null;

		[Category("Localization"), DefaultValue("")]
		public string lngKey
		{
			get { return _lngKey == null ? this.ID.ToLower() : _lngKey; }
			set { _lngKey = value == null ? value : value.ToLower(); }
		}


		public void Localize(ILocalizationContext lng, string section)
		{
			this.Text = lng.GetText(section, this.lngKey);
		}

		public void getLanguageKeys(LanguageKeyList list)
		{
			list.Add(lngKey, Text);
		}
	}

	// LABEL LOKALIZOVATELNY

	public class lngLabel : Label, ILocalizable
	{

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


		public void Localize(ILocalizationContext lng, string section)
		{
			this.Text = lng.GetText(section, this.lngKey);
			if (_lngToolTipKey != null)
			{
				this.ToolTip = lng.GetText(section, _lngToolTipKey);
			}
		}

		public void getLanguageKeys(LanguageKeyList list)
		{
			list.Add(lngKey, Text);
			if (_lngToolTipKey != null)
			{
				list.Add(_lngToolTipKey, this.ToolTip);
			}
		}
	}

	// BUTTON

	public class lngButton : System.Web.UI.WebControls.Button, ILocalizable
	{
		/// <summary>
		/// URL presmerovani po kliknuti na tlacitko
		/// </summary>
		private string _navigateURL;
		/// <summary>
		/// Marks that the URL has been read from or written to view state, so the getter reads view
		/// state at most once. With view state disabled, only the field is used, and a value set
		/// from code lasts one request.
		/// </summary>
		private bool _navigateURLLoaded;
		public string NavigateURL
		{
			get 
			{
				if (this.EnableViewState && !_navigateURLLoaded)
				{
					_navigateURL = (string)ViewState["navigateUrl"];
					_navigateURLLoaded = true;
				}
				return _navigateURL;
			}
			set 
			{
				_navigateURL = value;
				if (this.EnableViewState) { ViewState["navigateUrl"] = value; }
				_navigateURLLoaded = true;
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


		public void Localize(ILocalizationContext lng, string section)
		{
			this.Text = lng.GetText(section, this.lngKey);
			if (_lngToolTipKey != null)
			{
				this.ToolTip = lng.GetText(section, _lngToolTipKey);
			}
		}

		public void getLanguageKeys(LanguageKeyList list)
		{
			list.Add(lngKey, Text);
			if (_lngToolTipKey != null)
			{
				list.Add(_lngToolTipKey, this.ToolTip);
			}
		}
		#endregion

		/// <summary>
		/// For a set NavigateURL, OnClientClick and UseSubmitBehavior are changed only while the
		/// base writes attributes, then restored. The button renders as a plain button whose script
		/// navigates and returns false, so no form submit follows. A URL starting with "~" is
		/// resolved to an application path first, for example "~/list.aspx" becomes
		/// "/app/list.aspx" under "/app".
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (!String.IsNullOrEmpty(NavigateURL))
			{
				string _oldOnClientClick = OnClientClick;
				bool _oldUseSubmitBehavior = UseSubmitBehavior;
				UseSubmitBehavior = false;

				string _href = string.Format("window.location = '{0}'; return false;",
					(NavigateURL.StartsWith("~") ? ResolveUrl(NavigateURL) : NavigateURL));

				// add script
				if (!String.IsNullOrEmpty(_oldOnClientClick) && !_oldOnClientClick.TrimEnd().EndsWith(";"))
				{
					// A separator is added only when the existing script does not end with a
					// semicolon. For example, "check()" becomes "check();window.location = ...".
					OnClientClick = OnClientClick + ";" + _href;
				}
				else
				{
					// Also covers an empty OnClientClick, where the navigation script stands
					// alone.
					OnClientClick = OnClientClick + _href;
				}
				base.AddAttributesToRender(writer);
				OnClientClick = _oldOnClientClick;
				UseSubmitBehavior = _oldUseSubmitBehavior;
			}
			else
			{
				base.AddAttributesToRender (writer);
			}
		}

	}
}
