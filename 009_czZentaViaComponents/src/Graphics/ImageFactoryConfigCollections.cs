/*
 * Configuration collections for image groups, watermarks and event handlers, keyed by group ID,
 * watermark name and handler type name. After loading, the watermark collection's OnLoaded first
 * checks that each watermark file exists and only then lets each group resolve its watermark
 * references. A watermark's file path is mapped through ImageFactory.MapLocalPath on first read
 * and then cached.
 */
using System;
using System.Configuration;
using System.Drawing;

namespace cz.ZentaVia.Components.Graphics
{
    internal class ImageFactoryGroupCollection: ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ImageFactoryGroupElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ImageFactoryGroupElement)element).ID;
        }

        /// <summary>
        /// Positional access only; ImageFactory finds a group by looping over these indexes and
        /// comparing ID.
        /// </summary>
        public new ImageFactoryGroupElement this[int index]
        {
            get
            {
                return (ImageFactoryGroupElement)BaseGet(index);
            }
        }
    }

    internal class ImageFactoryWatermarkCollection: ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ImageFactoryWatermarkElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ImageFactoryWatermarkElement)element).Name;
        }

        /// <summary>
        /// BaseGet by key returns null when no watermark has this name.
        /// </summary>
        public new ImageFactoryWatermarkElement this[string name]
        {
            get
            {
                return (ImageFactoryWatermarkElement)BaseGet(name);
            }
        }

        /// <summary>
        /// With no watermarks it returns before linking, so groups' FindWatermarks is never called
        /// then.
        /// </summary>
        internal void OnLoaded(ImageFactoryGroupCollection groups)
        {
            if (Count <= 0)
                return;

            // vyhledej chybejici watermarky
            foreach (ImageFactoryWatermarkElement watermark in this)
            {
                // Reading LocalPath here maps and caches it; a missing or empty localPath makes
                // MapLocalPath throw ArgumentException.
                if (!System.IO.File.Exists(watermark.LocalPath))
                    throw new ImageFactoryException("Watermark file doesn't exists, path: " + watermark.LocalPath);
            }

            // vazby na watermarky
            if (groups == null || groups.Count <= 0)
                return;

            foreach (ImageFactoryGroupElement group in groups)
                group.FindWatermarks(this);
        }
    }

    internal class ImageEventHandlerCollection: ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ImageEventHandlerElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Keyed by type name; ImageFactory calls the handlers in collection order.
            return ((ImageEventHandlerElement)element).TypeName;
        }

        public new ImageEventHandlerElement this[int index]
        {
            get
            {
                return (ImageEventHandlerElement)BaseGet(index);
            }
        }
    }

    internal class ImageFactoryWatermarkElement: ConfigurationElement
    {
        public ImageFactoryWatermarkElement()
        {
        }

        [ConfigurationProperty("name", IsRequired = false, IsKey = true)]
        public string Name
        {
            get
            {
                return (string)this["name"];
            }
        }

        /// <summary>
        /// Null means not yet mapped. Example: "~/wm/logo.png" outside an HTTP request maps to the
        /// application base directory plus "wm/logo.png".
        /// </summary>
        private string  _localPath;
        [ConfigurationProperty("localPath", IsRequired = false)]
        public string LocalPath
        {
            get
            {
                if (_localPath == null)
                    _localPath = ImageFactory.MapLocalPath((string)this["localPath"]);
                return _localPath;
            }
        }

        /// <summary>
        /// ApplyWaterMark resizes the watermark against the target bitmap's size with this mode, so
        /// the default shrinks a larger watermark to fit.
        /// </summary>
        [ConfigurationProperty("resize", IsRequired = false, DefaultValue = eResizeMode.Shrink)]
        public eResizeMode Resize
        {
            get
            {
                return (eResizeMode)this["resize"];
            }
        }

        [ConfigurationProperty("align", IsRequired = false, DefaultValue = ContentAlignment.TopLeft)]
        public ContentAlignment Align
        {
            get
            {
                return (ContentAlignment)this["align"];
            }
        }

        /// <summary>
        /// ApplyWaterMark adds the offset for left, top and centred alignment and subtracts it for
        /// right and bottom alignment, so it moves the watermark inward from the aligned edge.
        /// </summary>
        [ConfigurationProperty("offset", IsRequired = false, DefaultValue = "0, 0")]
        public Point Offset
        {
            get
            {
                return (Point)this["offset"];
            }
        }
    }
}
