/*
 * Limits which types the binary deserializer resolves when reading saved error files. Types from
 * the listed assembly and the listed system type names get default resolution, and every other
 * name is handed to the base binder.
 */
using System;
using System.Linq;
using cz.ZentaVia.Core;

namespace cz.GarviZo.Error.Core.Tools
{
    public class ErrorSerializationBinder : BaseTypesSerializationBinder
    {
        static string[] _allowedSystemTypes = new string[]
            {
                "System.DateTimeOffset"
            };

        static readonly string[] safeAssemblies = new[]
        {
            "cz.GarviZo.Error.Core"
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            var asseblyNameParts = assemblyName.Split(',');

            if (asseblyNameParts == null || asseblyNameParts.Length == 0 || string.IsNullOrEmpty(asseblyNameParts[0]))
            { base.BindToType(assemblyName, typeName); }

            var cleanAssemblyName = asseblyNameParts[0];
            // Only the simple name before the first comma is compared, so version and culture
            // parts are ignored; returning null lets the formatter resolve the type itself.
            if (safeAssemblies != null && safeAssemblies.Any(a => a == cleanAssemblyName))
            {
                return null;
            }

            foreach (var allowedType in _allowedSystemTypes)
            {
                if (allowedType == typeName) { return null; }
            }

            return base.BindToType(assemblyName, typeName);
        }
    }
}
