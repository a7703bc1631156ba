/*
 * Exception types for image handling failures, all derived from ImageFactoryException. Each
 * constructor builds a readable message from its arguments and also stores those arguments in the
 * exception's Data dictionary. The matching properties read the values back by casting, so they
 * travel with the exception rather than in fields. Keys are strings prefixed per class, except in
 * the event handler exception.
 */
using System;

namespace cz.ZentaVia.Components.Graphics
{
	/// <summary>
	/// Typ souboru neni povolen
	/// </summary>
	[SerializableAttribute()]
	public class ImageFactoryTypeNotSupportedException : ImageFactoryException
	{
		public string FileName { get { return (string)this.Data["im.iftnse.fileName"]; } }

		public ImageFactoryTypeNotSupportedException(string fileName) :
			base("Unsupported file extension, file: " + fileName)
		{
			this.Data.Add("im.iftnse.fileName", fileName);
		}
	}

	/// <summary>
	/// Dany typ obrazku neni v kolekci <see cref="ImageFactoryTypeElementCollection"/> definovan
	/// </summary>
	[SerializableAttribute()]
	public class ImageFactoryTypeNotFoundException : ImageFactoryException
	{
		/// <summary>
		/// The getters unbox the values stored by the constructor, so the stored types (int and the
		/// enum) must stay exactly as written.
		/// </summary>
		public int IDGroup { get { return (int)this.Data["im.iftnf.idGroup"]; } }
		public eImageType ImgType { get { return (eImageType)this.Data["im.iftnf.imgType"]; } }

		public ImageFactoryTypeNotFoundException(int idGroup, eImageType imgType) :
			base("ImageType not found in type collection, idGroup: " + idGroup.ToString()
				+ ", imgType: " + imgType.ToString())
		{
			this.Data.Add("im.iftnf.idGroup", idGroup);
			this.Data.Add("im.iftnf.imgType", imgType);
		}
	}

	/// <summary>
	/// Velikost souboru presahuje povolenou
	/// </summary>
	[SerializableAttribute()]
	public class ImageFactoryFileSizeException : ImageFactoryException
	{
		public string FileName { get { return (string)this.Data["im.iffse.fileName"]; } }
		/// <summary>
		/// Both sizes are stored as long; these casts unbox to long and would throw if another
		/// numeric type were stored.
		/// </summary>
		public long Size { get { return (long)this.Data["im.iffse.size"]; } }
		public long MaxSize { get { return (long)this.Data["im.iffse.maxSize"]; } }

		public ImageFactoryFileSizeException(string fileName, long size, long maxSize) :
			base("File size limit exceeded, file: " + fileName + ", size: " + size.ToString()
				+ ", maxSize: " + maxSize.ToString())
		{
			this.Data.Add("im.iffse.fileName", fileName);
			this.Data.Add("im.iffse.size", size);
			this.Data.Add("im.iffse.maxSize", maxSize);
		}
	}

	/// <summary>
	/// Typ je v kolekci definován více než jednou
	/// </summary>
	[SerializableAttribute()]
	public class ImageFactoryTypeAlreadyDefinedException : ImageFactoryException
	{
		public int IDGroup { get { return (int)this.Data["im.iftade.idGroup"]; } }
		public eImageType ImgType { get { return (eImageType)this.Data["im.iftade.imgType"]; } }

		public ImageFactoryTypeAlreadyDefinedException(int idGroup, eImageType imgType) :
			base("ImageType is defined more then once, idGroup: " + idGroup.ToString()
				+ ", imgType: " + imgType.ToString())
		{
			this.Data.Add("im.iftade.idGroup", idGroup);
			this.Data.Add("im.iftade.imgType", imgType);
		}
	}

	/// <summary>
	/// Dana skupina neni v kolekci <see cref="ImageFactoryGroupCollection"/> definovana
	/// </summary>
	[SerializableAttribute()]
	public class ImageFactoryGroupNotFoundException : ImageFactoryException
	{
		public int IDGroup { get { return (int)this.Data["im.ifgnf.idGroup"]; } }

		public ImageFactoryGroupNotFoundException(int idGroup) :
			base("ImageGroup not found in group collection, idGroup: " + idGroup.ToString())
		{
			this.Data.Add("im.ifgnf.idGroup", idGroup);
		}
	}

	/// <summary>
	/// Kolekce <see cref="ImageFactoryTypeElementCollection"/> je v dane skupine <see cref="ImageFactoryGroupElement"/> prazdna
	/// </summary>
	[SerializableAttribute()]
	public class ImageFactoryGroupEmptyException : ImageFactoryException
	{
		/// <summary>
		/// This class reads and writes the key "im.ifgnf.idGroup", the same string that
		/// ImageFactoryGroupNotFoundException uses.
		/// </summary>
		public int IDGroup { get { return (int)this.Data["im.ifgnf.idGroup"]; } }

		public ImageFactoryGroupEmptyException(int idGroup) :
			base("ImageGroup is empty, idGroup: " + idGroup.ToString())
		{
			this.Data.Add("im.ifgnf.idGroup", idGroup);
		}
	}

	#region eventhandlers
	/// <summary>
	/// Error in <see cref="ImageEventHandler"/>s
	/// </summary>
	[SerializableAttribute()]
	public class ImageFactoryEventHandlerException : ImageFactoryException
	{
		public string TypeName { get { return (string)this.Data[typeNameKey]; } }

		/// <summary>
		/// The exception thrown by the failing handler is passed to the base as the inner
		/// exception.
		/// </summary>
		public ImageFactoryEventHandlerException(string message, string typeName, Exception ex) :
			base("Error occured in ImageEventHandler, type: " + typeName + ", message: " + message, ex)
		{
			// Uses the indexer rather than Add, so assigning the key replaces any existing entry
			// instead of throwing.
			this.Data[typeNameKey] = typeName;
		}

		/// <summary>
		/// A private object instance serves as the key, so no outside code can build an equal key
		/// and reach this entry.
		/// </summary>
		private static object typeNameKey = new object();
	}
	#endregion
}
