/*
 * Models one node of a selectable tree whose checkbox state is true, false or null for a mix of
 * children. Setting IsSelected pushes the value down to the children, and each child's
 * PropertyChanged makes its parent recompute from all its children. m_IsUpdating stops that
 * downward push from triggering the upward recompute. The selection taken at construction is the
 * baseline for HasChanged, and an optional default drives IsDefault and ResetToDefault. A static
 * ScreenHelper, shared by every node, lets the user be asked before an item whose registry key is
 * absent gets selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using ixvevo.OBVIZA.VELLANEX.Data;
using ixvevo.OBVIZA.VELLANEX.Helper;
using ixvevo.OBVIZA.VELLANEX.Logging;
using ixvevo.OBVIZA.VELLANEX.Properties;
using Microsoft.Win32;

namespace ixvevo.OBVIZA.VELLANEX.Console
{
    public sealed class Category : PropertyChangedBase
    {
        /// <summary>
        /// Selection fixed at construction; HasChanged compares the current state against it,
        /// recursively.
        /// </summary>
        private readonly bool? m_WasSelected;
        /// <summary>
        /// Null for groups, so IsDefault then judges only the children and ResetToDefault hands the
        /// reset to them.
        /// </summary>
        private readonly bool? m_defaultSelected;
        private bool? m_IsSelected;
        private readonly IList<Category> m_Children;
        /// <summary>
        /// Shared by all instances and replaced by each SetScreenHelper call; while it is null, no
        /// install prompt is shown.
        /// </summary>
        private static ScreenHelper s_screenHelper;
        /// <summary>
        /// Set while this node writes to its children, so their change notifications do not make
        /// ChildSelectedChanged recompute this node in the middle of the update.
        /// </summary>
        private bool m_IsUpdating = false;
        private bool _optionGroupSelected;
        /// <summary>
        /// Registry path under LocalMachine that is checked when the item is selected; an empty
        /// value turns the check off.
        /// </summary>
        private readonly string m_installedKey;

        public static void SetScreenHelper(ScreenHelper screenHelper)
        {
            s_screenHelper = screenHelper;
        }

        public static Category CreateGroup(string name, IEnumerable<Category> children)
        {
            // Guid.Empty marks a group, which is how ManifestViewModel tells groups from items;
            // the null selection makes the constructor derive the state from the children.
            return new Category(Guid.Empty, name, null, null, false, children, null, false);
        }

        public static Category CreateItem(Guid id, string name, bool isSelected, bool defaultSelected, bool ifInstalled, string installedKey = "")
        {
            return new Category(id, name, isSelected, defaultSelected, ifInstalled, null, null, false, installedKey);
        }

        public static Category CreateItem(Guid id, string name, bool isSelected, bool defaultSelected, bool ifInstalled,
            IEnumerable<Category> children)
        {
            return new Category(id, name, isSelected, defaultSelected, ifInstalled, children, null, false);
        }

        public static Category CreateOptionItem(string name, bool isSelected, bool defaultSelected, OptionItem optionItem, bool optionGroupSelected)
        {
            return new Category(optionItem.Id, name, isSelected, defaultSelected, false, null, optionItem, optionGroupSelected);
        }

        /// <summary>
        /// True when this node differs from its construction snapshot or any descendant does, so a
        /// parent whose own state is unchanged still reports a change made deep below it.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                if (m_WasSelected != m_IsSelected)
                {
                    return true;
                }

                if (GetChildren().Any(p => p.HasChanged))
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsDefault()
        {
            if (m_defaultSelected != null)
            {
                if (m_defaultSelected != m_IsSelected)
                {
                    return false;
                }
            }

            if (GetChildren().Any(p => !p.IsDefault()))
            {
                return false;
            }

            return true;
        }

        public Guid Id { get; }
        public string Name { get; }
        public bool IfInstalled { get; }

        /// <summary>
        /// Property that represents whether group is selected in checkbox of Add Watched Items panel
        /// </summary>
        public bool? IsSelected
        {
            get => m_IsSelected; 
            set
            {
                if (value == m_IsSelected)
                {
                    return;
                }

                // Only a change to true on an item with an installed key checks the registry. If
                // the key is missing or cannot be opened and a ScreenHelper is set, the user is
                // asked, and the answer replaces the requested value.
                if (value.ToString().ToUpper() == "TRUE" && !string.IsNullOrEmpty(m_installedKey))
                {
                    RegistryKey key;
                    try
                    {
                        key = Registry.LocalMachine.OpenSubKey(m_installedKey);
                    }
                    catch (Exception e)
                    {
                        HpLogger.Log.Verbose(e.Message);
                        key = null;
                    }            
                    if (key == null && s_screenHelper != null)
                    {
                        value = s_screenHelper.ShowMessagePrompt(string.Format(Strings.HPProductCheckMessage, Name));
                    }
                    key?.Dispose();
                }
                // A null written through this setter is stored as false, so the mixed null state
                // only arises from EvaluateChildren.
                m_IsSelected = value ?? false;
                // SelectedChanged may overwrite m_IsSelected with the children's combined state,
                // so the notification raised next carries the final value.
                SelectedChanged();
                // Nodes hidden by SetVisibility change state without raising the notification.
                if (m_Visible)
                {
                    NotifyOfPropertyChange(nameof(IsSelected));
                }
            }
        }

        public string OptionsGroupName { get;}
        public bool Option { get; }

        public bool OptionGroupSelected {
            get => _optionGroupSelected;
            private set {
                _optionGroupSelected = value;
                NotifyOfPropertyChange(nameof(OptionGroupSelected));
            } 
        }

        public IItem WatchedItemComponents { get; }

        public ActualObservableCollection<Category> Children { get; }

        public IList<Category> GetChildren()
        {
            // Once SetVisibility clears the observable Children, m_Children still holds the real
            // children for logic.
            return Children.Any() ? Children : m_Children;
        }

        private bool m_Visible = true;
        private Category(Guid id, string name, bool? isSelected, bool? defaultSelected, bool ifInstalled, IEnumerable<Category> children, IItem watchedItemComponents, bool optionGroupSelected, string installedKey = "")
        {
            Id = id;
            Name = name;
            IfInstalled = ifInstalled;
            m_Children = children == null ? new List<Category>() : new List<Category>(children);
            Children = new ActualObservableCollection<Category>(m_Children);
            // A group with no explicit selection starts from its children: children true and false
            // give null, and no children at all give true.
            m_WasSelected = isSelected ?? EvaluateChildren(GetChildren());
            m_IsSelected = m_WasSelected;
            m_defaultSelected = defaultSelected;
            m_installedKey = installedKey;

            // Every property change of a child, not only IsSelected, triggers a recompute of this
            // node.
            m_Children.Apply(child => { child.PropertyChanged += ChildSelectedChanged; });
            
            //If it's an option selection or an option list - setup up option options and group names for easy retrieval
            if (watchedItemComponents != null)
            {
                //Has join with watched item been determined and it is an OptionItem?
                if (watchedItemComponents.GetType() == typeof(OptionItem))
                {
                    var optionItem = watchedItemComponents as OptionItem;
                    OptionsGroupName = optionItem.GroupName;
                    Option = !string.IsNullOrEmpty(OptionsGroupName.Trim());
                }

                WatchedItemComponents = watchedItemComponents;
            }
            else if(children != null && children.Any() && children.FirstOrDefault().Option) 
            {
                // A parent whose first child is an option starts all its children with
                // OptionGroupSelected matching its own true state, guarded so their notifications
                // do not recompute this node.
                m_IsUpdating = true;

                foreach (var child in children)
                {
                    child.OptionGroupSelected = IsSelected == true;
                }

                m_IsUpdating = false;
            }
        }

        private void ChildSelectedChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!m_IsUpdating)
            {
                // Writes the field directly, so a child's change never shows the install prompt
                // and is never pushed back down to the other children.
                m_IsSelected = EvaluateChildren(GetChildren());
                NotifyOfPropertyChange(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Any option child forces true; otherwise all true gives true, all false gives false, and
        /// a mix gives null. An empty list passes the first All check and yields true.
        /// </summary>
        private static bool? EvaluateChildren(IList<Category> children)
        {
            var result = default(bool?);
            if (children.Any(child => child.Option))
            {
                result = true;
            }

            else if (children.All(child => child.IsSelected == true))
            {
                result = true;
            }
            else if (children.All(child => child.IsSelected == false))
            {
                result = false;
            }

            return result;
        }

        private void SelectedChanged()
        {
            m_IsUpdating = true;
            var children = GetChildren();
            var isOption = true;
            foreach (var child in children)
            {
                if (!child.Option)
                {
                    // A child may refuse true through its own install prompt, which is why this
                    // node's state is evaluated again below.
                    child.IsSelected = IsSelected;
                    isOption = false;
                }
                else
                {
                    child.OptionGroupSelected = IsSelected == true;
                }
            }

            // Example: setting true over children A and B, where B's key is missing and the user
            // declines, leaves A true and B false, so this node ends as null. When all children
            // are options, the value stays as set.
            if (children.Any()  && !isOption)
            {
                m_IsSelected = EvaluateChildren(children);
            }

            m_IsUpdating = false;
        }

        /// <summary>
        /// Called on the root with level 0. Every node at level 1 or deeper loses its displayed
        /// Children, and only levels 0 and 1 stay visible, so for a root, its child and its
        /// grandchild (levels 0, 1 and 2) only the grandchild stops notifying.
        /// </summary>
        public void SetVisibility(int level = 0)
        {
            foreach (var child in GetChildren())
            {
                child.SetVisibility(level + 1);
            }

            if (level >= 1)
            {
                Children.Clear();
            }

            m_Visible = level <= 1;
        }

        /// <summary>
        /// Goes through the IsSelected setter, so the installed-key prompt and the propagation to
        /// children also run. A group has no default of its own: each child is reset to its own.
        /// </summary>
        public void ResetToDefault()
        {
            if (m_defaultSelected == null)
            {
                GetChildren().Apply(child => child.ResetToDefault());
                return;
            }

            IsSelected = m_defaultSelected;
        }
    }
}
