using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using cz.belletix.util;

namespace cz.GarviZo.WebControls
{
	/// <summary>
	/// Provdei lokalizaci WebControls - kontrolky musi implementovat interface ILocalizable
	/// </summary>
	public class Localizator
	{
		// centralni kontrolka
		private System.Web.UI.Control _root;
		// context lokalizace
		private cz.belletix.util.ILocalizationContext _cntx;
		// jazykova sekce
		private string _lngSection;

		
		public Localizator(Control control, cz.belletix.util.ILocalizationContext cntx, string lngSection)
		{
			this._root = control;
			this._cntx = cntx;
			// The section is lower-cased once here; a null section throws.
			this._lngSection = lngSection.ToLower();
		}

		public void Localize()
		{
			Localize(true, false);
		}

		public void Localize(bool traversePanels)
		{
			Localize(traversePanels, false);
		}
		
		public void Localize(bool traversePanels, bool viewStateLessOnly)
		{
			if (this._root == null) { return; }
			this.TranslateControls(this._root, traversePanels, viewStateLessOnly);
		}

        // vraci uzivatelem definovany jazykovy klic
		public string getCustomKey(string key)
		{
			// The key is lower-cased to match how lngKey values are stored.
			return this._cntx.GetText(this._lngSection, key.ToLower());
		}

		// vraci uzivatelem definovany jazykovy klic
		public string getCustomKey(string section, string key)
		{
			return this._cntx.GetText(section.ToLower(), key.ToLower());
		}




		/// <summary>
		/// Provadi nasledne: rekurzivne projvede kontroly a pokud je nalezena ta co implementuje ILocalizable provede preklad 
		/// </summary>
		private void TranslateControls(Control root, bool traversePanels, bool viewStateLessOnly)
		{
			if (root.Controls.Count <= 0) { return; }

			for (int i = 0; i < root.Controls.Count; i++)
			{
				Control c = root.Controls[i];
				// With viewStateLessOnly set, only controls with view state disabled are
				// translated, since those lose their text on every request. Recursion still
				// continues either way.
				if (!viewStateLessOnly || !c.EnableViewState)
				{
                    ILocalizable locControl = c as ILocalizable;
				    if (locControl != null)
				    {
				      locControl.Localize(_cntx, _lngSection); // pokud kontrolka obsahuje rozhrani tak to preloz
				    }
				}

				// uzivatelske kontroly si prekladaji samy, master pages se prochazeji
				if (!(c is UserControl) || c is System.Web.UI.MasterPage)
				{
					// User controls are skipped except master pages. Panels, including FramePanel,
					// are entered only when traversePanels is set.
					if (!(c is Panel) || traversePanels)
					{
						// rekurzivni cyklus
						this.TranslateControls(root.Controls[i], traversePanels, viewStateLessOnly);
					}
				}
			}
		}


		/// <summary>
		/// Vrati definice na jazykovove klice
		/// </summary>
		public string getKeysDefinition(bool includeCurrentValues)
		{
			LanguageKeyList _keyList = new LanguageKeyList();
			// Unlike TranslateControls, this walks into every control, including user controls and
			// panels.
			getLanguageKeys(_root, _keyList);
			if (_keyList.Count <= 0) { return String.Empty; }

			StringBuilder _result = new StringBuilder();

			if (!includeCurrentValues)
			{
				// Replaces each value with the text currently in the context. LanguageKey is
				// copied out, so the changed copy must be written back.
				for (int _ii = 0; _ii < _keyList.Count; _ii++)
				{
					LanguageKey lk = _keyList[_ii];
					lk.value = _cntx.GetText(this._lngSection, _keyList[_ii].code);
					_keyList[_ii] = lk;
				}
			}
			foreach (LanguageKey _keyIt in _keyList)
			{
				_result.AppendFormat("<{0}>{1}</{0}>\n", _keyIt.code, _keyIt.value);
			}

			return _result.ToString();
		}

		/// <summary>
		/// Rekurzivne proleze layout stranky a plni definice na jazykovove klice
		/// </summary>
		private void getLanguageKeys(Control root, LanguageKeyList list)
		{
			if (root.Controls == null || root.Controls.Count <= 0) { return; }
			for (int _ii = 0; _ii < root.Controls.Count; _ii++)
			{
				ILocalizable _loc = root.Controls[_ii] as ILocalizable;
				if (_loc != null)
				{
					_loc.getLanguageKeys(list);
				}
				getLanguageKeys(root.Controls[_ii], list);
			}
		}

		/// <summary>
		/// Keeps the same context and section under a different root, for example for a user
		/// control that translates itself.
		/// </summary>
		public Localizator CloneForControl(Control cntrl)
		{
			return new Localizator(cntrl, this._cntx, this._lngSection);
		}
	}
}
