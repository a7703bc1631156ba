using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Web;
using System.Web.UI;

namespace cz.ZentaVia.Web.AspNet
{
    /// <summary>
    /// Server side viewstate support enable mode
    /// </summary>
    public enum eServerSideViewStateMode
    {
        /// <summary>
        /// Pages require indvidual activation by implementing the <see cref="ISessionViewStateEnabled"/>
        /// interface
        /// </summary>
        OptIn = 1,
        /// <summary>
        /// If enabled, all pages must opt out from the functionality by implementing the <see cref="ISessionViewStateDisabled"/>
        /// interface
        /// </summary>
        OptOut = 2
    }

    /// <summary>
    /// Provider for server side saving of the viewstate. Uses session as a storage container
    /// </summary>
    /// <remarks>
    /// <para>Enable this provider to lower the bandwidth usage, but watch out for the memory usage</para>
    /// </remarks>
    public static class ServerSideViewStateProvider
    {
        /// <summary>
        /// Used for storing the posted viewstates
        /// </summary>
        private class ViewStateContainer
        {
            /// <summary>
            /// Gets the viewstates
            /// </summary>
            public List<ViewStateBag> Cache => this._cache;

            /// <summary>
            /// Stored viewstate bags
            /// </summary>
            private List<ViewStateBag> _cache = new List<ViewStateBag>();

            /// <summary>
            /// Cache size for the container
            /// </summary>
            private int _cacheSize;

            /// <summary>
            /// Initializes the new instance
            /// </summary>
            /// <param name="cacheSize">Maximum cache size per session</param>
            public ViewStateContainer(int cacheSize)
            {
                this._cacheSize = cacheSize;
            }

            /// <summary>
            /// Adds an item to the cache
            /// </summary>
            /// <param name="bag">Bag to add</param>
            public void Add(ViewStateBag bag)
            {
                // Most recent first: when full, the oldest bag at the end is dropped. For example,
                // with cacheSize 3 and bags [C,B,A], adding D gives [D,C,B].
                if (this._cache.Count >= _cacheSize)
                    this._cache.RemoveAt(_cache.Count - 1);
                this._cache.Insert(0, bag);
            }

            /// <summary>
            /// Gets the viewstate bag by uid from the cache
            /// </summary>
            /// <param name="uid">Unique bag identifier</param>
            /// <returns>Bag if found</returns>
            public ViewStateBag Get(Guid uid)
            {
                var bag = this._cache.FirstOrDefault(it => it.Uid == uid);
                if (bag == null) return null;
                return bag;
            }

            /// <summary>
            /// Removes the view state bag with given id if it is not persistent
            /// </summary>
            /// <param name="uid">Identifier</param>
            public void RemoveNonPersistent(Guid uid)
            {
                // Guid.Empty means no bag was loaded for this request, so there is nothing to
                // remove.
                if (uid == Guid.Empty) return;
                var bag =this._cache.FirstOrDefault(it => it.Uid == uid);
                // Persistent bags stay cached so that the same state can be posted again, for
                // example from the browser's back button.
                if (bag == null || bag.Persistent) return;
                this._cache.Remove(bag);
            }
        }

        /// <summary>
        /// Stored view state bag
        /// </summary>
        public class ViewStateBag
        {
            /// <summary>
            /// Gets or sets the bag identifier
            /// </summary>
            public Guid Uid { get; set; }
            /// <summary>
            /// Gets or sets the stored viewstate
            /// </summary>
            public object ViewState { get; set; }
            /// <summary>
            /// Gets or sets the value indicating if the viewstate is persistent between postbacks
            /// </summary>
            public bool Persistent { get; set; }
            /// <summary>
            /// Gets or sets the creation timestamp
            /// </summary>
            public DateTime Created { get; set; }
        }

        /// <summary>
        /// Enables the backend fuctionality
        /// </summary>
        private static bool _enabled;

        /// <summary>
        /// Controls the count of the stored viewstate positions. This could generate an enormous memory loads!
        /// </summary>
        private static int _cacheSize;
        /// <summary>
        /// Flag for compressing the viewstates
        /// </summary>
        private static bool _compress;
        /// <summary>
        /// Functionality mode
        /// </summary>
        private static eServerSideViewStateMode _mode;
        /// <summary>
        /// Indicates whether the provider has been configured
        /// </summary>
        private static bool _configured;

        /// <summary>
        /// Configures the viewstate wrapper with global settings
        /// </summary>
        /// <param name="enabled">Enables or disables the provider</param>
        /// <param name="compress">Flag for compressing the stored viewstate</param>
        /// <param name="cacheSize">Cache size per single user</param>
        /// <param name="mode">Functionality mode</param>
        public static void Configure(bool enabled, bool compress, int cacheSize, eServerSideViewStateMode mode)
        {
            if (enabled && cacheSize <= 0)
                throw new ArgumentException("Invalid cacheSize for enabled provider", nameof(cacheSize));
            // Rejects default(eServerSideViewStateMode), which is 0 and not a declared mode, so
            // Configure must always be given an explicit mode.
            if (mode == default(eServerSideViewStateMode))
                throw new ArgumentException("Invalid server side viewstate mode", nameof(mode));

            _enabled = enabled;
            _compress = compress;
            _cacheSize = cacheSize;
            _mode = mode;

            _configured = true;
        }

        /// <summary>
        /// Gets the information weather the provider is enabled
        /// </summary>
        /// <param name="p">Page instance</param>
        /// <returns>True if enabled</returns>
        public static bool Enabled(Page p)
        {
            EnsureConfigured();

            //no cache, no server side viewstate
            if (!_enabled || HttpContext.Current.Session == null) return false;

            //opt-outed
            if (_mode == eServerSideViewStateMode.OptOut)
            {
                if (p is ISessionViewStateDisabled)
                    return false;
            }
            //not opted-in
            else if (!(p is ISessionViewStateEnabled))
                return false;

            return true;
        }

        /// <summary>
        /// Ensures the provider has been configured before the functionality usage
        /// </summary>
        private static void EnsureConfigured()
        {
            if (!_configured)
                throw new InvalidOperationException("Provider hasn't been configured yet, call Configure first");
        }

        /// <summary>
        /// Stores the page state viewstate into appropriate storage
        /// </summary>
        /// <param name="p">Current page instance</param>
        /// <param name="viewState">Viewstate to save</param>
        public static void Save(IPagePostBackViewStateKey p, object viewState)
        {
            if (!p.EnableViewState)
                return; //vs disabled on page level

            EnsureConfigured();

            // The bag is built outside the session lock so that serialization and compression do
            // not hold the lock.
            ViewStateBag bag = new ViewStateBag
            {
                Uid = Guid.NewGuid(),
                Created = DateTime.Now,
                ViewState = Serialize(viewState),
                Persistent = p is ISessionViewStateCache
            };

            lock (p.Session.SyncRoot)
            {
                ViewStateContainer session = (ViewStateContainer)p.Session["__viewstatecache"];
                if (session == null)
                {
                    session = new ViewStateContainer(_cacheSize);
                    p.Session["__viewstatecache"] = session;
                }

                // The bag consumed by this postback is replaced by the new one, which limits
                // growth to one bag per page for non-persistent pages.
                if (p.IsPostBack)
                    session.RemoveNonPersistent(p.ViewStatePostBackUID);
                session.Add(bag);
            }

            //viewstate key from the client
            p.ClientScript.RegisterHiddenField("__VIEWSTATE_KEY", bag.Uid.ToString());
        }

        /// <summary>
        /// Cleanup of the view state for synchronous redirect in handler
        /// </summary>
        /// <param name="p"></param>
        public static void CleanViewStateForRedirect(IPagePostBackViewStateKey p)
        {
            if (p == null) return;
            if (!p.EnableViewState)
                return; //vs disabled on page level

            EnsureConfigured();

            lock (p.Session.SyncRoot)
            {
                ViewStateContainer session = (ViewStateContainer)p.Session["__viewstatecache"];
                if (session == null)
                    return;

                if (p.IsPostBack)
                    session.RemoveNonPersistent(p.ViewStatePostBackUID);
            }
        }

        /// <summary>
        /// Loads the required viewstate from corresponding container
        /// </summary>
        /// <param name="p">Current page instance</param>
        /// <returns>Loaded viewstate, if possible</returns>
        public static object Load(IPagePostBackViewStateKey p)
        {
            if (!p.EnableViewState)
                return null; //vs disabled on page level

            EnsureConfigured();

            Guid uid;
            // A missing or malformed key returns null, which leads ParentPageBase to its
            // no-viewstate redirect.
            if (!Guid.TryParse(HttpContext.Current.Request.Form["__VIEWSTATE_KEY"], out uid))
                return null;

            ViewStateBag bag = null;
            lock (p.Session.SyncRoot)
            {
                ViewStateContainer session = (ViewStateContainer)p.Session["__viewstatecache"];
                if (session == null)
                    return null;

                bag = session.Get(uid);
            }
            
            if (bag == null)
                return null;

            // Remembered so that Save and CleanViewStateForRedirect can drop the consumed bag.
            p.ViewStatePostBackUID = uid;
            return Deserialize(bag.ViewState);
        }

        /// <summary>
        /// Gets the whole cache content
        /// </summary>
        /// <returns>Content of the cache</returns>
        public static List<ViewStateBag> GetCacheContent()
        {
            if (HttpContext.Current.Session == null)
                return null;

            lock (HttpContext.Current.Session.SyncRoot)
            {
                ViewStateContainer session = (ViewStateContainer)HttpContext.Current.Session["__viewstatecache"];
                if (session == null)
                    return null;

                // Returns the live list, not a copy, so callers see later changes and enumerate it
                // outside the session lock.
                return session.Cache;
            }
        }

        /// <summary>
        /// Gets the viewstate for storage
        /// </summary>
        /// <param name="viewstate">Viewstate</param>
        /// <returns>Viewstate or viewstate compressed into bytes</returns>
        private static object Serialize(object viewstate)
        {
            if (!_compress) return viewstate;
            // Compressed without a MAC key, because the bytes never leave the server session.
            return ViewStateCompressor.Compress(viewstate, null);
        }
        
        /// <summary>
        /// Gets the viewstate from the storage
        /// </summary>
        /// <param name="viewState">Viewstate storage</param>
        /// <returns>Viewstate or bytes decompressed into viewstate</returns>
        private static object Deserialize(object viewState)
        {
            if (!_compress) return viewState;

            var data = (byte[])viewState;
            if (data == null || data.Length == 0)
                return null;

            return ViewStateCompressor.Decompress(data, null);
        }
    }

    /// <summary>
    /// ViewState serizalization and compression engine
    /// </summary>
    public static class ViewStateCompressor
    {
        /// <summary>
        /// Gets the viewstate data compressed to gzip stream
        /// </summary>
        /// <param name="viewstate">Viewstate</param>
        /// <param name="MAC">MAC key</param>
        /// <returns>Binary data</returns>
        public static byte[] Compress(object viewstate, byte[] MAC)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // leaveOpen is true so the MemoryStream can still be read after the gzip stream is
                // disposed. Disposing it writes the gzip footer before ToArray is called.
                // The formatter writes its text through a writer, as Mono's LosFormatter writes only
                // to seekable streams.
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
                using (StreamWriter writer = new StreamWriter(gz))
                {
                    var formatter = GetFormatter(MAC);
                    formatter.Serialize(writer, viewstate);
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Gets the viewstate from the data using gzip stream
        /// </summary>
        /// <param name="data">Compresseed data</param>
        /// <param name="MAC">MAC key</param>
        /// <returns>Viewstate</returns>
        public static object Decompress(byte[] data, byte[] MAC)
        {
            if (data == null || data.Length == 0)
                return null;
            var ms = new MemoryStream(data);
            using (GZipStream gz = new GZipStream(ms, CompressionMode.Decompress, false))
            using (StreamReader reader = new StreamReader(gz))
            {
                var formatter = GetFormatter(MAC);
                // Decompression is streamed straight into LosFormatter, so corrupt gzip or a MAC
                // failure surfaces as an exception from here.
                return formatter.Deserialize(reader);
            }
        }

        /// <summary>
        /// Gets the formatter for serialization
        /// </summary>
        /// <param name="MAC">MAC key</param>
        /// <returns>LosFormatter</returns>
        private static System.Web.UI.LosFormatter GetFormatter(byte[] MAC)
        {
            // With a key, LosFormatter signs the output and checks the signature on read, so
            // altered data fails to deserialize.
            if (MAC == null || MAC.Length == 0)
                return new LosFormatter();
            else
                return new LosFormatter(true, MAC);

        }
    }
}
