using System;
using System.Web.UI;
using System.Web.SessionState;
using System.Collections.Generic;
using System.Reflection;
using System.Web;

namespace cz.GarviZo.WebControls
{
  /// <summary>
  /// Saved values of one context, keyed by page property name.
  /// </summary>
  public class FormPersisterContext : Dictionary<string, object> { }
  /// <summary>
  /// All saved contexts of a session, keyed by "path", "path#context" or "path#context#bookmark".
  /// </summary>
  class FormPersisterScript : Dictionary<string, FormPersisterContext> { }

  /// <summary>
  /// Saves and restores page properties marked with FormPersistentAttribute in the session.
  /// </summary>
  public static class FormPersister
  {
    static string sessionKey = "__ASP.NET__FormPersister";


    private static HttpSessionState getSession()
    {
      return HttpContext.Current.Session;
    }

    private static Page getPage()
    {
      // Properties are read by reflection from the current page, so other handlers are refused.
      Page page = HttpContext.Current.CurrentHandler as Page;
      if (page == null)
        throw new ApplicationException("Unable to save data from different handler than page, type of current handler: " + HttpContext.Current.CurrentHandler.GetType().ToString());
      return page;
    }

    private static string ScriptName
    {
      // Local path without query, so pages differing only in query string share saved data.
      get { return HttpContext.Current.Request.Url.LocalPath; }
    }

    public static void SaveData()
    {
      SaveData(null, null);
    }

    public static void SaveData(string contextName)
    {
      SaveData(contextName, null);
    }

    public static void SaveData(string contextName, string bookmarkName)
    {
      try
      {
        // the working variables
        HttpSessionState localSession = getSession();
        FormPersisterContext localContext = null;

        // find all properties with context marking according to specified context name
        Page page = FormPersister.getPage();
        Type pageType = page.GetType();
        foreach (PropertyInfo pi in pageType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
          FormPersistentAttribute[] attrs = (FormPersistentAttribute[])
            pi.GetCustomAttributes(typeof(FormPersistentAttribute), false);

          if (attrs.Length == 0)
            continue;

          // Only properties whose attribute context equals the argument exactly, null matching
          // null, are saved.
          if (attrs[0].ContextName != contextName)
            continue;

          // context name match, push it to context
          if (localContext == null)
            localContext = new FormPersisterContext();

          object value = pi.GetValue(page, null);
          // Values are stored as returned; reference types stay shared with the page object.
          localContext.Add(pi.Name, value);
        }

        // Get the script dictionary from session
        FormPersisterScript script = (FormPersisterScript)localSession[FormPersister.sessionKey];
        if (script == null)
        {
          // script is not present, do nothing when there are no new data
          if (localContext == null)
            return;

          // create new script when there are some new data
          script = new FormPersisterScript();
          localSession[FormPersister.sessionKey] = script;
        }

        string scriptName = FormPersister.ScriptName;
        // Empty names are skipped, so a bookmark without context gives "path#bookmark".
        if(!string.IsNullOrEmpty(contextName))
          scriptName += '#' + contextName;
        if(!string.IsNullOrEmpty(bookmarkName))
          scriptName += '#' + bookmarkName;

        // store new saved data
        if (script.ContainsKey(scriptName))
        {
          // Saving with no marked properties removes an earlier entry instead of keeping stale
          // data.
          script[scriptName].Clear();
          if (localContext == null)
            script.Remove(scriptName);
          else
            script[scriptName] = localContext;
        }
        else
        {
          // create new context
          if (localContext != null)
            script.Add(scriptName, localContext);
        }
      }
      catch (Exception e)
      {
        // Any failure, including a missing session, is wrapped in one exception type.
        throw new ApplicationException("Unable to save data to persister", e);
      }
    }


    public static bool LoadData()
    {
      return LoadData(null, null);
    }

    public static bool LoadData(string contextName)
    {
      return LoadData(contextName, null);
    }

    public static bool LoadData(string contextName, string bookmarkName)
    {
      FormPersisterContext ses = FormPersister.getSavedContext(
        FormPersister.ScriptName, contextName, bookmarkName);

      if (ses == null)
        return false;
      // Returns false when nothing was saved, letting the caller apply its own defaults.
      if (ses.Count <= 0)
        return false;

      // find all properties with context marking according to specified context name
      Page page = FormPersister.getPage();
      Type pageType = page.GetType();

      foreach (PropertyInfo pi in pageType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
      {
        FormPersistentAttribute[] attrs = (FormPersistentAttribute[])
          pi.GetCustomAttributes(typeof(FormPersistentAttribute), false);

        if (attrs.Length == 0)
          continue;

        // Context must match exactly as when saving, or the property is skipped.
        if (attrs[0].ContextName != contextName)
          continue;

        // check whether there exists such saved property
        if (!ses.ContainsKey(pi.Name))
          continue;

        // set the page property to saved value
        pi.SetValue(page, ses[pi.Name], null);
      }

      return true;
    }

    public static FormPersisterContext getSavedContext(string scriptName, string contextName, string bookmarkName)
    {
      HttpSessionState localSession = FormPersister.getSession();
      FormPersisterScript script = (FormPersisterScript)localSession[FormPersister.sessionKey];
      if (script == null)
        return null;

      // Key is built the same way as in SaveData; both must stay in step.
      string scrSearch = scriptName;
      if (!string.IsNullOrEmpty(contextName))
        scrSearch += '#' + contextName;
      if(!string.IsNullOrEmpty(bookmarkName))
        scrSearch += '#' + bookmarkName;

      if (!script.ContainsKey(scrSearch))
        return null;
      FormPersisterContext ses = script[scrSearch];

      // check whether there are some saved objects
      if (ses == null)
        throw new NullReferenceException(String.Format("Context [{0}] is null in script dictionary", scrSearch));

      return ses;
    }

    /// <summary>
    /// Clears the context assigned to the current script. Child contexts are cleared only when requested.
    /// </summary>
    /// <param name="clearChildContext">When true, all contexts of the current script are cleared as well</param>
    public static void ClearData(bool clearChildContext)
    {
      HttpSessionState localSession = FormPersister.getSession();
      FormPersisterScript script = (FormPersisterScript)localSession[FormPersister.sessionKey];
      if (script == null)
        return;

      if (!clearChildContext)
      {
        // clear only given script
        string scrName = FormPersister.ScriptName;
        if (script.ContainsKey(scrName))
        {
          script[scrName].Clear();
          script.Remove(scrName);
        }
      }
      else
      {
        // clear all child scripts as well: this page's key and its "path#..." contexts, as
        // ClearData(null, null) does; another page whose path begins with this one is kept.
        ClearData(null, null);
      }
    }

    /// <summary>
    /// Clears all bookmarks stored for given context of current script
    /// </summary>
    /// <param name="contextName">Context name marking the property in controls</param>
    public static void ClearData(string contextName)
    {
      ClearData(contextName, null);
    }

    /// <summary>
    /// Clears all stored context data for given context name and boookmark name.
    /// When bookmark name is null, all bookmarks for context name are cleared,
    /// when both are null, all stored context data for current script are cleared
    /// </summary>
    /// <param name="contextName">Context name marking the property in controls</param>
    /// <param name="bookmarkName">Bookmark, which is special form of context name</param>
    public static void ClearData(string contextName, string bookmarkName)
    {
      HttpSessionState localSession = FormPersister.getSession();
      FormPersisterScript script = (FormPersisterScript)localSession[FormPersister.sessionKey];
      if (script == null)
        return;

      string scriptName = FormPersister.ScriptName;
      // Without a bookmark, this key and every key below it ("name#...") are removed, including all bookmarks.
      if (!string.IsNullOrEmpty(contextName))
        scriptName += '#' + contextName;

      if (!string.IsNullOrEmpty(bookmarkName))
      {
        scriptName += '#' + bookmarkName;
        // clear specific context
        if (script.ContainsKey(scriptName))
        {
          script[scriptName].Clear();
          script.Remove(scriptName);
        }
      }
      else
      {
        // clear all related contexts
        foreach (string key in new List<string>(script.Keys))
        {
          if (key == scriptName || key.StartsWith(scriptName + '#'))
          {
            script[key].Clear();
            script.Remove(key);
          }
        }
      }
    }
  }


  /// <summary>
  /// Property decorating attribute marking the property for context storing
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class FormPersistentAttribute : Attribute
  {
    /// <summary>
    /// Null context groups properties saved by the parameterless SaveData and LoadData.
    /// </summary>
    string mContextName = null;
    public FormPersistentAttribute() : base() { }
    public FormPersistentAttribute(string contextName) : this()
    {
      this.mContextName = contextName;
    }
    public string ContextName
    {
      get { return this.mContextName; }
    }
  }
}
