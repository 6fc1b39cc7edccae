using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Sollano.Framework.Core
{
	/// <summary>
    ///  A wrapper around an Xml based configuration.
    /// 
    /// Permits detailed setting changes, as well as serialization of objects
    /// to the configuration.
    /// </summary>
    public class XmlHandler
    {
        #region Constants
        
        /// <summary>
        /// The main configuration version identifier we currently support
        /// </summary>
        private const string _VERSION = "1.0.0.0";

        #endregion Constants

        #region Variable declarations

        #region Private

        /// <summary>
        /// Just initial document holding the full settings file
        /// </summary>
        private XmlDocument _xmlDataStore;
        
        /// <summary>
        /// Whether the configuration is backed by a stream instead of a file
        /// </summary>
        private bool _usingStreams;

        /// <summary>
        /// The name of the backing configuration file
        /// </summary>
        private string _xmlDataStoreName;

        /// <summary>
        /// The stream based configuration file
        /// </summary>
        private Stream _xmlDataStoreStream;
        
        /// <summary>
        /// External handles to documents that are hooked into the main one
        /// based on aliases
        /// </summary>
        private Dictionary<string, XmlDocument> _xmlExternalStoreHash;
        
        /// <summary>
        /// Keeps track of whether to auto-save or not when a setting is changed
        /// </summary>
        private bool _saveAutomatically;

        #endregion Private

        #region Public

        /// <summary>
        /// Whether to auto save
        /// </summary>
        public bool SaveAutomatically
        {
            get
            {
                return _saveAutomatically;
            }
            set
            {
                _saveAutomatically = value;
            }
        }

        #endregion Public

        #endregion Variable declarations

        #region Constructors

        /// <summary>
        /// Creates an instance that is tied to an existing stream
        /// </summary>
        /// <param name="xmlDataStoreStream">The stream containing the setting data</param>
        /// <param name="saveAutomatically">
        /// Whether to automatically save settings
        /// Note that calling Save manually uses the stream that is passed in originally.
        /// calling SaveAs() will end this mode.
        /// </param>
        public XmlHandler(Stream xmlDataStoreStream, bool saveAutomatically)
        {
            // The stream is read at once. It must be positioned at the start of the XML, and any
            // LoadFromFile reference in it throws NotSupportedException.
            _saveAutomatically = saveAutomatically;
            if (xmlDataStoreStream == null)
            {
                throw (new ArgumentNullException("xmlDataStoreStream"));
            }

            Reload(xmlDataStoreStream);
        }

        /// <summary>
        /// Creates an instance that is supported by reading from a file and saving to one
        /// </summary>
        /// <param name="xmlDataStoreName">The file the settings are tied to</param>
        /// <param name="saveAutomatically">
        /// Whether to automatically save settings
        /// Note that calling Save manually will save _ALL_ settings in the file, not just
        /// the changed element... so something to keep in mind when creating this class.
        /// </param>
        public XmlHandler(string xmlDataStoreName, bool saveAutomatically)
        {
            _saveAutomatically = saveAutomatically;
            if (xmlDataStoreName == null)
            {
                throw (new ArgumentNullException("xmlDataStoreName"));
            }
            // A missing file is not an error. An empty Configuration document is built in memory
            // and written only by the first save.
            Reload(xmlDataStoreName);
        }

        #endregion Constructors

        #region Public methods

        #region File-based

        /// <summary>
        /// Saves the data store in its current form
        /// </summary>
        public void Save()
        {
            // Writes to whichever target the last Reload or SaveAs chose.
            if (_usingStreams)
            {
                // The document replaces what the stream held, the one loaded included.
                _xmlDataStoreStream.SetLength(0);
                SaveAs(_xmlDataStoreStream);
            }
            else
            {
                SaveAs(_xmlDataStoreName);
            }
        }

        #region Stream-based

        /// <summary>
        /// Saves the data store in its current form.  If the specified stream is different than what
        /// we already have, it will use it instead, and no longer use the existing one.
        /// </summary>
        /// <param name="xmlDataStoreStream">The stream to save the data in.</param>
        public void SaveAs(Stream xmlDataStoreStream)
        {
            // Switching to stream mode forgets the file name, so later Save calls write to this
            // stream. The document is written at the stream's current position; Save empties the
            // stream first.
            _xmlDataStoreName = "";
            _xmlDataStoreStream = xmlDataStoreStream;

            _usingStreams = true;
            _xmlDataStore.Save(_xmlDataStoreStream);
        }

        #endregion Stream-based

        /// <summary>
        /// Saves the data store in its current form.  If the filename is different than what
        /// we already have, it will use it instead, and no longer use the existing one.
        /// </summary>
        /// <param name="xmlDataStoreFilename">The file to save the data in.</param>
        public void SaveAs(string xmlDataStoreFilename)
        {
            // Any stream held until now is closed here, so the caller must not use it afterwards.
            _usingStreams = false;
            _xmlDataStoreName = xmlDataStoreFilename;

            //don't need a stream to this because we're using a name.
            if (_xmlDataStoreStream != null)
            {
                _xmlDataStoreStream.Close();
                _xmlDataStoreStream = null;
            }
            _xmlDataStore.Save(_xmlDataStoreName);
        }

        /// <summary>
        /// Reloads the configuration file, discarding any unused data in the object.
        /// Doing a reload will reset any unsaved data, except in the case of using stream mode
        /// (see above)
        /// </summary>
        /// <param name="xmlDataStoreName"></param>
        public void Reload(string xmlDataStoreName)
        {
            //reset the file-based information in case we were using streams and are switching back
            //to a file handle.
            _usingStreams = false;
            _xmlDataStoreName = xmlDataStoreName;

            //don't need a stream to this because we're using a name.
            if (_xmlDataStoreStream != null)
            {
                _xmlDataStoreStream.Close();
                _xmlDataStoreStream = null;
            }
            _xmlDataStore = new XmlDocument();
            // A null resolver stops loading from fetching DTDs or external entities.
            _xmlDataStore.XmlResolver = null;
            _xmlExternalStoreHash = new Dictionary<string, XmlDocument>();

            //load a new one from the filesystem
            if (File.Exists(_xmlDataStoreName))
            {
                _xmlDataStore.Load(_xmlDataStoreName);
            }
            else
            {
                // A new document gets only a declaration and an empty Configuration root. It has
                // no Version attribute until FindSetting has to create a root.
                XmlDeclaration xmldecl = _xmlDataStore.CreateXmlDeclaration("1.0", "utf-8", null);

                // DocumentElement is still null here, so the declaration is appended first and the
                // root follows it.
                _xmlDataStore.InsertBefore(xmldecl, _xmlDataStore.DocumentElement);

                XmlElement configurationNode = _xmlDataStore.CreateElement("Configuration");

                _xmlDataStore.AppendChild(configurationNode);
            }

            // LoadFromFile paths are resolved against this file's directory.
            LoadExternalReferences(xmlDataStoreName);
        }

        #endregion File-based

        #region Stream-based

        /// <summary>
        /// Reloads the configuration file from a stream, discarding any unused data in the object.
        /// Doing a reload will reset any unsaved data.
        /// </summary>
        /// <param name="xmlDataStream"></param>
        public void Reload(Stream xmlDataStream)
        {
            //reset the file-based information as we are switching to a stream.
            _xmlDataStoreName = "";
            // The stream is kept open, and Save writes back into it.
            _xmlDataStoreStream = xmlDataStream;

            _usingStreams = true;
            _xmlDataStore = new XmlDocument();
            _xmlDataStore.XmlResolver = null;
            _xmlExternalStoreHash = new Dictionary<string, XmlDocument>();

            //load a new one from the stream
            _xmlDataStore.Load(_xmlDataStoreStream);

            // In stream mode any LoadFromFile element throws before a path is built, so no
            // directory is needed.
            LoadExternalReferences("");	//no anchoring of the filepath, as it's not needed.
        }

        #endregion Stream-based

        /// <summary>
        /// Deletes a setting from the store
        /// </summary>
        /// <param name="xPath">
        /// the XPath to the setting to delete.
        /// </param>
        public void DeleteElement(string xPath)
        {
            XmlNode settingNode;
            XmlNode parent;
            XmlNode child;

            // When the setting is missing, nothing is removed and nothing is saved.
            settingNode = FindSetting(xPath, false);
            if (settingNode == null)
                return;

            lock (this)
            {
                // delete the setting node
                parent = settingNode.ParentNode;
                child = settingNode;

                // Removes the node, then removes each ancestor left with no children and no
                // attributes. For example, deleting a/b/c where a and b hold nothing else removes
                // all three. The root element is never removed, because its parent is the
                // document, not an element.
                do
                {
                    parent.RemoveChild(child);

                    // check if we are an empty element. If we are, then go up the element heirarchy
                    // so that we don't leave empty control based elements with no parents.
                    if (parent.HasChildNodes || parent.Attributes.Count > 0)
                    {
                        break;
                    }

                    child = parent;
                    parent = parent.ParentNode;
                } while (parent is XmlElement);

                if (_saveAutomatically)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Writes a Class that is a well-formed XML serializable object
        /// </summary>
        /// <typeparam name="T">The Class to Write</typeparam>
        /// <param name="xPath">The Node to wrap the setting into.</param>
        /// <param name="value">The value to persist under the specified XPath</param>
        public void WriteClass<T>(string xPath, T value) where T : class
        {
            Type type = typeof(T);
            if (_xmlDataStore == null)
            {
                return;
            }

            // check for null
            if (string.IsNullOrEmpty(xPath))
            {
                xPath = "";
            }

            lock (this)
            {
                XmlNode valueElement = FindSetting(xPath, true);
                // Appending an attribute with the same name replaces the old one, so ObjectType
                // always names the type last written. ReadClass does not check it.
                valueElement.Attributes.Append(valueElement.OwnerDocument.CreateAttribute("ObjectType")).InnerText = type.ToString();

                // Replaces every child of the setting node, so settings nested below this path are
                // lost.
                valueElement.InnerXml = SerializeObjectToString(value,type);
                
                if (_saveAutomatically)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Writes a value in valid string format to the specified XPath, with the value being an attribute of the path
        /// </summary>
        /// <param name="xPath">the XPath to the setting</param>
        /// <param name="valueAttributeName">the attribute where to store the value [can specify "Default" for storing directly in the xml node.</param>
        /// <param name="value">The value to store</param>
        public void WriteValue<T>(string xPath, string valueAttributeName, T value)
            where T : IConvertible
        {
            if (_xmlDataStore == null)
            {
                return;
            }

            // check for null
            if (string.IsNullOrEmpty(xPath))
            {
                xPath = "";
            }

            lock (this)
            {
                XmlNode parentNode = FindSetting(xPath, true);
                if (parentNode == null)
                    throw new XmlException("Unable to create setting path [" + xPath + "]");

                // An attribute literally named Default is used as a normal attribute. Only when no
                // such attribute exists does "Default" mean the node's own text.
                XmlAttribute xmlAttr = parentNode.Attributes[valueAttributeName];

                // must create the attribute if it does not exist yet
                if (xmlAttr == null)
                {
                    // Setting InnerText replaces all child elements of the node with the text.
                    if (valueAttributeName == "Default")
                        parentNode.InnerText = value.ToString(CultureInfo.InvariantCulture);
                    else
                        xmlAttr = parentNode.OwnerDocument.CreateAttribute(valueAttributeName);
                }
                if (xmlAttr != null)
                    parentNode.Attributes.Append(xmlAttr).Value = value.ToString(CultureInfo.InvariantCulture);

                // should we auto save?
                if (_saveAutomatically)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Writes each value as the text of a child element named valueElementName, in place of
        /// the children of that name already under the XPath.
        /// </summary>
        /// <param name="xPath">the XPath to the setting, created when missing</param>
        /// <param name="valueElementName">the name of the element holding each value</param>
        /// <param name="values">The values to store</param>
        public void WriteValueArray<T>(string xPath, string valueElementName, T[] values)
            where T : IConvertible
        {
            lock (this)
            {
                XmlNode parentNode = FindSetting(xPath, true);
                XmlNodeList oldNodes = parentNode.SelectNodes(valueElementName);
                for (int i = oldNodes.Count - 1; i >= 0; i--)
                {
                    parentNode.RemoveChild(oldNodes[i]);
                }
                foreach (T value in values)
                {
                    parentNode.AppendChild(parentNode.OwnerDocument.CreateElement(valueElementName)).InnerText = value.ToString(CultureInfo.InvariantCulture);
                }

                if (_saveAutomatically)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Reads a Class that is a well-formed XML serializable object
        /// </summary>
        /// <typeparam name="T">The Class to Write</typeparam>
        /// <param name="xPath">The Node to wrap the setting into.</param>
        /// <returns>The deserialized class, or null if it wasn't found.</returns>
        public T ReadClass<T>(string xPath) where T : class
        {
            lock (this)
            {
                XmlNode valueElement = FindSetting(xPath, false);
                // A missing path gives null rather than an exception.
                if (valueElement == null)
                {
                    return null;
                }

                //deserialize it into a string
                Type type = typeof(T);
                // The target type comes from T, not from the stored ObjectType attribute. Content
                // that does not match T makes the serializer throw.
                return DeserializeObjectFromString(valueElement.InnerXml,type) as T;
            }
        }

        /// <summary>
        /// Reads a value from the specified XPath in valid string format, with a value associated with an attribute.
        /// </summary>
        /// <typeparam name="T">The type of value to read</typeparam>
        /// <param name="xPath">The settings path</param>
        /// <param name="valueAttributeName">The specific attribute, or "Default" for the node value directly</param>
        /// <param name="defaultValue">The value to return if not found</param>
        /// <returns>The value, or the defaultValue if it wasn't found or couldn't be converted</returns>
        public T ReadValue<T>(string xPath, string valueAttributeName, T defaultValue)
            where T : IConvertible
        {
            lock (this)
            {
                XmlNode valueElement = FindSetting(xPath, false);
                if (valueElement == null)
                {
                    return defaultValue;
                }

                //see if we have the attribute
                XmlAttribute valueAttribute = valueElement.Attributes[valueAttributeName];
                string valueString = null;
                if (valueAttribute == null)
                {
                    //see if we should go to the node directly
                    if (valueAttributeName == "Default")
                    {
                        valueString = valueElement.InnerText;
                    }
                }
                else
                {
                    valueString = valueAttribute.Value;
                }
                //if we don't have anything, return the default
                if (string.IsNullOrEmpty(valueString))
                {
                    return defaultValue;
                }

                object convertedValue;
                try
                {
                    // Parsing uses invariant culture, and any conversion failure returns the
                    // default instead of throwing.
                    convertedValue = Convert.ChangeType(valueString, typeof(T), CultureInfo.InvariantCulture);
                }
                catch
                {
                    return defaultValue;
                }

                if (convertedValue == null)
                {
                    return defaultValue;
                }
                return (T)convertedValue;
            }
        }

        /// <summary>
        /// Reads an array that was wrapped in a node.
        /// 
        /// Example:
        /// 
        /// <![CDATA[
        /// string[] stages = cs.GetSubNodeValuesArray<string>("Sollano/Core/Plugins", "Stage");
        /// meaning (the data in the configuration):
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
        ///  ]]>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xPath">Main node to load the sub-nodes from</param>
        /// <param name="valueElementName">The child elements whose text is read</param>
        /// <returns>An array of these converted values</returns>
        public T[] ReadValueArray<T>(string xPath, string valueElementName)
            where T : IConvertible
        {
            lock (this)
            {
                XmlNode valueElement = FindSetting(xPath, false);
                if (valueElement == null)
                {
                    return new T[0];
                }

                //otherwise grab a list of the subnodes specified
                XmlNodeList subnodes = valueElement.SelectNodes(valueElementName);
                // The element name is evaluated as XPath relative to the setting node, and results
                // come back in document order.
                T[] values = new T[subnodes.Count];

                //for each node, convert the value into a string
                for (int i = 0; i < subnodes.Count; i++)
                {
                    // Unlike ReadValue, a value that cannot be converted throws here. For example,
                    // empty text read as int raises FormatException.
                    object convertedValue = Convert.ChangeType(subnodes[i].InnerText, typeof(T), CultureInfo.InvariantCulture);
                    if (convertedValue != null)
                    {
                        values[i] = (T)convertedValue;
                    }
                }

                return values;
            }
        }

        /// <summary>
        /// Returns a list of circular namespaces calculated from the path.
        /// 
        /// the path can be defined as follows:
        /// 
        /// Array -> Array[@keyAttributeName='value']
        /// 
        /// for example:
        /// 
        /// SollanoCore/BaseDirectory[@SomeKeyName='Tiles']
        /// 
        /// </summary>
        /// <param name="xPath"></param>
        /// <param name="keyAttributeName"></param>
        /// <returns></returns>
        public string[] GetPaths(string xPath, string keyAttributeName)
        {
            //accepted formats as per the docs - circular references through the XML document
            string[] paths = xPath.Split('/');

            //always go up 1 level to see what is present
            StringBuilder innerpath = new StringBuilder();
            // Builds the parent path from all segments but the last. "Sollano/Core/Plugins" gives
            // parent "Sollano/Core" and child name "Plugins". A single segment gives "", which
            // means the root.
            for (int i = 0; i < paths.Length - 1; i++)
            {
                innerpath.Append(paths[i]);
                if (i != paths.Length - 2)
                {
                    innerpath.Append('/');
                }
            }

            XmlNode valueElement = FindSetting(innerpath.ToString(), false);
            if (valueElement == null)
            {
                return new string[0];
            }

            //otherwise grab a list of the subnodes specified
            XmlNodeList subnodes = valueElement.SelectNodes(paths[paths.Length - 1] + "[@" + keyAttributeName + "]");
            string[] values = new string[subnodes.Count];

            //for each node, convert the value into a string
            for (int i = 0; i < subnodes.Count; i++)
            {
                XmlAttribute attr = subnodes[i].Attributes[keyAttributeName];
                if (attr != null)
                {
                    // For key Stage and value 001 this gives
                    // "Sollano/Core/Plugins[@Stage='001']", a path FindSetting can both follow
                    // and create.
                    values[i] = xPath + "[@" + keyAttributeName + "='" + attr.Value + "']";
                }
            }

            return values;
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Serializes and object to a string of XML
        /// </summary>
        /// <param name="value">The object to serialize</param>
        /// <param name="type">The type of this object</param>
        /// <returns></returns>
        private static string SerializeObjectToString(object value, Type type)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                XmlWriterSettings xws = new XmlWriterSettings();

                xws.OmitXmlDeclaration = false;
                xws.CloseOutput = true;
                xws.Indent = true;
                xws.IndentChars = "\t";
                xws.Encoding = Encoding.UTF8;
                xws.ConformanceLevel = ConformanceLevel.Fragment;

                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                // The empty prefix mapping keeps the serializer from adding xsi and xsd namespace
                // declarations to the root element.
                namespaces.Add("", null);

                using (XmlWriter xw = XmlWriter.Create(sb, xws))
                {
                    // Writing an empty raw string moves the writer out of its Start state, so the
                    // serializer writes no XML declaration. The output then holds only the
                    // object's element and can be placed inside the setting node.
                    xw.WriteRaw("");

                    XmlSerializer xsr = new XmlSerializer(type);

                    xsr.Serialize(xw, value, namespaces);

                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Any serializer failure surfaces as an XmlException naming the type, with the
                // cause as its inner exception.
                throw (new XmlException("Serialization of the type " + type.ToString() + " failed", ex));
            }
        }

        /// <summary>
        /// Deserializes an object from a string of xml
        /// </summary>
        /// <param name="serializedContent">The serialized content to deserialize</param>
        /// <param name="type">The object type to deserialize</param>
        /// <returns></returns>
        private static object DeserializeObjectFromString(string serializedContent,Type type)
        {
            StringReader sr = new StringReader(serializedContent);
            XmlSerializer xsr = new XmlSerializer(type);

            return (xsr.Deserialize(sr));
        }

        /// <summary>
        /// Only direct children of the root that carry LoadFromFile are loaded. The element name
        /// becomes the alias, and two elements with the same name make Dictionary.Add throw.
        /// </summary>
        private void LoadExternalReferences(string filename)
        {
            XmlNodeList ExternalReferences = _xmlDataStore.DocumentElement.ChildNodes;

            foreach (XmlNode ExternalReference in ExternalReferences)
            {
                if (ExternalReference.NodeType == XmlNodeType.Element)
                {
                    XmlAttribute loadFromFileAttr = ExternalReference.Attributes["LoadFromFile"];
                    if (loadFromFileAttr != null)
                    {
                        //load the data store as well, so this becomes wired in and
                        //assigned the appropriate .
                        if (_usingStreams)
                        {
                            throw (new NotSupportedException("External Configuration Files not supported when using streams"));
                        }
                        else
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.XmlResolver = null;
                            // For a config at "settings\app.xml" with LoadFromFile="gfx.xml", this
                            // loads "settings\gfx.xml". A file name without a directory leaves the
                            // value relative to the working directory.
                            doc.Load(Path.Combine(Path.GetDirectoryName(filename), loadFromFileAttr.Value));

                            _xmlExternalStoreHash.Add(ExternalReference.Name, doc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cycles through the data store and finds the node, or creates it if the parameter is specified
        /// </summary>
        /// <param name="path">A path to the data node or attribute</param>
        /// <param name="create">Whether to create the element and all children up to and including it.
        /// Useful for doing creations w/o explicitly calling create methods for each element.</param>
        /// <returns>an XmlNode of the setting, otherwise null if error</returns>
        private XmlNode FindSetting(string path, bool create)
        {
            // split the path and evaluate
            string[] arrPath = path.Split('/');

            // Reading with no root returns null. Writing creates a Configuration root that carries
            // the Version attribute.
            if (_xmlDataStore.DocumentElement == null)
            {
                if (create == false)
                {
                    return null;
                }
                _xmlDataStore.AppendChild(_xmlDataStore.CreateElement("Configuration"));
                XmlAttribute xmlAttrVer = _xmlDataStore.CreateAttribute("Version");
                xmlAttrVer.InnerText = _VERSION;
                _xmlDataStore.DocumentElement.Attributes.Append(xmlAttrVer);
            }

            XmlNode currentNode = _xmlDataStore.DocumentElement;

            // An empty path means the root element itself. The writers turn null into "" before
            // calling.
            if (arrPath.Length == 1 && String.IsNullOrEmpty(arrPath[0]))
            {
                return currentNode;
            }
            for (int i = 0; i < arrPath.Length; i++)
            {
                string nodeName = arrPath[i];
                string subKeyName = "KeyName";
                string subKeyValue = "";

                bool keyedNode = nodeName.Contains("[") && nodeName.Contains("]");
                XmlDocument externalDocument;
                // Only a plain first segment can switch the lookup into an aliased external
                // document. Bracketed segments never do.
                if (i == 0 && !keyedNode && _xmlExternalStoreHash.TryGetValue(nodeName, out externalDocument))
                {
                    currentNode = externalDocument.DocumentElement;
                }

                // Each segment is evaluated as XPath relative to the current node, so a segment
                // may carry a predicate such as Plugins[@Stage='001'].
                XmlNode node = currentNode.SelectSingleNode(nodeName);


                //instance a new one if not found and create is passed and out
                //of here otherwise
                if (node == null)
                {
                    if (create == true)
                    {

                        //verify if we are using something like AppSetting[Default='asdf']
                        //because we must instantiate that as well
                        if (keyedNode)
                        {
                            int indexOfOpenBrace = nodeName.IndexOf('[');
                            // Assumes ']' is the last character. "Plugins[@Stage='001']" gives the
                            // name "Plugins" and the remainder "@Stage='001'".
                            string remainder = nodeName.Substring(indexOfOpenBrace + 1, nodeName.Length - indexOfOpenBrace - 2);

                            nodeName = nodeName.Substring(0, indexOfOpenBrace);

                            if (remainder[0] != '@')
                            {
                                throw new XmlException("XPath creation is only supported with [@Key='Value'] syntax");
                            }
                            remainder = remainder.Substring(1);
                            indexOfOpenBrace = remainder.IndexOf('=');
                            if (indexOfOpenBrace == -1)
                            {
                                throw new XmlException("XPath creation is only supported with [@Key='Value'] syntax");
                            }

                            // Splits at the first '='. "@Stage='001'" gives the key "Stage" and
                            // the value "'001'".
                            subKeyName = remainder.Substring(0, indexOfOpenBrace);

                            subKeyValue = remainder.Substring(indexOfOpenBrace + 1);
                            // One character is dropped from each end when the value starts with a
                            // quote. Unquoted values are kept as they are.
                            if (subKeyValue[0] == '\'' || subKeyValue[0] == '"')
                            {
                                subKeyValue = subKeyValue.Substring(1, subKeyValue.Length - 2);
                            }

                            node = currentNode.AppendChild(currentNode.OwnerDocument.CreateElement(nodeName));
                            // The key attribute is written so that the same predicate matches this
                            // new element on the next lookup.
                            node.Attributes.Append(node.OwnerDocument.CreateAttribute(subKeyName)).Value = subKeyValue;
                        }
                        else
                        {
                            node = currentNode.AppendChild(currentNode.OwnerDocument.CreateElement(nodeName));
                        }
                    }
                    else
                    {
                        return null;
                    }
                }

                currentNode = node;
            }
            return currentNode;
        }

        #endregion Private methods
    }
}
