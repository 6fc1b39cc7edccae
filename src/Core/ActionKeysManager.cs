/*
 * Parses keyboard shortcut definitions such as "Ctrl+S" into ActionKey objects and finds the one
 * that matches a key press. ActionKeysManager keeps two static, process-wide stores: a map from
 * lower-cased group name to that group's actions, and a list of the parsed key names. Either a
 * configuration service or an XML node fills them. GetKeyAction takes a WinForms KeyEventArgs and
 * a group name and returns the first matching action in that group, while ContainsKey only reports
 * whether a key name was loaded. ReloadActionKeys empties both stores before loading again; the
 * two loaders only add to them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Sollano.Framework.Core
{
    /// <summary>
    /// Holds one shortcut definition; the modifier flags have no setters and change only as a side
    /// effect of assigning Key.
    /// </summary>
    public class ActionKey
    {
        
        bool _ctrlPressed = false;
        public bool CtrlPressed
        {
            get { return _ctrlPressed; }

        }

        bool _altPressed = false;
        public bool AltPressed
        {
            get { return _altPressed; }
        }

        bool _shiftPressed = false;
        public bool ShiftPressed
        {
            get { return _shiftPressed; }
        }

        public string ActionName;
        public string ActionType;
        /// <summary>
        /// Holds the key text left after the modifiers are removed; it is lower-cased when a
        /// modifier was found, otherwise kept exactly as assigned.
        /// </summary>
        string _key;
        public string Key
        {
            get { return _key; }
            // The branches are tried in the order ctrl, shift, alt. Ctrl and shift reassign Key on
            // the remaining text, so later modifiers are caught as well. Alt needs no recursion
            // because by then the other two words are gone. A value without "+", such as "Alt"
            // alone, is stored unchanged with no flag set.
            set
            {
                // Each modifier is recorded: the text left after one is set again as the key, so
                // "Ctrl+Shift+S" sets CtrlPressed and ShiftPressed and the key becomes "s".
                if (value.ToLower(new CultureInfo("en-us", false)).Contains("ctrl") && value.ToLower().Contains("+"))
                {
                    _ctrlPressed = true;
                    _key = value.ToLower(new CultureInfo("en-us", false)).Replace("ctrl", "");
                    Key = _key;
                    _key = _key.ToLower(new CultureInfo("en-us", false)).Replace("+", "");
                }
                else if (value.ToLower(new CultureInfo("en-us", false)).Contains("shift") && value.ToLower(new CultureInfo("en-us", false)).Contains("+"))
                {
                    _shiftPressed = true;
                    _key = value.ToLower(new CultureInfo("en-us", false)).Replace("shift", "");
                    Key = _key;
                    _key = _key.ToLower(new CultureInfo("en-us", false)).Replace("+", "");
                }
                else if (value.ToLower(new CultureInfo("en-us", false)).Contains("alt") && value.ToLower(new CultureInfo("en-us", false)).Contains("+"))
                {
                    _altPressed = true;
                    _key = value.ToLower(new CultureInfo("en-us", false)).Replace("alt", "");
                    _key = _key.ToLower(new CultureInfo("en-us", false)).Replace("+", "");
                }
                else
                {
                    _key = value;
                }
            }
        }
        public string Parm1;
        public string Parm2;
        public int ID;
    }

    public class ActionKeysManager
    {
        /// <summary>
        /// Maps each lower-cased group name to its actions; the same ActionKey instance can sit in
        /// several lists.
        /// </summary>
        static Dictionary<string, List<ActionKey>> Keys  = new Dictionary<string,List<ActionKey>>();
        /// <summary>
        /// Holds the parsed key text of every loaded action, duplicates included, so "Ctrl+S" adds
        /// "s".
        /// </summary>
        static List<string> _usedKeys = new List<string>();

        /// <summary>
        /// Reads every actionGroup path and each action under it. Missing values fall back to the
        /// defaults given here, so an action without an id gets ID 0 and one without a key gets the
        /// literal default text.
        /// </summary>
        public static void LoadActionKeys(IConfigurationService configuration)
        {
            string[] actionGroups = configuration.GetPaths("ShortKeys/KeyActions/actionGroup", "name");
            foreach (string path in actionGroups)
            {
                string actionGroup = configuration.ReadValue<string>(path, "name", "*unnamed group*");
                string[] actionKeys = configuration.GetPaths(path + "/action", "name");
                foreach (string actionPath in actionKeys)
                {
                    ActionKey key = new ActionKey();
                    key.ActionName = configuration.ReadValue<string>(actionPath, "name", "*unnamed key*");
                    key.ActionType = configuration.ReadValue<string>(actionPath, "actionType", "*unknown type*");
                    key.Key = configuration.ReadValue<string>(actionPath, "key", "*unknown key*");
                    key.Parm1 = configuration.ReadValue<string>(actionPath, "parm1", "");
                    key.Parm2 = configuration.ReadValue<string>(actionPath, "parm2", "");
                    key.ID = configuration.ReadValue<int>(actionPath, "id", 0);
                    // A comma-separated group name registers the same ActionKey instance under
                    // each group; names are trimmed, so "a, b" yields the group "b".
                    foreach (string group in actionGroup.Split(','))
                    {
                        AddActionKey(group.Trim().ToLower(new CultureInfo("en-us", false)), key);
                    }
                    // Runs once per action, not once per group, and after the Key setter has
                    // stripped the modifiers.
                    _usedKeys.Add(key.Key);
                }
            }
        }

        /// <summary>
        /// Creates a group's list on first use, so several configuration entries can add to the
        /// same group.
        /// </summary>
        private static void AddActionKey(string actionGroup, ActionKey actionKey)
        {
            if (!Keys.ContainsKey(actionGroup))
                Keys.Add(actionGroup, new List<ActionKey>());
            Keys[actionGroup].Add(actionKey);
        }

        public static void ReloadActionKeys(IConfigurationService configuration)
        {
            Keys.Clear();
            _usedKeys.Clear();
            LoadActionKeys(configuration);
        }

        public static List<ActionKey> GetActionKeys(string actionGroup)
        {
            // Group names are stored lower-cased, as GetKeyAction looks them up; an unknown group
            // throws KeyNotFoundException.
            return Keys[actionGroup.ToLower(new CultureInfo("en-us", false))];
        }

        /// <summary>
        /// Matches only the exact lower- or upper-case form of c, so "s" and "S" both find a stored
        /// "s". A stored key kept in mixed case, such as "PageUp" assigned without a modifier, is
        /// found by neither form.
        /// </summary>
        public static bool ContainsKey(string c)
        {
            return _usedKeys.Contains(c.ToLower(new CultureInfo("en-us", false))) || _usedKeys.Contains(c.ToUpper(new CultureInfo("en-us", false)));
        }

        /// <summary>
        /// Expects each child of keyActionsNode to be a group element with a name attribute, whose
        /// children are actions carrying name, actionType, key, parm1 and parm2 attributes. ID is
        /// not read here and stays 0, and group names are not split on commas.
        /// </summary>
        public static void LoadActionKeys(System.Xml.XmlNode keyActionsNode)
        {
            try
            {
                System.Xml.XmlNodeList groups = keyActionsNode.ChildNodes;
                foreach (System.Xml.XmlNode groupNode in groups)
                {
                    
                    System.Xml.XmlNodeList keyActionsInGroup = groupNode.ChildNodes;
                    List<ActionKey> addKeyGroup = new List<ActionKey>();
                    foreach (System.Xml.XmlNode keyActionXML in keyActionsInGroup)
                    {
                        // XML comments placed between action elements are skipped here.
                        if (keyActionXML.Name == "#comment")
                            continue;
                        ActionKey key = new ActionKey();
                        key.ActionName = keyActionXML.Attributes["name"].Value;
                        key.ActionType = keyActionXML.Attributes["actionType"].Value;
                        key.Key = keyActionXML.Attributes["key"].Value;
                        key.Parm1 = keyActionXML.Attributes["parm1"].Value;
                        key.Parm2 = keyActionXML.Attributes["parm2"].Value;
                        addKeyGroup.Add(key);
                        _usedKeys.Add(key.Key);
                    }
                    string actionGroupName = groupNode.Attributes["name"].Value.ToLower(new CultureInfo("en-us", false));
                    // Keys.Add throws ArgumentException when the group name already exists,
                    // including a group loaded earlier from configuration, so this loader cannot
                    // extend an existing group.
                    Keys.Add(actionGroupName, addKeyGroup);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
           

        }

        /// <summary>
        /// Tests the group's actions in list order and returns the first hit, or null when the
        /// group is unknown or nothing matches. A pressed modifier matches any action that shares
        /// that modifier and key, so Ctrl+Shift+S returns an action defined as "Ctrl+S" if it comes
        /// first in the list.
        /// </summary>
        public static ActionKey GetKeyAction(KeyEventArgs key, string groupName)
        {
            List<ActionKey> keyActions = null;
            if (Keys.TryGetValue(groupName.ToLower(new CultureInfo("en-us", false)),out keyActions))
            {
                foreach (ActionKey action in keyActions)
                {
                    // KeyCode.ToString() gives the enum name, so Keys.S becomes "s" after lowering
                    // and matches a parsed "s". Multi-letter keys must therefore be written in
                    // definitions the same way as their enum name.
                    if (key.Alt && action.AltPressed && action.Key.ToLower(new CultureInfo("en-us", false)) == key.KeyCode.ToString().ToLower(new CultureInfo("en-us", false)))
                    {
                        return action;
                    }
                    if (key.Control && action.CtrlPressed && action.Key.ToLower(new CultureInfo("en-us", false)) == key.KeyCode.ToString().ToLower(new CultureInfo("en-us", false)))
                    {
                        return action;
                    }
                    if (key.Shift && action.ShiftPressed && action.Key.ToLower(new CultureInfo("en-us", false)) == key.KeyCode.ToString().ToLower(new CultureInfo("en-us", false)))
                    {
                        return action;
                    }
                    // A key with no modifiers pressed matches only an action defined without one.
                    if (!key.Alt && !key.Control && !key.Shift && !action.AltPressed && !action.CtrlPressed && !action.ShiftPressed && action.Key.ToLower(new CultureInfo("en-us", false)) == key.KeyCode.ToString().ToLower(new CultureInfo("en-us", false)))
                    {
                        return action;
                    }
                }
            }
            return null;
        }

    }
}
