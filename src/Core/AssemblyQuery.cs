using System;
using System.Collections.Generic;
using System.Security;
using System.Reflection;

namespace Sollano.Framework.Core
{
  /// <summary>
  /// Derives from MarshalByRefObject so calls can run against an instance in another AppDomain,
  /// with results marshaled back.
  /// </summary>
  [Serializable]
  class AssemblyQuery : MarshalByRefObject
  {
    public PluginInformation GetPluginType(string assemblyFullQualifiedName)
    {
        // Type.GetType searches only the calling assembly and mscorlib unless the name is
        // assembly-qualified; an unresolved name returns null rather than throwing.
        Type t = Type.GetType(assemblyFullQualifiedName);
        if (t == null) return null;
        return new PluginInformation(t);
    }
    public List<PluginInformation> GetPluginInformations(AssemblyName name)
    {
        List<PluginInformation> types = new List<PluginInformation>();

        // Reflect the assemby
        Assembly assem = Assembly.Load(name);
      
        // Get the types
        foreach (Type type in assem.GetTypes())
        {
          // Query only for IPlugin types
          if (type.GetInterface(typeof(IPlugin).FullName) != null)
          {
            // Query for public constructor (no parameters)
            ConstructorInfo info = type.GetConstructor(Type.EmptyTypes);
            // Types without a public parameterless constructor are skipped; abstract types and
            // interfaces that inherit IPlugin are not filtered here.
            if (info != null)
            {
              // Add the type to the result list
              types.Add(new PluginInformation(type));
            }
          }
        }

      return types;
    }

    public List<Sollano.Framework.Core.Reflection.TypeInformation> GetTypeInformations(Type baseType, AssemblyName name)
    {
        List<Sollano.Framework.Core.Reflection.TypeInformation> types = new List<Sollano.Framework.Core.Reflection.TypeInformation>();

        // Reflect the assemby
        Assembly assem = Assembly.Load(name);

        // Get the types
        foreach (Type type in assem.GetTypes())
        {
            // Query only for types deriving from or implementing the base type
            if (
                type != baseType &&
                (
                    (baseType.IsInterface && type.GetInterface(baseType.FullName)!=null)
                    ||
                    (type.IsSubclassOf(baseType))
                         
                )
              )
            {
                // Add the type to the result list
                types.Add(new Sollano.Framework.Core.Reflection.TypeInformation(type));
            }
        }

        return types;
    }

    public List<Sollano.Framework.Core.Reflection.TypeInformation> GetTypeInformations(AssemblyName name)
    {
        List<Sollano.Framework.Core.Reflection.TypeInformation> types = new List<Sollano.Framework.Core.Reflection.TypeInformation>();

        // Reflect the assemby
        Assembly assem = Assembly.Load(name);

        // Get the types
        foreach (Type type in assem.GetTypes())
        {
            types.Add(new Sollano.Framework.Core.Reflection.TypeInformation(type));
        }

        return types;
    }

    public PluginInformation GetPluginInformation(AssemblyName name, string type)
    {
      // Reflect the assemby
      Assembly assem = Assembly.Load(name);

      // Returns null when the type name is not found in the loaded assembly.
      Type plugintype = assem.GetType(type);
      if (plugintype == null)
        return null;

      return new PluginInformation(plugintype);
    }
  }
}
