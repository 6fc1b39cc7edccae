using System;

namespace Sollano.Framework.Core
{
	/// <summary>
    /// For components that allow a centralized Configuration to serialize
    /// data to.
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// Writes the specified object as an XML serializable object
        /// to the underlying provider.
        /// </summary>
        /// <typeparam name="T">The Type of the object to serialize</typeparam>
        /// <param name="settingPath">the path to the object</param>
        /// <param name="value">The object to serialize</param>
        void WriteClass<T>(string settingPath, T value)
            where T : class;

        /// <summary>
        /// Writes a specific setting to a value to SettingItem.
        /// </summary>
        /// <typeparam name="T">The type of data to write</typeparam>
        /// <param name="settingPath">Hierarchical path to use to lead to the setting attribute</param>
        /// <param name="valueAttributeName">The Attribute within SettingItem that contains the value of the item</param>
        /// <param name="value">The value to write</param>
        void WriteValue<T>(string settingPath, string valueAttributeName, T value)
            where T : IConvertible;

        /// <summary>
        /// Writes an array of values into a node
        /// 
        /// Example:
        /// 
        /// <![CDATA[
        /// string[] stages = { "Group001", "Group002" };
        /// 
        /// Would write the follow:
        /// 
        ///	<Sollano>
        ///	  <Core>
        ///		<Plugins>
        ///		  <Group001>
        ///			<Plugin .../>
        ///		  </Group001>
        ///		  <Group002>
        ///			<Plugin .../>
        ///		  </Group002>
        ///		</Plugins>
        ///	  </Core>
        ///	</Sollano>
        /// 
        /// with a element name of "Plugin"
        ///  ]]>
        /// </summary>
        /// <typeparam name="T">The type to write</typeparam>
        /// <param name="settingPath">the main node to write the members into</param>
        /// <param name="valueElementName">the name of the sub style for each value</param>
        /// <param name="values">the array to write</param>
        void WriteValueArray<T>(string settingPath, string valueElementName, T[] values)
            where T : IConvertible;

        /// <summary>
        /// Reads a class that has been deserialized from the settings
        /// </summary>
        /// <typeparam name="T">The type to read</typeparam>
        /// <param name="settingPath">The main node to read from</param>
        /// <returns>The requested class or null if it could not be found</returns>
        T ReadClass<T>(string settingPath)
            where T : class;
        
        /// <summary>
        /// Gets a value from a settings object. returning provided <typeparamref name="defaultValue"/>
        /// on error.
        /// </summary>
        /// <typeparam name="T">The type of value to retrieve</typeparam>
        /// <param name="settingPath">Hierarchical path to use to lead to the setting attribute</param>
        /// <param name="valueAttributeName">The Attribute within SettingItem that contains the value of the item</param>
        /// <param name="defaultValue">returned on error</param>
        /// <returns>The value from the setting, or provided default on error</returns>
        T ReadValue<T>(string settingPath, string valueAttributeName, T defaultValue)
            where T : IConvertible;

        /// <summary>
        /// Returns array of values gotten from a path specified.
        /// </summary>
        /// <typeparam name="T">The items to gather from the main node</typeparam>
        /// <param name="settingPath">the path to gather the items from</param>
        /// <param name="valueElementName">The Attribute within SettingItem that contains the value of the item</param>
        /// <returns>An array of the same type as T</returns>
        T[] ReadValueArray<T>(string settingPath, string valueElementName)
            where T : IConvertible;

        /// <summary>
        /// Deletes an element in the configuration by setting path, if it exists.
        /// </summary>
        /// <param name="settingPath">a string as specified, for instance: Sollano/Core</param>
        void DeleteElement(string settingPath);

        /// <summary>
        /// Returns array of directories of all the items under the path specified.
        /// </summary>
        /// <param name="path">The path where to discover elements</param>
        /// <param name="attributeName">The element name within SettingItem that contains the value of the item</param>
        /// <returns></returns>
        string[] GetPaths(string path, string attributeName);

        /// <summary>
        /// Loads configuration from file. 
        /// </summary>
        void ReloadConfiguration();
    }
}
