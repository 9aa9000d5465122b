namespace ixvevo.OBVIZA.VELLANEX.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Folder/group.
    /// </summary>
    public sealed class Group : IItem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Group"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="groupId">Group id.</param>
        /// <param name="items">Items.</param>
        public Group(string name, string groupId, IList<IItem> items)
        {
            // Holds the list passed in by reference rather than copying it.
            Name = name;
            GroupId = groupId;
            Items = items;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the group id.
        /// </summary>
        public string GroupId { get; private set; }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        public IList<IItem> Items { get; private set; }

        #endregion Properties
    }

    /// <summary>
    /// Watched item.
    /// </summary>
    public sealed class WatchedItem : IItem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WatchedItem"/> class.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="name">Name.</param>
        /// <param name="watchStatus">Watch status.</param>
        /// <param name="installCheck">Installcheck.</param>
        /// <param name="items">The items.</param>
        /// <param name="installedKey">The installed key.</param>
        public WatchedItem(Guid id, string name, int watchStatus, int installCheck, IList<IItem> items, string installedKey)
        {
            // Id may be Guid.Empty when the manifest guid was missing or invalid.
            Id = id;
            Name = name;
            // The same integer stored as watchStatus in the manifest; 2 when the attribute could
            // not be parsed.
            WatchStatus = watchStatus;
            InstallCheck = installCheck;
            // Holds the flattened option list from all of the item's option groups.
            Items = items;
            InstalledKey = installedKey;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The WMI key name, if any, to determine whether or not the item is installed
        /// </summary>
        public string InstalledKey { get; private set; }

        /// <summary>
        /// Gets or sets the watch status.
        /// </summary>
        public int WatchStatus { get; private set; }

        /// <summary>
        /// Gets or sets the installation check.
        /// </summary>
        public int InstallCheck { get; private set; }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        public IList<IItem> Items { get; private set; }

        #endregion Properties
    }

    /// <summary>
    /// Option item.
    /// </summary>
    public sealed class OptionItem : IItem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionItem"/> class.
        /// </summary>
        /// <param name="parentId">Parent watched item guid.</param>
        /// <param name="id">Option identifier.</param>
        /// <param name="optionName">OptionName.</param>
        /// <param name="description">Description.</param>
        /// <param name="selected">Selected.</param>
        /// <param name="groupName">GroupName.</param>
        /// <param name="level">Level.</param>
        public OptionItem(Guid parentId, Guid id, string optionName, string description, int selected, string groupName, string level)
        {
            // Links the option back to its watched item; there is no object reference, only the
            // guid.
            ParentId = parentId;
            Id = id;
            OptionName = optionName;
            Name = description;
            // Kept as the manifest integer, 0 when missing or unparsable;
            // UpdateOptionSelectedStatus writes only "0" or "1".
            Selected = selected;
            GroupName = groupName;
            Level = level;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the parent id.
        /// </summary>
        public Guid ParentId { get; private set; }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the OptionName.
        /// </summary>
        public string OptionName { get; private set; }

        /// <summary>
        /// Gets or sets the selected flag.
        /// </summary>
        public int Selected { get; private set; }

        /// <summary>
        /// Gets or sets the GroupName.
        /// </summary>
        public string GroupName { get; private set; }

        /// <summary>
        /// Gets or sets the level.
        /// </summary>
        public string Level { get; private set; }

        #endregion Properties
    }
}
