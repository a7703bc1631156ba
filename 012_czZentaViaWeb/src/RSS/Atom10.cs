/*
 * Models an Atom feed for XML serialization, with a subtitle, an author and entry elements, each
 * entry carrying a summary. Entries are added through AddEntry, which returns the new entry for
 * the caller to fill in, and Entries exposes them as an array.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace cz.ZentaVia.Web.RSS
{
	[Serializable]
	[XmlRoot("feed", Namespace="http://www.w3.org/2005/Atom")]
	public class Atom10 : Atom10Base
	{
		private string _subtitle;
		[XmlElement("subtitle")]
		public string SubTitle
		{
			get
			{
				return _subtitle;
			}
			set
			{
				_subtitle = value;
			}
		}

		private List<Atom10Entry> _entries;
		[XmlElement("author")]
		public AuthorEntry Author
		{
			get
			{
				return _author;
			}
			set
			{
				_author = value;
			}
		}
		private AuthorEntry _author;

		[XmlElement("entry")]
		public Atom10Entry[] Entries
		{
			// Null until the first AddEntry call, otherwise a fresh array copied from the list, so
			// replacing its slots leaves the feed unchanged.
			get { return _entries == null ? null : _entries.ToArray(); }
			set { }
		}


		public Atom10()
		{
		}

		public Atom10(string id, string title) : base(id, title)
		{
		}

		public Atom10Entry AddEntry(string id, string title)
		{
			var entry = new Atom10Entry(id, title);

			// The list is created on the first entry only.
			if (_entries == null)
			{
				_entries = new List<Atom10Entry>();
			}

			_entries.Add(entry);
			return entry;
		}
	}

	[Serializable]
	public class Atom10Entry : Atom10Base
	{

		private string _summary;
		[XmlElement("summary")]
		public string Summary
		{
			get { return _summary; }
			set { _summary = value; }
		}

		public Atom10Entry()
		{
		}

		public Atom10Entry(string id, string title) : base(id, title)
		{
		}
	}
}
