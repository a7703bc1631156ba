using System;

namespace cz.ZentaVia.Web.Components
{
    /// <summary>
    /// Menu translation provider
    /// </summary>
    public interface IMenuLocalizator
    {
        /// <summary>
        /// Gets the translation for a given key
        /// </summary>
        /// <param name="key"></param>
        /// <returns>Translation</returns>
        String getTranslation(String key);
    }
}
