using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using FTM.Shared;

namespace FTM.UI.Common.HistoryTreeListView.Controls
{
    /// <summary>
    /// One row of a TreeHistoryListView: a history item, its place in the tree and its expanded and
    /// selected state. The list's Root holds the top-level rows and has no history item.
    /// </summary>
    public class TreeItem : INotifyPropertyChanged
    {
        private readonly TreeHistoryListView _tree;
        private bool _isExpanded;
        private bool _isSelected;
        private bool _hasChildren;
        private INotifyCollectionChanged _childrenCollection;

        public TreeItem(TreeHistoryListView tree, IHistoryItem historyItem)
        {
            _tree = tree;
            HistoryItem = historyItem;
            Children = new TreeItemCollection(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IHistoryItem HistoryItem { get; }

        public TreeItem Parent { get; private set; }

        public Collection<TreeItem> Children { get; }

        /// <summary>
        /// 0 for a top-level row, 1 for a row under it; Root is -1.
        /// </summary>
        public int Level => Parent == null ? -1 : Parent.Level + 1;

        /// <summary>
        /// Expanding or collapsing inserts or removes the rows below in the list.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (value != _isExpanded)
                {
                    _tree.SetIsExpanded(this, value);
                }
            }
        }

        /// <summary>
        /// Sets the state only; the list has moved the rows already.
        /// </summary>
        internal void AssignIsExpanded(bool value)
        {
            _isExpanded = value;
            OnPropertyChanged(nameof(IsExpanded));
        }

        /// <summary>
        /// Set once the child rows were first built from the model.
        /// </summary>
        public bool IsExpandedOnce { get; set; }

        public bool HasChildren
        {
            get => _hasChildren;
            set
            {
                _hasChildren = value;
                OnPropertyChanged(nameof(HasChildren));
                OnPropertyChanged(nameof(IsExpandable));
            }
        }

        public bool IsExpandable => HasChildren;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// The rows shown below this one: the children of an expanded item and theirs, in order.
        /// </summary>
        public IEnumerable<TreeItem> AllVisibleChildren
        {
            get
            {
                if (!IsExpanded)
                {
                    yield break;
                }

                foreach (TreeItem child in Children)
                {
                    yield return child;
                    foreach (TreeItem row in child.AllVisibleChildren)
                    {
                        yield return row;
                    }
                }
            }
        }

        /// <summary>
        /// The model's collection of this item's children; items added to it while the item is
        /// expanded get rows at once.
        /// </summary>
        public INotifyCollectionChanged ChildrenCollection
        {
            get => _childrenCollection;
            set
            {
                if (_childrenCollection != null)
                {
                    _childrenCollection.CollectionChanged -= OnChildrenCollectionChanged;
                }

                _childrenCollection = value;

                if (_childrenCollection != null)
                {
                    _childrenCollection.CollectionChanged += OnChildrenCollectionChanged;
                }
            }
        }

        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add || !IsExpanded)
            {
                return;
            }

            int index = e.NewStartingIndex;
            foreach (object item in e.NewItems)
            {
                _tree.InsertNewNode(this, item as IHistoryItem, _tree.TreeRows.IndexOf(this), index < 0 ? -1 : index++);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Makes the owner the parent of every item put into it.
        /// </summary>
        private class TreeItemCollection : Collection<TreeItem>
        {
            private readonly TreeItem _owner;

            public TreeItemCollection(TreeItem owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, TreeItem item)
            {
                item.Parent = _owner;
                base.InsertItem(index, item);
            }

            protected override void SetItem(int index, TreeItem item)
            {
                item.Parent = _owner;
                base.SetItem(index, item);
            }
        }
    }
}
