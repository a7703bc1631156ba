/*
 * Holds an author's name and e-mail, which XmlSerializer writes as name and email child elements.
 */
using System;
using System.Xml.Serialization;

namespace cz.ZentaVia.Web.RSS
{
[Serializable]
public class AuthorEntry
{
    string _name;
    string _email;

    [XmlElement("name")]
    public string Name
    {
        get { return _name; }
        set {_name = value; }
    }

    [XmlElement("email")]
    public string Email
    {
        get { return _email; }
        set { _email = value; }
    }

    /// <summary>
    /// Parameterless constructor required by XmlSerializer; both fields start null.
    /// </summary>
    public AuthorEntry()
    {
    }

    public AuthorEntry(string name, string email)
    {
        _name = name;
        _email = email;
    }
}
}
