/*
 * Reads image-group settings from .NET configuration as a collection of elements keyed by an
 * integer id, each giving a name, type code, meta type id and two directory paths. Both path
 * properties read their attribute once, add a trailing separator and cache the result in a field.
 * localPath falls back to relPath only inside an HTTP context and otherwise throws. The helper
 * methods then join an image file name onto either directory.
 */
using System;

namespace cz.ZentaVia.Components.Graphics
{

    class ImageFactoryGroupHeaderCollection : System.Configuration.ConfigurationElementCollection
    {
        protected override System.Configuration.ConfigurationElement CreateNewElement()
        {
            return new ImageFactoryGroupHeaderElement();
        }

        /// <summary>
        /// The required id is the key the collection uses to identify each element.
        /// </summary>
        protected override Object GetElementKey(System.Configuration.ConfigurationElement element)
        {
            return ((ImageFactoryGroupHeaderElement)element).ID;
        }

        /// <summary>
        /// Lookup is by position in the configured list, not by id.
        /// </summary>
        public ImageFactoryGroupHeaderElement this[int index] {
            get {
                return (ImageFactoryGroupHeaderElement)BaseGet(index);
            }
        }
    }

	class ImageFactoryGroupHeaderElement : System.Configuration.ConfigurationElement
    {
		public ImageFactoryGroupHeaderElement() : base()
        {
        }

        [System.Configuration.ConfigurationProperty("id", IsKey=true, IsRequired=true)]
        public int ID
        {
            get { return (int)this["id"]; }
        }

        [System.Configuration.ConfigurationProperty("name", IsKey=false, IsRequired=false)]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        [System.Configuration.ConfigurationProperty("typeCode", DefaultValue = null, IsRequired = false)]
        public string TypeCode
        {
            get { return (string)this["typeCode"]; }
        }
        /// <summary>
        /// Unset metaTypeId reads as -1.
        /// </summary>
        [System.Configuration.ConfigurationProperty("metaTypeId", DefaultValue = -1, IsRequired = false)]
        public int MetaTypeID
        {
            get { return (int)this["metaTypeId"]; }
        }

        protected string _localPath;
        /// <summary>
        /// Soubory (daného typu - productName,...) se ukládají na tuto fyzickou cestu
        /// </summary>
        [System.Configuration.ConfigurationProperty("localPath", IsKey = false, IsRequired = false)]
        public string LocalPath
        {
            get {
                // The cache is set only after every check passes, so a failed read throws again on
                // the next access instead of returning null.
                if (_localPath == null) {
					string p = (string)this["localPath"];
                    if (string.IsNullOrWhiteSpace(p))
                    {
                        // Without a current request context there is nothing to resolve relPath
                        // against, so a missing localPath is fatal here.
                        if (System.Web.HttpContext.Current == null)
                        {
                            throw new System.Configuration.ConfigurationErrorsException(
                                string.Format("localPath is missing for group [{0}], cannot be set from relPath for non web application",
                                            this["name"])
                            );
                        }
                        // The raw relPath attribute is used here, without the trailing separator
                        // that RelativePath adds.
                        p = (string)this["relPath"];
                        if (string.IsNullOrWhiteSpace(p))
                        {
                            throw new System.Configuration.ConfigurationErrorsException(
                                string.Format("relPath and localPath is missing for group [{0}], set at last relPath for virtual directory",
                                            this["name"])
                            );
                        }
                    }
                    // Both the configured localPath and the relPath fallback go through
                    // ImageFactory.MapLocalPath, and the result then gets a trailing separator,
                    // for example "img" becoming "img\" on Windows.
                    _localPath = EnsurePathTrailingSlash(ImageFactory.MapLocalPath(p));
                }

                return _localPath;
            }
        }

        protected string _relativePath;
        /// <summary>
        /// skutecnej URL adrese dane skupiny resolucnich stranek
        /// </summary>
        [System.Configuration.ConfigurationProperty("relPath", IsKey = false, IsRequired = false)]
        public string RelativePath
        {
            get {
                // If EnsurePathTrailingSlash returns null, the cache stays null and the attribute
                // is read again on the next access.
                if (_relativePath == null) {
                    _relativePath = EnsurePathTrailingSlash((string)this["relPath"]);
                }

                return _relativePath;
            }
        }

        #region Method

        internal string getImageRelativePath(string imgFileName)
        {
            string path = RelativePath;
            // RelativePath already ends in a separator, so plain concatenation is enough: relPath
            // "img" and "a.png" give "img\a.png" on Windows, and an empty name returns just
            // "img\".
            if (String.IsNullOrEmpty(imgFileName))
            {
                return path;
            }
            else
            {
                return path + imgFileName;
            }
        }
        internal string getImageLocalPath(string imgFileName)
        {
            // Path.Combine throws on a null file name and returns the name unchanged if it is
            // rooted.
            return System.IO.Path.Combine(LocalPath, imgFileName);
        }

        protected string EnsurePathTrailingSlash(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            // The system's directory separator is added only when the path ends in neither slash,
            // so "img/" stays as it is and "img" becomes "img\" on Windows, "img/" elsewhere. Null
            // or empty comes back unchanged.
            char lastChar = path[path.Length - 1];
            if ((lastChar != '\\') && (lastChar != '/'))
            {
                path += System.IO.Path.DirectorySeparatorChar;
            }
            return path;
        }
        #endregion
    }
}
