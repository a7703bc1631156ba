/*
 * Holds the id, title, links and updated time that XmlSerializer writes as elements of those
 * names. Links are collected into a private list through AddLink and exposed as an array.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace cz.ZentaVia.Web.RSS
{
[Serializable]
public class Atom10Base
{
    private string _title;
    private string _id;
    private List<AtomLink> _link;
    /// <summary>
    /// Defaults to local time at construction, so an unset Updated carries the object's creation
    /// time.
    /// </summary>
    private DateTime _updated = DateTime.Now;

    [XmlElement("id")]
    public string ID {
        get { return _id; }
        set { _id = value;}
    }

    [XmlElement("title")]
    public string Title {
        get { return _title; }
        set { _title = value;}
    }
    [XmlElement("link")]
    public AtomLink[] Link {
        // Returns a new array on each read, so changes to it do not alter the stored links. With
        // no links added it returns null, and XmlSerializer then writes no link elements.
        get { 
            if(_link!=null)
                return _link.ToArray();
            else
                return null;
        }
        set { }
    }

    [XmlElement("updated")]
    public DateTime Updated {
        get { return _updated; }
        set { _updated = value; }
    }

    public Atom10Base()
    {
    }

    public Atom10Base(string id, string title) {
        _id = id;
        _title = title;
    }

    public void AddLink(string rel, string type, string href) {
        if(_link==null)
            _link = new List<AtomLink>();
        _link.Add(new AtomLink(rel , type, href));
    }
}
}
