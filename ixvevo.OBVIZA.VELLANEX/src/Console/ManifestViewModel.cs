/*
 * Presents a ManifestObject for editing as a tree of Category nodes plus scalar settings such as
 * update frequency, operation mode and repetition rule. The constructor copies the scalars and
 * registers the screen helper that every Category then shares. It then builds the tree with
 * ToCategories, pairing each item with its match in the optional default manifest so each node
 * knows its default. ToManifestObject writes the tree and scalars back into the same
 * ManifestObject and returns it, while MergeSelection applies another manifest's choices onto the
 * current tree. HasChanged and IsDefault compare the current state with the held and the default
 * manifest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ixvevo.OBVIZA.VELLANEX.Data;
using ixvevo.OBVIZA.VELLANEX.Helper;
using ixvevo.OBVIZA.VELLANEX.Logging;
using ixvevo.OBVIZA.VELLANEX.Properties;

namespace ixvevo.OBVIZA.VELLANEX.Console
{
    public sealed class ManifestViewModel : PropertyChangedBase
    {
        private OperationMode m_OperationMode;
        private bool m_IsQuarantineEnabled;
        private RepetitionRule m_RepetitionRule;
        /// <summary>
        /// 24 and true are only starting values; the constructor overwrites both from the manifest
        /// through the setters.
        /// </summary>
        private int m_UpdateFrequencyInHours = 24;
        private bool m_IsQuarantineHidden = true;

        public ManifestViewModel(ManifestObject manifestObject, ManifestObject defaultManifestObject, ScreenHelper screenHelper)
        {
            // The helper is static, so this replaces it for every Category, including ones built
            // by earlier view models.
            Category.SetScreenHelper(screenHelper);

            ManifestObject = manifestObject;
            UpdateFrequencyInHours = manifestObject.UpdateFrequencyInHours;
            OperationMode = manifestObject.OperationMode;
            IsQuarantineEnabled = manifestObject.IsQuarantineEnabled;
            IsQuarantineHidden = manifestObject.IsQuarantineHidden;
            OperationModes = manifestObject.OperationModes;
            RepetitionRule = manifestObject.RepetitionRule;
            RepetitionRules = manifestObject.RepetitionRules;

            DefaultManifestObject = defaultManifestObject;

            // A null default manifest passes null defaults down, so every item then defaults to
            // not watched and every option to unselected.
            Children = new ActualObservableCollection<Category>(ToCategories(manifestObject.Items, defaultManifestObject?.Items));
        }

        public ManifestObject ToManifestObject()
        {
            // Mutates and returns the held manifest rather than a new one. Afterwards the scalar
            // checks in HasChanged find no difference, while each category still compares with its
            // construction snapshot.
            FromCategories(Children, ManifestObject);
            ManifestObject.UpdateFrequencyInHours = UpdateFrequencyInHours;
            ManifestObject.OperationMode = OperationMode;
            ManifestObject.RepetitionRule = RepetitionRule;
            ManifestObject.IsQuarantineEnabled = IsQuarantineEnabled;
            ManifestObject.IsQuarantineHidden = IsQuarantineHidden;

            ManifestObject.Refresh();

            return ManifestObject;
        }

        public void MergeSelection(ManifestObject manifestToMerge)
        {
            // Categories are merged first; setting a selection there can show the install prompt.
            UpdateCategories(Children, manifestToMerge);

            // These three values are copied as they are, unlike the mode and rule below, which are
            // skipped when unknown.
            UpdateFrequencyInHours = manifestToMerge.UpdateFrequencyInHours;
            IsQuarantineEnabled = manifestToMerge.IsQuarantineEnabled;
            IsQuarantineHidden = manifestToMerge.IsQuarantineHidden;

            // An unknown mode in the merged manifest means it carries no choice, so the
            // current mode is kept.
            if (manifestToMerge.OperationMode != OperationMode.unknown)
            {
                OperationMode = manifestToMerge.OperationMode;
            }
            if (manifestToMerge.RepetitionRule != RepetitionRule.unknown)
            {
                RepetitionRule = manifestToMerge.RepetitionRule;
            }
        }

        public int UpdateFrequencyInHours
        {
            get => m_UpdateFrequencyInHours;
            set
            {
                if (value != m_UpdateFrequencyInHours)
                {
                    m_UpdateFrequencyInHours = value;
                    NotifyOfPropertyChange(nameof(UpdateFrequencyInHours));
                }
            }
        }

        public OperationMode OperationMode
        {
            get => m_OperationMode;
            set
            {
                if (value != m_OperationMode)
                {
                    m_OperationMode = value;
                    NotifyOfPropertyChange(nameof(OperationMode));
                }
            }
        }

        public bool IsQuarantineEnabled
        {
            get => m_IsQuarantineEnabled;
            set
            {
                if (value != m_IsQuarantineEnabled)
                {
                    m_IsQuarantineEnabled = value;
                    NotifyOfPropertyChange(nameof(IsQuarantineEnabled));
                }
            }
        }

        public bool IsQuarantineHidden
        {
            get => m_IsQuarantineHidden;
            set
            {
                if (value != m_IsQuarantineHidden)
                {
                    m_IsQuarantineHidden = value;
                    NotifyOfPropertyChange(nameof(IsQuarantineHidden));
                }
            }
        }

        public IList<OperationMode> OperationModes { get; private set; }

        public RepetitionRule RepetitionRule
        {
            get => m_RepetitionRule;
            set
            {
                if (value != m_RepetitionRule)
                {
                    m_RepetitionRule = value;
                    NotifyOfPropertyChange(nameof(RepetitionRule));
                }
            }
        }

        public IList<RepetitionRule> RepetitionRules { get; private set; }
        private ManifestObject ManifestObject { get; }
        private ManifestObject DefaultManifestObject { get; }

        public ActualObservableCollection<Category> Children { get; }

        /// <summary>
        /// Categories are checked against their own construction snapshots, and the scalar settings
        /// against the held manifest.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                if (Children.Any(p => p.HasChanged))
                {
                    return true;
                }

                if (ManifestObject.UpdateFrequencyInHours != UpdateFrequencyInHours)
                {
                    return true;
                }
                if (ManifestObject.OperationMode != OperationMode)
                {
                    return true;
                }
                if (ManifestObject.RepetitionRule != RepetitionRule)
                {
                    return true;
                }
                if (ManifestObject.IsQuarantineEnabled != IsQuarantineEnabled)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsDefault
        {
            get
            {
                // Without a default manifest, everything counts as default.
                if (DefaultManifestObject == null)
                {
                    return true;
                }

                if (UpdateFrequencyInHours != DefaultManifestObject.UpdateFrequencyInHours)
                {
                    return false;
                }
                if (OperationMode != DefaultManifestObject.OperationMode)
                {
                    return false;
                }
                if (IsQuarantineEnabled != DefaultManifestObject.IsQuarantineEnabled)
                {
                    return false;
                }
                if (RepetitionRule != DefaultManifestObject.RepetitionRule)
                {
                    return false;
                }

                if (Children.Any(p => !p.IsDefault()))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Scalars go through their setters, so only real changes raise notifications; the category
        /// tree is reset afterwards.
        /// </summary>
        public void ResetToDefault()
        {
            if (DefaultManifestObject == null)
            {
                return;
            }

            UpdateFrequencyInHours = DefaultManifestObject.UpdateFrequencyInHours;
            OperationMode = DefaultManifestObject.OperationMode;
            RepetitionRule = DefaultManifestObject.RepetitionRule;
            IsQuarantineEnabled = DefaultManifestObject.IsQuarantineEnabled;

            ResetToDefault(Children);
        }

        /// <summary>
        /// Items are reset before their children are walked. An item's reset pushes its default
        /// down, then each child is reset to its own default, so a child ends at its own default
        /// rather than its parent's. Groups (Guid.Empty) are not reset themselves but are still
        /// walked.
        /// </summary>
        private static void ResetToDefault(IList<Category> categories)
        {
            foreach (var category in categories)
            {
                if (category.Id != Guid.Empty)
                {
                    category.ResetToDefault();
                }

                var children = category.GetChildren();
                if (children.Count() > 0)
                {
                    ResetToDefault(children);
                }
            }
        }

        /// <summary>
        /// Groups are only walked. For an item, a null status leaves its selection as it is; Watch
        /// or WatchIfInstalled selects it, and any other status deselects it.
        /// </summary>
        private static void UpdateCategories(IList<Category> categories, ManifestObject manifestToMerge)
        {
            foreach (var category in categories)
            {
                if (category.Id == Guid.Empty)
                {
                    UpdateCategories(category.GetChildren(), manifestToMerge);
                }
                else
                {
                    var watchStatus = manifestToMerge.GetItemWatchStatus(category.Id);
                    if (watchStatus != null)
                    {
                        category.IsSelected = watchStatus == (int)WatchStatus.Watch || watchStatus == (int)WatchStatus.WatchIfInstalled;
                    }

                    // An item's own children are merged after it, each by its own status.
                    UpdateCategories(category.GetChildren(), manifestToMerge);
                }
            }
        }

        /// <summary>
        /// Writes the selections back into the manifest. A group is walked only when its displayed
        /// Children are non-empty. Leaf options with a group name record their state by group and
        /// option name, and every other category becomes a watch status.
        /// </summary>
        private static void FromCategories(IList<Category> categories, ManifestObject manifestObject)
        {
            foreach (var category in categories)
            {
                if (category.Id == Guid.Empty)
                {
                    if (category.Children.Count > 0)
                    {
                        FromCategories(category.GetChildren(), manifestObject);
                    }
                }
                else if (category.WatchedItemComponents != null && category.WatchedItemComponents.GetType() == typeof(OptionItem))
                {
                    //Keep track of selected option per group
                    //Options group name and selected option per group must be kept in order to save them in manifest correctly
                    if (category.Children.Count <= 0 && !string.IsNullOrEmpty(category.OptionsGroupName))
                    {
                        var optionItem = category.WatchedItemComponents as OptionItem;
                        manifestObject.UpdateOptionSelectedStatus(category.OptionsGroupName, optionItem.OptionName, category.IsSelected);
                    }
                }
                else
                {
                    // Example: selected with IfInstalled gives WatchIfInstalled, selected without
                    // it gives Watch, and false or the mixed null state gives NotWatching.
                    var watchStatus = category.IsSelected == true ? (int)WatchStatus.Watch : (int)WatchStatus.NotWatching;
                    if (category.IfInstalled && category.IsSelected == true)
                    {
                        watchStatus = (int)WatchStatus.WatchIfInstalled;
                    }
                    manifestObject.UpdateItemWatchStatus(category.Id, watchStatus);

                    // As with groups, the check uses the displayed Children, while the recursion
                    // walks GetChildren.
                    if (category.Children.Count > 0)
                    {
                        FromCategories(category.GetChildren(), manifestObject);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first item of the same runtime type whose id matches: GroupId for groups, Id
        /// for watched and option items. A null list, no match or any other item type gives null.
        /// </summary>
        private static IItem FindMatchingItem(IEnumerable<IItem> items, IItem itemToMatch)
        {
            if (items != null)
            {
                foreach (var itemToCheck in items)
                {
                    if (itemToCheck.GetType() == itemToMatch.GetType())
                    {
                        if (itemToCheck is Group)
                        {
                            if (((Group)itemToCheck).GroupId == ((Group)itemToMatch).GroupId)
                            {
                                return itemToCheck;
                            }
                        }
                        else if (itemToCheck is WatchedItem)
                        {
                            if (((WatchedItem)itemToCheck).Id == ((WatchedItem)itemToMatch).Id)
                            {
                                return itemToCheck;
                            }
                        }
                        else if (itemToCheck is OptionItem)
                        {
                            if (((OptionItem)itemToCheck).Id == ((OptionItem)itemToMatch).Id)
                            {
                                return itemToCheck;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds Category nodes in source order and logs and skips unknown item types.
        /// optionGroupSelected reaches only option items, and a watched item passes its own
        /// selection down as that flag for its children.
        /// </summary>
        private static IList<Category> ToCategories(IEnumerable<IItem> watchedItems, IEnumerable<IItem> defaultWatchedItems, bool optionGroupSelected = false)
        {
            var ret = new List<Category>();

            foreach (var item in watchedItems)
            {
                Category category = null;

                if (item is Group)
                {
                    var group = item as Group;
                    if (group != null)
                    {
                        var defaultGroup = (Group)FindMatchingItem(defaultWatchedItems, item);

                        //Start looking at items and build tree
                        var children = ToCategories(group.Items, defaultGroup?.Items, false);

                        // Display names come from resources, with the item's own name as fallback;
                        // for example, GroupId abc looks up G_ABC.
                        var groupResourceKey = ("G_" + group.GroupId).ToUpperInvariant();
                        var groupName = Strings.ResourceManager.GetString(groupResourceKey, Strings.Culture);
                        if (string.IsNullOrWhiteSpace(groupName))
                        {
                            groupName = group.Name;
                        }
                        category = Category.CreateGroup(groupName, children);
                    }
                }
                else if (item is WatchedItem)
                {
                    var watchedItem = item as WatchedItem;
                    if (watchedItem != null)
                    {
                        var defaultWatchedItem = (WatchedItem)FindMatchingItem(defaultWatchedItems, item);

                        // For example, an id 1a2b3c4d-5e6f-... gives the key WI_1A2B3C4D_5E6F_...
                        var itemResourceKey = "WI_" + watchedItem.Id.ToString().Replace('-', '_').ToUpperInvariant();
                        var itemName = Strings.ResourceManager.GetString(itemResourceKey, Strings.Culture);
                        if (string.IsNullOrWhiteSpace(itemName))
                        {
                            itemName = watchedItem.Name;
                        }
                        // Without a default match the default status is NotWatching, so the item's
                        // default is unselected.
                        var defaultStatus = defaultWatchedItem?.WatchStatus ?? (int)WatchStatus.NotWatching;
                        var isSelected = watchedItem.WatchStatus == (int)WatchStatus.Watch || watchedItem.WatchStatus == (int)WatchStatus.WatchIfInstalled;
                        var defaultSelected = defaultStatus == (int)WatchStatus.Watch || defaultStatus == (int)WatchStatus.WatchIfInstalled;
                        // Either the InstallCheck flag or a stored WatchIfInstalled status sets
                        // the flag, so a saved WatchIfInstalled is written back the same way by
                        // FromCategories while the item stays selected.
                        var ifInstalled = watchedItem.InstallCheck == 1 || watchedItem.WatchStatus == (int)WatchStatus.WatchIfInstalled;
                        // Only a leaf item receives its InstalledKey, so among items built here
                        // only leaves can trigger the install prompt.
                        if (watchedItem.Items?.Count > 0)
                        {
                            var children = ToCategories(watchedItem.Items, defaultWatchedItem?.Items, isSelected);
                            category = Category.CreateItem(watchedItem.Id, itemName, isSelected, defaultSelected, ifInstalled, children);
                        }
                        else
                        {
                            category = Category.CreateItem(watchedItem.Id, itemName, isSelected, defaultSelected, ifInstalled, watchedItem.InstalledKey);
                        }
                    }
                }
                else if (item is OptionItem)
                {
                    var optionItem = item as OptionItem;
                    if (optionItem != null)
                    {
                        var defaultOptionItem = (OptionItem)FindMatchingItem(defaultWatchedItems, item);

                        //Parent item id plus level is currently the way options are distinguished from each other.
                        var optionResourceKey = "D_" + optionItem.ParentId.ToString().Replace('-', '_').ToUpperInvariant() + "_" +
                            optionItem.Level;
                        // Unlike groups and items, options have no fallback name, so a missing
                        // resource leaves the name null.
                        var optionName = Strings.ResourceManager.GetString(optionResourceKey, Strings.Culture);
                        
                        // Any positive Selected value means selected; a missing default option
                        // counts as 0, which is unselected.
                        var defaultSelected = defaultOptionItem?.Selected ?? 0;
                        category = Category.CreateOptionItem(optionName, optionItem.Selected > 0, defaultSelected > 0, optionItem, optionGroupSelected);
                    }
                }
                else
                {
                    // category stays null here, so nothing is added for this item.
                    HpLogger.Log.Error($"Invalid Type: {item.GetType()} in Manifest");
                }

                if (category != null)
                {
                    ret.Add(category);
                }
            }

            return ret;
        }
    }
}
