namespace ixvevo.OBVIZA.VELLANEX.Data
{
    using System;
    using System.Collections.Generic;
    using Logging;


    /// <summary>
    /// Wrapper class analogous to the manifest.
    /// </summary>
    public sealed class ManifestObject
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ManifestObject"/> class.
        /// </summary>
        /// <param name="xml">The XML.</param>
        public ManifestObject(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml)
        {
            // The wrapper holds this reference rather than a copy, so every setter below edits the
            // caller's XML tree in place.
            m_Xml = xml;
            // Snapshots are built once here; Version, OperationModes, RepetitionRules and Items do
            // not track later edits until Refresh is called again.
            Refresh();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            // info
            Version = GetVersion(m_Xml);
            // Operation modes and repetition rules swallow read errors and yield empty lists, but
            // Items does not, so a missing watchedItems element makes construction throw.
            OperationModes = ReadOperationModes(m_Xml);

            // watched items
            RepetitionRules = ReadRepetitionRules(m_Xml);
            // Edits made through UpdateItemWatchStatus or UpdateOptionSelectedStatus change the
            // XML only; the Items objects keep their old values until this runs again.
            Items = ReadItems(m_Xml);
        }

        /// <summary>
        /// Handles item watch status updates.
        /// </summary>
        /// <param name="id">Id.</param>
        /// <param name="watchStatus">New watch status.</param>
        public void UpdateItemWatchStatus(Guid id, int watchStatus)
        {
            // Matches on the "guid" attribute as text, so the manifest must store it in the
            // Guid.ToString() "D" form (lowercase, hyphenated) for the lookup to succeed.
            Helper.DynamicXml item = m_Xml.GetElementFromAttribute("guid", id.ToString());
            if (item != null)
            {
                item["watchStatus"] = watchStatus.ToString();
            }
            else
            {
                // Only statuses 1 and 3 are logged when the item is missing; any other status for
                // an absent item is dropped silently.
                if (watchStatus == (int)WatchStatus.Watch || watchStatus == (int)WatchStatus.WatchIfInstalled)
                {
                    // Warn that a watched item has been deleted
                    HpLogger.Log.Warning("Watched item missing in manifest: " + id);
                }
            }
        }

        /// <summary>
        /// Updates the option selected status.
        /// </summary>
        /// <param name="groupName">Group name.</param>
        /// <param name="optionName">Option name.</param>
        /// <param name="isSelected">If set to <c>true</c> is selected.</param>
        public void UpdateOptionSelectedStatus(string groupName, string optionName, bool? isSelected)
        {
            // A selected value of null is written as "0", the same as false.
            Helper.DynamicXml item = m_Xml.GetOptionElement("groupName", groupName, "optionName", optionName);
            if (item != null)
                item["selected"] = (isSelected == true ? "1" : "0");
            else
                HpLogger.Log.Information("Item not found.  Cannot update Group:{0}, Name:{1}, Selection:{2}", groupName, optionName, isSelected.ToString());
        }

        /// <summary>
        /// Gets the item watch status.
        /// </summary>
        /// <param name="id">Id.</param>
        /// <returns>The requested watch status.</returns>
        public int? GetItemWatchStatus(Guid id)
        {
            int? watchStatus = null;
            Helper.DynamicXml item = m_Xml.GetElementFromAttribute("guid", id.ToString());
            if (item != null)
            {
                // A failed parse returns null.
                int itemWatchStatus;
                if (int.TryParse(item["watchStatus"], out itemWatchStatus))
                    watchStatus = itemWatchStatus;
            }

            // Null means either no element with that guid or a watchStatus that is not an integer;
            // callers cannot tell the two apart.
            return watchStatus;
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Serialises the live XML, so it includes every change made through the setters.
            return m_Xml.ToString();
        }

        #region private methods

        #region updateInfo

        #region version

        /// <summary>
        /// Gets the manifest version.
        /// </summary>
        public ManifestVersion Version { get; private set; }

        /// <summary>
        /// Gets or sets the update frequency in hours.
        /// </summary>
        public int UpdateFrequencyInHours
        {
            get
            {
                // Read on every access straight from the XML; a missing element or non-integer
                // value falls back to 24 and logs an error.
                return GetUpdateFrequencyInHours(m_Xml);
            }

            set
            {
                SetUpdateFrequencyInHours(m_Xml, value);
            }
        }

        /// <summary>
        /// Gets the version
        /// </summary>
        /// <param name="xml">XML</param>
        /// <returns>The version</returns>
        private static ManifestVersion GetVersion(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml)
        {
            // Read directly from the root element's "ver" attribute, without the error handling
            // the other readers have.
            return new ManifestVersion(xml["ver"]);
        }

        /// <summary>
        /// Gets the update frequency in hours.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns></returns>
        private static int GetUpdateFrequencyInHours(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml)
        {
            // The default of 24 is returned whenever the path or the number cannot be read.
            int updateFrequencyInHours = 24;
            try
            {
                updateFrequencyInHours = int.Parse(xml.GetElement("info").GetElement("update")["updateFrequencyInHours"]);
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error reading updateFrequencyInHours: " + e.Message);
            }
            return updateFrequencyInHours;
        }


        /// <summary>
        /// Sets the update frequency in hours.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <param name="updateFrequencyInHours">The update frequency in hours.</param>
        private static void SetUpdateFrequencyInHours(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml, int updateFrequencyInHours)
        {
            try
            {
                // Any int is accepted here, including zero and negatives; a missing info or update
                // element only logs an error and nothing is written.
                xml.GetElement("info").GetElement("update")["updateFrequencyInHours"] = updateFrequencyInHours.ToString();
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error writing updateFrequencyInHours: " + e.Message);
            }
        }


        #endregion version

        #region operation modes

        /// <summary>
        /// Type of operation modes.
        /// </summary>
        public IList<OperationMode> OperationModes { get; private set; }

        /// <summary>
        /// Gets or sets the current operation mode.
        /// </summary>
        public OperationMode OperationMode
        {
            get
            {
                // Returns OperationMode.unknown when the element is missing or the text does not
                // match an enum name exactly (Enum.Parse here is case-sensitive).
                return GetOperationMode(m_Xml);
            }

            set
            {
                SetOperationMode(m_Xml, value);
            }
        }

        /// <summary>
        /// Determines whether [is quarantine enabled].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is quarantine enabled]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsQuarantineEnabled
        {
            get
            {
                // Missing attribute or element gives false.
                return GetQuarantineMode(m_Xml);
            }

            set
            {
                SetQuarantineMode(m_Xml, value);
            }
        }

        /// <summary>
        /// Determines whether [is quarantine is hidden].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is quarantine is hidden]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsQuarantineHidden
        {
            get
            {
                // Note the defaults differ: a missing attribute gives false, but a missing info
                // element (exception path) keeps true.
                return GetHideQuarantineFlag(m_Xml);
            }

            set
            {
                SetHideQuarantineFlag(m_Xml, value);
            }
        }

        /// <summary>
        /// Gets the operation mode.
        /// </summary>
        /// <param name="xml">XML</param>
        /// <returns>The current operation mode</returns>
        private static OperationMode GetOperationMode(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml)
        {
            OperationMode operationMode = OperationMode.unknown;
            try
            {
                string selection = xml.GetElement("info").GetElement("operationMode")["selected"];
                // Enum.Parse also accepts numeric text, so "5" parses even when no member has that
                // value.
                operationMode = (OperationMode)Enum.Parse(typeof(OperationMode), selection);
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error reading operationMode: " + e.Message);
            }
            return operationMode;
        }

        /// <summary>
        /// Gets a value indicating whether [quarantine enable].
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns></returns>
        private static bool GetQuarantineMode(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml)
        {
            bool quarantine = false;
            try
            {
                string selection = xml.GetElement("info")["enableQuarantine"];
                // Comparison is case-insensitive; anything but "true" in some casing counts as
                // false.
                quarantine = (selection != null && (selection.ToUpper() == "TRUE"));
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error reading enableQuarantine: " + e.Message);
            }
            return quarantine;
        }

        /// <summary>
        /// Determines whether [is quarantine hidden].
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns></returns>
        private static bool GetHideQuarantineFlag(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml)
        {
            // Only stays true when reading throws; a present element with no attribute yields
            // false on the next line.
            bool hide = true;
            try
            {
                string selection = xml.GetElement("info")["hideQuarantine"];
                hide = (selection != null && (selection.ToUpper() == "TRUE"));
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error reading hideQuarantine: " + e.Message);
            }
            return hide;
        }

        /// <summary>
        /// Sets the operation mode.
        /// </summary>
        /// <param name="xml">XML</param>
        /// <param name="selected">The new selection</param>
        private static void SetOperationMode(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml, OperationMode selected)
        {
            try
            {
                // Written as the enum name, which the getter parses back with Enum.Parse.
                xml.GetElement("info").GetElement("operationMode")["selected"] = selected.ToString();
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error writing operationMode: " + e.Message);
            }
        }


        /// <summary>
        /// Sets the quarantine mode.
        /// </summary>
        /// <param name="xml">XML</param>
        /// <param name="selected">The new selection</param>
        private static void SetQuarantineMode(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml, bool selected)
        {
            try
            {
                // Lowercased so the manifest holds "true"/"false" rather than bool.ToString's
                // "True"/"False"; the reader accepts either.
                xml.GetElement("info")["enableQuarantine"] = selected.ToString().ToLower();
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error writing enableQuarantine: " + e.Message);
            }
        }


        /// <summary>
        /// Sets the hide quarantine flag.
        /// </summary>
        /// <param name="xml">XML</param>
        /// <param name="isHidden">The new selection</param>
        private static void SetHideQuarantineFlag(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml, bool isHidden)
        {
            try
            {
                xml.GetElement("info")["hideQuarantine"] = isHidden.ToString().ToLower();
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error writing hideQuarantine: " + e.Message);
            }
        }


        /// <summary>
        /// Parses the read string and returns the corresponding operation mode
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>An operation mode</returns>
        private static OperationMode ParseOperationMode(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml item)
        {
            OperationMode operationMode = OperationMode.unknown;
            try
            {
                // TryParse never throws for a string, so this try block only guards the item
                // indexer.
                if (!Enum.TryParse(item["name"], out operationMode))
                {
                    operationMode = OperationMode.unknown;
                }
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Can't read operation mode: " + e.Message);
            }
            return operationMode;
        }

        /// <summary>
        /// Reads the operation modes.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        private static IList<OperationMode> ReadOperationModes(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml parent)
        {
            List<OperationMode> operationModes = new List<OperationMode>();

            try
            {
                Helper.DynamicXml info = parent.GetElement("info");
                Helper.DynamicXml operationMode = info.GetElement("operationMode");

                // List order follows document order of the operation elements; unparsable names
                // appear as unknown entries rather than being skipped.
                foreach (Helper.DynamicXml item in operationMode.GetElements("operation"))
                {
                    operationModes.Add(ParseOperationMode(item));
                }
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Can't read operation modes: " + e.Message);
            }

            return operationModes;
        }

        #endregion operation modes

        #region repetition rule

        /// <summary>
        /// Type of repetition rule.
        /// </summary>
        public IList<RepetitionRule> RepetitionRules { get; private set; }

        /// <summary>
        /// Gets or sets the current repetition rule.
        /// </summary>
        public RepetitionRule RepetitionRule
        {
            get
            {
                return GetRepetitionRule(m_Xml);
            }

            set
            {
                SetRepetitionRule(m_Xml, value);
            }
        }


        /// <summary>
        /// Gets the repetition rule.
        /// </summary>
        /// <param name="xml">XML</param>
        /// <returns>The repetition rule</returns>
        private static RepetitionRule GetRepetitionRule(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml)
        {
            RepetitionRule rule = RepetitionRule.unknown;
            try
            {
                string selection = xml.GetElement("info").GetElement("repetitionRule")["selected"];

                // Same rules as the operation mode reader: exact enum name or numeric text,
                // otherwise unknown.
                rule = (RepetitionRule)Enum.Parse(typeof(RepetitionRule), selection);
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error reading repetitionRule: " + e.Message);
            }
            return rule;
        }

        /// <summary>
        /// Sets the repetition rule.
        /// </summary>
        /// <param name="xml">XML</param>
        /// <param name="selected">The new selection</param>
        private static void SetRepetitionRule(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml xml, RepetitionRule selected)
        {
            try
            {
                xml.GetElement("info").GetElement("repetitionRule")["selected"] = selected.ToString();
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error writing repetitionRule: " + e.Message);
            }
        }

        /// <summary>
        /// Parses the read string and returns the corresponding repetition rule
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>A repetition rule</returns>
        private static RepetitionRule ParseRepetitionRule(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml item)
        {
            // Unlike ParseOperationMode there is no try here, so an indexer exception goes to the
            // caller's catch and stops the remaining rules from being read.
            RepetitionRule repetitionRule;
            if (!Enum.TryParse(item["name"], out repetitionRule))
            {
                repetitionRule = RepetitionRule.unknown;
            }
            return repetitionRule;
        }

        /// <summary>
        /// Reads the repetition rules.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        private static IList<RepetitionRule> ReadRepetitionRules(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml parent)
        {
            List<RepetitionRule> repetitionRules = new List<RepetitionRule>();

            try
            {
                Helper.DynamicXml info = parent.GetElement("info");
                Helper.DynamicXml repetitionRule = info.GetElement("repetitionRule");

                // Entries with unrecognised names are kept as RepetitionRule.unknown, so the list
                // can hold several unknowns.
                foreach (Helper.DynamicXml item in repetitionRule.GetElements("rule"))
                {
                    repetitionRules.Add(ParseRepetitionRule(item));
                }
            }
            catch (Exception e)
            {
                HpLogger.Log.Error("Error updating repetition rules: " + e.Message);
            }

            return repetitionRules;
        }

        #endregion repetition rule

        #region watched items

        #region data

        /// <summary>
        /// Item collection.
        /// </summary>
        public IList<IItem> Items { get; private set; }

        #endregion data

        #region XML methods

        /// <summary>
        /// Creates the watched item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>A watched item.</returns>
        private static WatchedItem CreateWatchedItem(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml item)
        {
            Guid id;
            // A missing or malformed guid becomes Guid.Empty, so several items can share that id
            // and guid lookups by it become ambiguous.
            if (!Guid.TryParse(item["guid"], out id))
            {
                id = Guid.Empty;
            }

            string name = item["description"];
            string installedKey = item["installedKey"];

            int watchStatus;
            if (!int.TryParse(item["watchStatus"], out watchStatus))
            {
                // A missing or non-integer watchStatus defaults to 2.
                watchStatus = (int)WatchStatus.NotWatching;
            }

            int installCheckValue;
            if (!int.TryParse(item["installCheck"], out installCheckValue))
            {
                installCheckValue = 0;
            }

            // Options from all option groups are flattened into one list; the group shows only
            // through each option's GroupName.
            List<IItem> options = new List<IItem>();
            foreach (Helper.DynamicXml optionGroup in item.GetElements("optionGroup"))
            {
                foreach (Helper.DynamicXml option in optionGroup.GetElements("option"))
                {
                    // Each option records the parent's id, which may be Guid.Empty when the parent
                    // guid was unreadable.
                    options.Add(CreateOptionItem(option, id));
                }
            }

            return new WatchedItem(id, name, watchStatus, installCheckValue, options, installedKey);
        }

        /// <summary>
        /// Creates the option item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="parentWatchedItemId">The parent watched item id.</param>
        /// <returns>An option item.</returns>
        private static OptionItem CreateOptionItem(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml item, Guid parentWatchedItemId)
        {
            Guid id;
            if (!Guid.TryParse(item["guid"], out id))
            {
                id = Guid.Empty;
            }
            string name = item["description"];
            string groupName = item["groupName"];
            string optionName = item["optionName"];
            string level = item["level"];

            int selected;
            if (!int.TryParse(item["selected"], out selected))
            {
                selected = 0;
            }

            return new OptionItem(parentWatchedItemId, id, optionName, name, selected, groupName, level);
        }

        /// <summary>
        /// Reads the items.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        private static IList<IItem> ReadItems(ixvevo.OBVIZA.VELLANEX.Helper.DynamicXml parent)
        {
            List<IItem> items = new List<IItem>();
            Helper.DynamicXml watchedItems = parent.GetElement("watchedItems");

            // Groups are added before loose watched items, so output order is not document order
            // when the two are interleaved.
            foreach (Helper.DynamicXml item in watchedItems.GetElements("group"))
            {
                items.Add(CreateGroup(item));
            }

            foreach (Helper.DynamicXml item in watchedItems.GetElements("watchedItem"))
            {
                items.Add(CreateWatchedItem(item));
            }

            return items;
        }

        /// <summary>
        /// Creates the group.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        private static Group CreateGroup(Helper.DynamicXml parent)
        {
            List<IItem> items = new List<IItem>();

            // Recurses for nested groups without a depth limit; deeply nested XML grows the call
            // stack accordingly.
            foreach (Helper.DynamicXml item in parent.GetElements("group"))
            {
                items.Add(CreateGroup(item));
            }

            foreach (Helper.DynamicXml item in parent.GetElements("watchedItem"))
            {
                items.Add(CreateWatchedItem(item));
            }

            // Name and groupId may be null when the attributes are absent; no check is made.
            string name = parent["name"];
            string groupId = parent["groupId"];

            return new Group(name, groupId, items);
        }

        #endregion XML methods

        #endregion watched items

        #endregion updateInfo

        #endregion private methods

        #endregion methods

        #region Private Fields

        private readonly Helper.DynamicXml m_Xml;

        #endregion Private Fields
    }
}
