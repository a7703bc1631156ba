/*
 * List of code/value pairs whose Add skips null or empty codes and keeps only the first entry for
 * each code, compared ordinally and case-sensitively.
 */
using System;
using System.Collections.Generic;

namespace cz.GarviZo.WebControls
{
	/// <summary>
	/// Seznam jazykovych klicu
	/// </summary>
	public class LanguageKeyList : List<LanguageKey>
	{
		public void Add(string code, string value)
		{
			if (string.IsNullOrEmpty(code)) { return; }
			if (this.Exists(
				delegate(LanguageKey k) { return k.code.Equals(code, StringComparison.Ordinal); }
			)) { return; } // key already in list

			LanguageKey key;
			key.code = code;
			key.value = value;
			this.Add(key);
		}
	}
}
