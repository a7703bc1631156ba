/*
 * Defines the ImageFactory configuration section and its elements, and checks them while they
 * load. Once the section is read, PostDeserialize passes the complete Groups collection to
 * Watermarks.OnLoaded. Each handler element creates its handler while it is deserialized, so a
 * wrong type name makes the whole section fail to load. A group's list of image types is checked
 * only when DefinedTypes is first read, and the checked array is then cached. Groups also build
 * the records that describe saved and deleted files from their own settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;

namespace cz.ZentaVia.Components.Graphics
{
    /// <summary>
    /// ImageFactory configuration section: limits, save retries, watermarks, groups of image types
    /// and the handlers told about saved and deleted images
    /// </summary>
    internal class ImageFactoryConfigSection : ConfigurationSection
    {
        /// <summary>
        /// Section path, with the slash separating the section group from the section; the field is
        /// static but not readonly.
        /// </summary>
        public static string ConfigSectionName = "ZentaVia/ImageFactory";

        /// <summary>
        /// A single comma-separated string of extensions with leading dots, returned as written;
        /// nothing here splits or validates it.
        /// </summary>
        [ConfigurationProperty("supportedTypes", IsRequired = false, DefaultValue = ".jpg,.jpeg,.png,.gif")]
        public string SupportedTypes
        {
            get { return (string)this["supportedTypes"]; }
        }

        /// <summary>
        /// The default 4194304 is 4 × 1024 × 1024; the L suffix makes the default a long, so the
        /// (long) cast in the getter succeeds.
        /// </summary>
        [ConfigurationProperty("maxImageSize", IsRequired = false, DefaultValue = 4194304L)]
        public long MaxImageSize
        {
            get { return (long)this["maxImageSize"]; }
        }

        /// <summary>
        /// The default is an int literal to match the (int) cast; a long or string default would
        /// make the getter throw InvalidCastException.
        /// </summary>
        [ConfigurationProperty("saveTryCount", IsRequired = false, DefaultValue = 3)]
        public int SaveTryCount
        {
            get { return (int)this["saveTryCount"]; }
        }

        /// <summary>
        /// Milliseconds between two save attempts
        /// </summary>
        [ConfigurationProperty("saveTryDelay", IsRequired = false, DefaultValue = 100)]
        public int SaveTryDelay
        {
            get { return (int)this["saveTryDelay"]; }
        }

        /// <summary>
        /// When a collection element is absent from the file, the configuration system supplies an
        /// empty collection, so these getters do not return null.
        /// </summary>
        [ConfigurationProperty("groups", IsRequired = false)]
        public ImageFactoryGroupCollection Groups
        {
            get { return (ImageFactoryGroupCollection)this["groups"]; }
        }

        [ConfigurationProperty("watermarks", IsRequired = false)]
        public ImageFactoryWatermarkCollection Watermarks
        {
            get { return (ImageFactoryWatermarkCollection)this["watermarks"]; }
        }

        [ConfigurationProperty("imageHandlers", IsRequired = false)]
        public ImageEventHandlerCollection ImageHandlers
        {
            get { return (ImageEventHandlerCollection)this["imageHandlers"]; }
        }

        /// <summary>
        /// This runs after every attribute and child element has been read, so Groups is complete
        /// when the watermarks receive it.
        /// </summary>
        protected override void PostDeserialize()
        {
            base.PostDeserialize();
            Watermarks.OnLoaded(Groups);
        }
    }

    /// <summary>
    /// Group of images: where they are stored, how their files are named and which image types are
    /// made of one upload
    /// </summary>
    internal class ImageFactoryGroupElement : ImageFactoryGroupHeaderElement
    {
        /// <summary>
        /// Format string of the file name without suffix and extension: {0} id0, {1} optional part,
        /// {2} current time
        /// </summary>
        [ConfigurationProperty("filePattern", IsRequired = true)]
        public string FilePattern
        {
            get { return (string)this["filePattern"]; }
        }

        /// <summary>
        /// Existing files are overwritten; otherwise a unique file name is generated
        /// </summary>
        [ConfigurationProperty("fileRewrite", IsRequired = false, DefaultValue = false)]
        public bool FileRewrite
        {
            get { return (bool)this["fileRewrite"]; }
        }

        [ConfigurationProperty("types", IsRequired = false)]
        public ImageFactoryTypeElementCollection Types
        {
            get { return (ImageFactoryTypeElementCollection)this["types"]; }
        }

        /// <summary>
        /// Stays null until DefinedTypes first succeeds; later reads reuse the array and do not see
        /// later changes to Types.
        /// </summary>
        private ImageFactoryTypeElement[] _definedTypes;
        public ImageFactoryTypeElement[] DefinedTypes
        {
            get
            {
                if (_definedTypes == null)
                {
                    // An empty list is not cached, so each later read of DefinedTypes,
                    // DefinedImageTypes or TryGetType throws again.
                    if (Types.Count <= 0) throw new ImageFactoryGroupEmptyException(ID);
                    List<ImageFactoryTypeElement> types = new List<ImageFactoryTypeElement>(Types.Count);
                    foreach (ImageFactoryTypeElement el in Types)
                    {
                        // This check is needed because the collection keys elements by instance,
                        // so the configuration system never rejects two entries with the same
                        // imageType. For example, types thumb, detail, thumb make the third entry
                        // throw with this group's ID.
                        if (types.Exists(it => it.ImageType == el.ImageType))
                            throw new ImageFactoryTypeAlreadyDefinedException(ID, el.ImageType);
                        types.Add(el);
                    }
                    _definedTypes = types.ToArray();
                }
                return _definedTypes;
            }
        }

        /// <summary>
        /// Built from DefinedTypes in configuration order, so it passes the same checks; each read
        /// returns a new array.
        /// </summary>
        public eImageType[] DefinedImageTypes
        {
            get { return Array.ConvertAll(DefinedTypes, it => it.ImageType); }
        }

        /// <summary>
        /// Returns the first defined element with imgType. An unknown type throws
        /// ImageFactoryTypeNotFoundException, so the method never returns null.
        /// </summary>
        public ImageFactoryTypeElement TryGetType(eImageType imgType)
        {
            foreach (ImageFactoryTypeElement el in DefinedTypes)
            {
                if (el.ImageType == imgType) return el;
            }
            throw new ImageFactoryTypeNotFoundException(ID, imgType);
        }

        /// <summary>
        /// Combines the group's own settings (ID, MetaTypeID, LocalPath, TypeCode) with the values
        /// of one saved file; relativePath is derived from the file name alone.
        /// </summary>
        public sSavedImageData CreateSavedImageData(eImageType imgType, string fileName, eImageFormat format, Size dimensions, long fileSize)
        {
            sSavedImageData data = new sSavedImageData();
            data.idGroup = ID;
            data.metaTypeID = MetaTypeID;
            data.imgType = imgType;
            data.localFileName = fileName;
            data.localDirectory = LocalPath;
            data.relativePath = getImageRelativePath(fileName);
            data.typeCode = TypeCode;
            data.format = format;
            data.dimensions = dimensions;
            data.fileSize = fileSize;
            return data;
        }

        /// <summary>
        /// Splits a full path, e.g. C:\img\g1\a.jpg into a.jpg and C:\img\g1. Image type, format
        /// and relative path are not filled in here.
        /// </summary>
        public sDeletedImageData CreateDeletedImageData(string localFile)
        {
            sDeletedImageData data = new sDeletedImageData();
            data.idGroup = ID;
            data.metaTypeID = MetaTypeID;
            data.localFileName = Path.GetFileName(localFile);
            data.localDirectory = Path.GetDirectoryName(localFile);
            data.typeCode = TypeCode;
            return data;
        }

        /// <summary>
        /// Links the image types to the watermarks they name
        /// </summary>
        internal void FindWatermarks(ImageFactoryWatermarkCollection watermarks)
        {
            // Iterates Types rather than DefinedTypes, so the linking runs without the empty-list
            // and duplicate checks.
            foreach (ImageFactoryTypeElement el in Types)
            {
                // Types without a watermark attribute keep Watermark null.
                if (string.IsNullOrEmpty(el.WatermarkName)) continue;
                el.Watermark = watermarks[el.WatermarkName];
                // A name that finds no watermark stops loading with an exception naming both the
                // watermark and the group.
                if (el.Watermark == null)
                    throw new ImageFactoryException(string.Format("Watermark not found, name: {0}, idGroup: {1}", el.WatermarkName, ID));
            }
        }
    }

    internal class ImageFactoryTypeElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ImageFactoryTypeElement();
        }

        /// <summary>
        /// Keyed by the element itself, so that a repeated image type reaches the group's
        /// <see cref="ImageFactoryTypeAlreadyDefinedException"/>
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return element;
        }
    }

    /// <summary>
    /// One image type made of an uploaded image
    /// </summary>
    internal class ImageFactoryTypeElement : ConfigurationElement
    {
        [ConfigurationProperty("imageType", IsRequired = true)]
        public eImageType ImageType
        {
            get { return (eImageType)this["imageType"]; }
        }

        /// <summary>
        /// Empty size (default) keeps the image as it is
        /// </summary>
        [ConfigurationProperty("maxSize", IsRequired = false, DefaultValue = "0, 0")]
        public Size MaxSize
        {
            // The configuration system converts the default string "0, 0" into a Size of width 0
            // and height 0, which equals Size.Empty.
            get { return (Size)this["maxSize"]; }
        }

        [ConfigurationProperty("resize", IsRequired = false, DefaultValue = eResizeMode.Shrink)]
        public eResizeMode Resize
        {
            get { return (eResizeMode)this["resize"]; }
        }

        [ConfigurationProperty("watermark", IsRequired = false)]
        public string WatermarkName
        {
            get { return (string)this["watermark"]; }
        }

        /// <summary>
        /// Set by <see cref="ImageFactoryGroupElement.FindWatermarks"/>
        /// </summary>
        public ImageFactoryWatermarkElement Watermark { get; internal set; }

        [ConfigurationProperty("rotateFlip", IsRequired = false, DefaultValue = RotateFlipType.RotateNoneFlipNone)]
        public RotateFlipType RotateFlip
        {
            get { return (RotateFlipType)this["rotateFlip"]; }
        }

        [ConfigurationProperty("targetFormat", IsRequired = false, DefaultValue = eImageFormat.Original)]
        public eImageFormat TargetFormat
        {
            get { return (eImageFormat)this["targetFormat"]; }
        }

        [ConfigurationProperty("suffix", IsRequired = false, DefaultValue = "")]
        public string Suffix
        {
            get { return (string)this["suffix"]; }
        }

        /// <summary>
        /// JPEG quality (0 - 100)
        /// </summary>
        [ConfigurationProperty("compressionLevel", IsRequired = false, DefaultValue = 90)]
        public int CompressionLevel
        {
            // The range of this value is not checked here; any int in the file is accepted.
            get { return (int)this["compressionLevel"]; }
        }
    }

    /// <summary>
    /// Handler told about saved and deleted images: a type implementing <see cref="IImageEventHandler"/>
    /// </summary>
    internal class ImageEventHandlerElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        public string TypeName
        {
            get { return (string)this["type"]; }
        }

        [ConfigurationProperty("settings", IsRequired = false)]
        public string Settings
        {
            get { return (string)this["settings"]; }
        }

        [ConfigurationProperty("stopOnError", IsRequired = false, DefaultValue = false)]
        public bool StopOnError
        {
            get { return (bool)this["stopOnError"]; }
        }

        /// <summary>
        /// Null until PostDeserialize has run for this element.
        /// </summary>
        public IImageEventHandler handler
        {
            get { return _handler; }
        }

        private IImageEventHandler _handler;

        protected override void PostDeserialize()
        {
            base.PostDeserialize();

            // Passing true to Type.GetType makes an unknown name throw, which fails the section
            // load. The type needs a public parameterless constructor, and the cast throws
            // InvalidCastException if the type does not implement IImageEventHandler.
            _handler = (IImageEventHandler)Activator.CreateInstance(Type.GetType(TypeName, true));
            // Settings is passed to the handler as a raw string, and only when it is not empty;
            // the handler parses it itself.
            if (!string.IsNullOrEmpty(Settings))
            {
                _handler.ApplySettings(Settings);
            }
        }
    }
}
