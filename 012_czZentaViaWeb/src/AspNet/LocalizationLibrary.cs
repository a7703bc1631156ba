using System;
using System.IO;
using System.Collections.Generic;
using System.Web;
using System.Configuration;

namespace cz.ZentaVia.Web.AspNet
{
  /// <summary>
  /// Knihovna lokalizacnich kontextu
  /// </summary>
  public static class LocalizationLibrary
  {
    private static bool _initialized = false;
    private static bool _debugMode = false;

    private static string _rootDir;
    private static FileSystemWatcher _fsWatcher = null;
    private static object _syncRoot = new object();

    private static string _logFile;


    /// <summary>
    /// Get/Set defaut fall back language code
    /// </summary>
    public static string FallbackLngCode { get; set; }


    /// <summary>
    /// Pripsani infa do log filu
    /// </summary>
    /// <param name="message"></param>
    static void Log(string message)
    {
    }

    /// <summary>
    /// Mapa jazykovych kodu a jmen souboru
    /// </summary>
    static readonly Dictionary<string, string> _fileLanguageMapping = new Dictionary<string, string>();

    /// <summary>
    /// Knihovna kontextu jazyku
    /// </summary>
    static readonly Dictionary<string, LocalizationContext> _library = new Dictionary<string, LocalizationContext>();

    /// <summary>
    /// Inicializuje knihovnu zavedenim korenoveho adresare jazykovych souboru (*.xml)
    /// Soubory musejí mít syntaxi názvu LanguageName.Code.xml, př. czech.cs-CZ.xml
    /// </summary>
    /// <param name="lngRootDir"></param>
    /// <exception cref="InvalidOperationException">Pokud uz ma knihovna zavedeny korenovy adresar jazykovych souboru</exception>
    /// <exception cref="ArgumentException">Pokud je zaslany adresar prazdny nebo null nebo pokud prazdny adresar neexistuje</exception>
    public static void Initialize(string lngRootDir)
    {
      // Initialization is one-way; nothing resets this flag, so the root directory cannot be
      // changed later.
      if (_initialized)
        throw new InvalidOperationException("LocalizationLibrary has been initialized already");

      if (string.IsNullOrWhiteSpace(lngRootDir))
        throw new ArgumentException("Missing lng root directory", "lngRootDir");

      if (!Directory.Exists(lngRootDir))
        throw new ArgumentException("Lng root directory not found [" + lngRootDir + "]", "lngRootDir");

      // Needs a live HttpContext, so this must run during a request or application start where
      // HttpContext.Current is set.
      _logFile = HttpContext.Current.Server.MapPath("~/log/localization.log");
      string dir = Path.GetDirectoryName(_logFile);
      if (!Directory.Exists(dir))
        Directory.CreateDirectory(dir);
      
      _rootDir = lngRootDir;
      _debugMode = false;
      _initialized = true;
    }

    /// <summary>
    /// Inicializuje sledovani zmen v souborech FileSystemWatcherem
    /// </summary>
    /// <exception cref="InvalidOperationException">Pokud neni knihovna inicializovana</exception>
    /// <exception cref="IOException">Pokud je poza chyby pristupu na disk nebo kdyz zadany adresar neexistuje</exception>
    public static void InitializeFileSystemWatcher()
    {
      if (!_initialized || string.IsNullOrEmpty(_rootDir))
        throw new InvalidOperationException("LocalizationLibrary has not been initialized");

      bool b;
      // A missing or unparsable "lng:autoReload" setting counts as true, so reloading is on unless
      // explicitly set to false.
      if (!bool.TryParse(ConfigurationManager.AppSettings["lng:autoReload"], out b))
        b = true;
      if (!b)
      {
        Log("FS watcher [DISABLED]");
        return;
      }

      // A second call keeps the existing watcher rather than adding a duplicate set of handlers.
      if (_fsWatcher != null) return;

      Log("Initializing FS watcher [" + _rootDir + "]");
      // Deletions are not watched; a removed file leaves its cached context in place.
      _fsWatcher = new FileSystemWatcher(_rootDir, "*.xml");
      _fsWatcher.IncludeSubdirectories = false;
      _fsWatcher.Changed += _watcher_Changed;
      _fsWatcher.Created += _watcher_Changed;
      _fsWatcher.Renamed += _watcher_Changed;
      _fsWatcher.EnableRaisingEvents = true;
    }

    /// <summary>
    /// Dispose FS watchr, pokud je inicializovan
    /// </summary>
    public static void DisposeFileSystemWatcher()
    {
      if (_fsWatcher == null) return;
      _fsWatcher.Dispose();
      _fsWatcher = null;
    }

    /// <summary>
    /// Obsluha na zmene souboru
    /// </summary>
    static void _watcher_Changed(object sender, FileSystemEventArgs e)
    {
      string fileName = Path.GetFileName(e.FullPath);
      Log("Change detected for [" + fileName + "]");

      // Same lock as GetContext, so a reload never races a lookup that is adding the same code to
      // the library.
      lock (_syncRoot)
      {
        string langCode = getFileLngCode(fileName);
        Log("File language code [" + langCode + "]");
        if (langCode == null) return;
        // Only drops the cached context; the next GetContext call reloads the file from the root
        // directory. The file mapping itself is kept.
        if (_library.Remove(langCode))
          Log("Context removed for [" + langCode + "]");
      }
    }

    /// <summary>
    /// Sireni jazyka zadaneho souboru
    /// </summary>
    /// <returns>Vraci null, pokud jazyk zadaneho souboru NEEXISTUJE</returns>
    static string getFileLngCode(string fileName)
    {
      // Linear scan by value because the map is keyed by language code; the first code whose file
      // name matches, ignoring case, wins, and an unmapped file yields null.
      foreach (KeyValuePair<string, string> kvp in _fileLanguageMapping)
        if (string.Equals(kvp.Value, fileName, StringComparison.OrdinalIgnoreCase))
          return kvp.Key;
      return null;
    }

    /// <summary>
    /// Prida do knihovny lokalizacni kontext se zadanym jazykem a nactenym souborem
    /// </summary>
    /// <exception cref="FileNotFoundException">Pokud je vybrany soubor nenalezen</exception>
    /// <exception cref="ArgumentException">Pokud je jazyk nevyplnen nebo jazyk uz existuje</exception>
    public static void AddContext(string lngCode, string file)
    {
      // Loads and registers without taking _syncRoot; a duplicate code throws from Add after the
      // file is already loaded, and the file map is written only once the library add succeeds.
      LocalizationContext context = new LocalizationContext(lngCode, _debugMode);
      context.LoadXml(file, 0, 100);
      _library.Add(lngCode, context);
      _fileLanguageMapping.Add(lngCode, Path.GetFileName(file));
    }

    /// <summary>
    /// Vlozi cestu k souboru podle kodu jazyku
    /// </summary>
    /// <param name="code">Kod jazyka</param>
    /// <param name="fileName">jméno souboru</param>
    public static void AddLanguage(string code, string fileName)
    {
      _fileLanguageMapping.Add(code, fileName);
    }

    /// <summary>
    /// Vyhleda, nebo pokusi se vytvorit lokalizacni kontext
    /// </summary>
    /// <param name="languageCodeISO">Jazykovy kod ISO</param>
    public static LocalizationContext GetContext(string languageCodeISO)
    {
      try
      {
        lock (_syncRoot)
        {
          LocalizationContext context;
          // A cached context wins even if its file has since been remapped.
          if (_library.TryGetValue(languageCodeISO, out context))
            return context;
          string file;
          if (!_fileLanguageMapping.TryGetValue(languageCodeISO, out file))
          {
            // Fallback is used only when the code has no mapped file and the fallback context is
            // already in the library; it is not loaded on demand here.
            if (!string.IsNullOrEmpty(FallbackLngCode) && _library.TryGetValue(FallbackLngCode, out context))
              return context;
            throw new ArgumentException(
           "Language file not specified for lng code: [" + languageCodeISO + "] and no fall back lng available in library");
          }
          
          Log("Loading language file [" + file + "] for code [" + languageCodeISO + "]");
          context = new LocalizationContext(languageCodeISO, _debugMode);
          // File names in the map are relative to the root directory given to Initialize.
          context.LoadXml(Path.Combine(_rootDir, file), 0, 100);
          _library.Add(languageCodeISO, context);
          
          return context;
        }
      }
      catch (Exception e)
      {
        // Every failure, including the missing-language ArgumentException, surfaces wrapped in
        // ApplicationException.
        throw new ApplicationException("Unable to load language context, code: "+ languageCodeISO, e);
      }
    }
  }
}
