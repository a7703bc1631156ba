using System;
using System.Runtime.Serialization;

namespace cz.ZentaVia.Core
{
    /// <summary>
    /// Binder for BinaryFormatter that lets only system base types bind (primitives, string,
    /// decimal, DateTime, TimeSpan, Guid, DBNull, enums and arrays of them, and the
    /// System.Collections containers) and refuses every other type.
    /// Returning null means the formatter binds the type itself.
    /// Derived binders allow their own types first and call this for the rest.
    /// </summary>
    public class BaseTypesSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type != null && IsBaseType(type))
                return null;

            throw new SerializationException(string.Format("Type [{0}, {1}] is not allowed to deserialize", typeName, assemblyName));
        }

        private static bool IsBaseType(Type type)
        {
            while (type.IsArray)
                type = type.GetElementType();

            if (type.Assembly != typeof(object).Assembly)
                return false;

            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(DBNull))
                return true;

            return type.Namespace == "System.Collections" || type.Namespace == "System.Collections.Generic";
        }
    }
}
