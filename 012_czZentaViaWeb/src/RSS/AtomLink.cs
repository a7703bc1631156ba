/*
 * Represents one link whose rel, type and href are written by XmlSerializer as attributes of those
 * names.
 */
using System;
using System.Xml.Serialization;

namespace cz.ZentaVia.Web.RSS
{
[Serializable]
public class AtomLink
{
    private string _rel;
    private string _type;
    private string _href;


    [XmlAttribute("rel")]
    public string Rel {
        get { return _rel; }
        set { _rel = value;}
    }

    [XmlAttribute("type")]
    public string Type {
        get { return _type; }
        set { _type = value;}
    }

    [XmlAttribute("href")]
    public string Href {
        get { return _href;}
        set { _href = value; }
    }

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor. This one leaves all three attributes
    /// null, and null attributes are left out of the output.
    /// </summary>
    public AtomLink()
    {

    }

    public AtomLink(string rel, string type, string href) {
    
        _rel = rel;
        _type = type;
        _href = href;
    }
}
}
