/*
 * Serializable application exception for image factory failures, carrying a message.
 */
using System;

namespace cz.ZentaVia.Components.Graphics
{
  /// <summary>
  /// ImageFactory Exception class.
  /// </summary>
  [Serializable()]
  public class ImageFactoryException : ApplicationException
  {
    public ImageFactoryException(string message) : base(message) { }
    /// <summary>
    /// Keeps the causing exception as InnerException for callers.
    /// </summary>
    public ImageFactoryException(string message, Exception ex) : base(message, ex) { }
  }
}
