using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sollano.Framework.Core.Reflection
{
	/// <summary>
	/// Main class that does the lion's share of the work with Assemblies and Types
	/// to load.
	/// 
	/// This object can be instanced, as it does hold some state that cannot be shared between
	/// Threads and the process as a whole.
	/// </summary>
	public interface ITypeLoaderService
	{
		/// <summary>
		/// Returns a list of every instance of objects that are of type 
		/// <typeparamref name="T"/>.
		/// </summary>
		/// <typeparam name="T">the type to return, any types not of this type are ignored.</typeparam>
		/// <param name="assemblyFile">The path to the assembly to be loaded.</param>
		/// <param name="args">the args to aguments to the constructor</param>
		/// <returns>An array of the type specified.</returns>
		IList<T> InstanceAllTypes<T>(string assemblyFile, params object[] args);

		/// <summary>
		/// Returns a list of types that are in the specified assemblyFile
		/// </summary>
		/// <param name="assemblyFile">the path to the file.</param>
		/// <returns>An IList of the found information</returns>
		IList<TypeInformation> GetAllTypes(string assemblyFile);

		/// <summary>
		/// Returns a list of types that are in the specified assemblyFile
		/// </summary>
		/// <param name="assemblyFile">the path to the file.</param>
		/// <typeparam name="T">Force a given class to inherit from another one, so that
		/// when searching, this class will also see if the target one living in the hierarchy
		/// matches the type.</typeparam>
		/// <returns>An IList of the found information</returns>
		IList<TypeInformation> GetAllTypes<T>(string assemblyFile);

		/// <summary>
		/// Instances a type of the requested type as specified by typeName.
		/// </summary>
		/// <typeparam name="T">The type to return, as well as the root type to look for</typeparam>
		/// <param name="assemblyName">The assembly where the type exists that we want to load and instance</param>
		/// <param name="typeName">the type to load and instance</param>
		/// <param name="args">the args to aguments to the constructor</param>
		/// <param name="throwOnError">If false, it returns null which represents not being able to find/not to instance it</param>
		/// <returns>An instance of the type, or null</returns>
		T InstanceType<T>(string assemblyName, string typeName, object[] args, bool throwOnError);

		/// <summary>
		/// Instances a type of the requested type as specified by typeName.
		/// </summary>
		/// <typeparam name="T">The type to return, as well as the root type to look for</typeparam>
		/// <param name="assemblyName">The AssemblyName object that has information about where the type is
		/// that we are interested in loading</param>
		/// <param name="typeName">the type to load and instance</param>
		/// <param name="args">the args to aguments to the constructor</param>
		/// <param name="throwOnError">If false, it returns null which represents not being able to find/not to instance it</param>
		/// <returns>An instance of the type, or null</returns>
		T InstanceType<T>(AssemblyName assemblyName, string typeName, object[] args, bool throwOnError);

		/// <summary>
		/// Instances a type of the requested type as specified by typeName.
		/// </summary>
		/// <typeparam name="T">The type to return, as well as the root type to look for</typeparam>
		/// <param name="type">The type to instance</param>
		/// <param name="args">the args to aguments to the constructor</param>
		/// <param name="throwOnError">If false, it returns null which represents not being able to find/not to instance it</param>
		/// <returns>An instance of the type, or null</returns>
		T InstanceType<T>(Type type, object[] args, bool throwOnError);
	}
}
