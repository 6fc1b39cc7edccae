using System;
using System.Reflection;
using Sollano.Framework.Core.Reflection;

namespace Sollano.Framework.Core
{
	/// <summary>
	/// Fluid Plugin system that takes into account strong dependencies of services to other 
	/// Services, and permits lazy initialization of them all.  
	/// 
	/// Part of the Sollano Real-Time Application Framework.
	/// 
	/// Plugins can now also be more easily loaded from a console, making for a wonderful
	/// plug-in experience in executables.  You don't even have to parse commands to load them
	/// if you don't want to!
	/// 
	/// Here is some sample configuration:
	/// 
	///	<Sollano>
	///	  <Core>
	///		<!-- Defines a prioritized list of Loading, with ByDirectories loading all directories, but only loading the 
	///			 first plugin in each directory.  ByTypes loads a group of full type names (Namespace.Namespace.TYPE),
	///			 and ByFullyQualifiedTypes uses the Assembly Qualified Name of the type in the format of:
	///			 
	///			 Namespace.Namespace.TYPE,Assembly,Version=X.X.X,Culture=neutral,PublicKeyToken=6d44c1b4b79f14bc
	///			-->
	///		<Mode>ByDirectories</Mode>
	///		
	///		<!-- Full list of referenced system assemblies :) -->
	///		<References Path="">
	///		  <Assembly>Framework.Core</Assembly>
	///		  <Assembly>Framework.Windows</Assembly>
	///		  <Assembly>System</Assembly>
	///		  <Assembly>System.Windows.Forms</Assembly>
	///		</References>
	///		
	///		<!-- Group by Directories, starting with the one with the lowest priority -->
	///		<PluginDirectories>
	///		  <!-- Note that all of these need to be loaded -->
	///		  <Stage001>
	///			<Directory>.</Directory>
	///		  </Stage001>
	///		  <Stage002>
	///			<Directory>plugins\core</Directory>
	///		  </Stage002>
	///		  <Stage003>
	///			<!-- Because these are prioritized, only the first one found
	///				 is kept and instanced. -->
	///			<Directory>plugins</Directory>
	///		  </Stage003>
	///		</PluginDirectories>
	///		
	///		<!-- Note that when using ByDirectories, the above option gets
	///			 read so that it knows the Stage names, while the below items
	///			 specify examples of an attribute which must be present -- Assembly
	///			 Like this:  "Assembly" or "Framework.Core" in the format of "Assembly.S.Executed"
	///		   -->
	///		<!-- 
	///		<Plugins>
	///		  <Stage001>
	///			<Assembly Attribute="Required">Application</Assembly>
	///		  </Stage001>
	///		  <Stage002>
	///			<Assembly Attribute="Required">Framework.Core</Assembly>
	///		  </Stage002>
	///		  <Stage003>
	///			<Assembly Attribute="Required">Framework.Windows</Assembly>
	///		  </Stage003>
	///		</Plugins>
	///		-->
	///		
	///		<!-- This works for directories as well.  The last character is stripped off, but it
	///			 allows for directories to be ignored. -->
	///		<Ignore>
	///		  <!-- Optional attribute == Alias (for a nicer display friendly name when debugging -->
	///		  <Assembly>plugins/noisy-a</Assembly>
	///		  <Assembly Alias="Noisy Plugin B">plugins/noisy-b</Assembly>
	///		</Ignore>
	///	  </Core>
	///	</Sollano>
	/// 
	/// </summary>
	public interface IPluginService : IDisposable
	{
		/// <summary>
		/// Gets or sets the List of Assemblies that the the Plugin service shouldn't use when scanning
		/// for plugins.  Note that if you change these a re-scan of those plugins needs to be had in
		/// order to take them into account.
		/// 
		/// Note that these should use the file name before the extension, because it represents all of the valid
		/// paths that the items are loaded from (validity).
		/// 
		/// Ex:
		///	<Ignore Path="plugins">
		///	  <!-- Optional attribute == Alias (for a nicer display friendly name when debugging -->
		///	  <Assembly>noisy pluginmethod-a</Assembly>
		///	  <Assembly Alias="Noisy Plugin B">noisy pluginmethod-b</Assembly>
		///	</Ignore>
		/// </summary>
		string[] AssembliesToIgnore { get; set; }

		/// <summary>
		/// loads plug-in information immediately that you can run on-demand at a later time.
		/// This does the discovery and attributiong step, and is cheaper than the 
		/// Get method for actually instancing it.
		/// 
		/// To Be run like:  Debug.Listen("LogMessageType");
		/// 
		/// pi = p.LoadPluginInformation(s.Source,"Debug");
		/// if (pi == null)
		/// {
		/// 	c.WriteLine("Unable To Load Plugin");
		/// }
		/// else if (!p.RunPlugin(pi))
		/// {
		/// 	c.WriteLine("Plugin could not be run");
		/// }
		/// </summary>
		/// <param name="assemblyPath">The file path of the assembly to load (like my/test.dll)</param>
		/// <param name="type">The type from the assembly to load that is the plugin</param>
		/// <returns>The PluginInformation object that has been loaded, or null if not found.</returns>
		PluginInformation LoadPluginInformation(string assemblyPath, string type);

		/// <summary>
		/// loads plug-in information immediately that you can run on-demand at a later time.
		/// This does the discovery and attributiong step, and is cheaper than the 
		/// Get method for actually instancing it.
		/// </summary>
		/// <param name="assembly">The assembly to load</param>
		/// <param name="type">The type within that assembly</param>
		/// <returns>The PluginInformation for that type if found, or null otherwise</returns>
		PluginInformation LoadPluginInformation(AssemblyName assembly, string type);

		/// <summary>
		/// discovers plugins in the assembly information, and returns them
		/// as an array of information
		/// </summary>
		/// <param name="assembly">An assembly to discover plugins in</param>
		/// <returns>An array of plug-in information</returns>
		PluginInformationCollection LoadPluginInformations(AssemblyName assembly);

		/// <summary>
		/// discovers plugins in the directory information, and returns them
		/// as an array of information
		/// </summary>
		/// <param name="directory">A directory to discover plugins in</param>
		/// <returns>An array of plug-in information</returns>
		PluginInformationCollection LoadPluginInformations(string directory);

		/// <summary>
		/// loads the type specified by the plug-in information as the type requested
		/// </summary>
		/// <param name="typeInformation">the target type to load</param>
		/// <returns>Returns the try cast to the specified type or null if you screwed up</returns>
		Type LoadType(TypeInformation typeInformation);

		/// <summary>
		/// Creates a plugin for the user based on the PluginInformation
		/// </summary>
		/// <param name="plugin">information on how to build an instance of a plugin</param>
		/// <returns>An IPlugin object or null if there was an error constructing it</returns>
		IPlugin GetPlugin(PluginInformation plugin);

		/// <summary>
		/// Creates and runs a plugin given the plugin information.
		/// </summary>
		/// <param name="plugin">information on how to build an instance of a plugin</param>
		/// <returns>Whether the plugin loaded successfully</returns>
		bool RunPlugin(PluginInformation plugin);

		/// <summary>
		/// Takes an array of PluginInformation, and runs each of them
		/// </summary>
		/// <param name="plugins">the list of plugins to run</param>
		/// <returns>Returns whether all loaded successully</returns>
		bool RunPlugins(PluginInformationCollection plugins);

		/// <summary>
		/// Takes a generic type and creates a plugin based off of that type
		/// the type must be a class that supports interface IProvider.
		/// </summary>
		/// <typeparam name="T">A type that supports IProvider</typeparam>
		/// <returns>Whether that plugin was able to be started</returns>
		bool RunPlugin<T>();

		/// <summary>
		/// Takes a string that is in the format of Namespace.Type, Assembly
		/// and executes that on the fly.
		/// </summary>
		/// <param name="assemblyFullQualifiedName">
		/// The string in the formate of Namespace.Type, Assembly
		/// </param>
		/// <returns>True if it was able to load and execute the plugin, false otherwise</returns>
		bool RunPlugin(string assemblyFullQualifiedName);

		/// <summary>
		/// Accepts an assembly name that is used to reference the plugin if
		/// no other references are made first.
		/// 
		/// This gets or creates the assembly name so that is in the cache of references,
		/// which permits run time execution of plugins that have not been referenced and
		/// compiled into a project.
		/// 
		/// Do this before calling the method that executes the reference.
		/// </summary>
		/// <param name="assemblyName"></param>
		void ReferenceAssembly(AssemblyName assemblyName);

		/// <summary>
		/// Accepts a path to an asssembly, which then invokes the ReferenceAssembly(AssemblyName name) method overload
		/// the creates or gets the assembly from the path specified.
		/// </summary>
		/// <param name="pathToAssembly"></param>
		void ReferenceAssembly(string pathToAssembly);

		/// <summary>
		/// Takes a string that is in the format of Namespace.Type (assembly name can be excluded)
		/// and finds out if it is a referenced assembly, if so, then it executes it as a plugin
		/// on the fly.
		/// 
		/// This is the meat and potatoes of the console screen to load plugins on the fly.
		/// </summary>
		/// <param name="typeName">
		/// The string in the formate of Namespace.Type without the assembly name that already was
		/// considered referenced by the plugin engine, OR if your type name doesn't maintain its namespaces
		/// within the string, it will split it in two, and take the last item as the type name for loading
		/// up that plugin and extract it.
		/// </param>
		/// <returns>True if it was able to load and execute the plugin, false otherwise</returns>
		bool RunReferencedPlugin(string typeName);
	}
}
