using System;
using System.Reflection;

namespace Sollano.Framework.Core.Reflection
{
    /// <summary>
    /// Names a type by its assembly and its full name, so that it can cross AppDomains and be loaded
    /// again later.
    /// </summary>
    [Serializable]
    public class TypeInformation
    {
        private readonly AssemblyName _assemblyName;
        private readonly string _fullyQualifiedTypeName;

        /// <summary>
        /// Create the information of a type
        /// </summary>
        /// <param name="type">the type to describe</param>
        public TypeInformation(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            // GetName keeps the CodeBase, which PluginService loads the assembly from.
            _assemblyName = type.Assembly.GetName();
            _fullyQualifiedTypeName = type.FullName;
        }

        /// <summary>
        /// The name of the assembly that holds the type, with its CodeBase
        /// </summary>
        public AssemblyName AssemblyName
        {
            get { return _assemblyName; }
        }

        /// <summary>
        /// The namespace and the name of the type, without the assembly
        /// </summary>
        public string FullyQualifiedTypeName
        {
            get { return _fullyQualifiedTypeName; }
        }

        /// <summary>
        /// Two informations are equal when they name the same type in the same assembly.
        /// </summary>
        public override bool Equals(object obj)
        {
            TypeInformation other = obj as TypeInformation;
            return other != null && other._fullyQualifiedTypeName == _fullyQualifiedTypeName
                && other._assemblyName.FullName == _assemblyName.FullName;
        }

        /// <summary>
        /// Hashes the type name, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return _fullyQualifiedTypeName.GetHashCode();
        }
    }
}
