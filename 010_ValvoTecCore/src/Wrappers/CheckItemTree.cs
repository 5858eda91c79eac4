/*
 * Generic tri-state check tree in which parent and children are kept in agreement in both
 * directions. Setting a definite IsChecked pushes it down to every enabled child. Child
 * PropertyChanged events flow back up, so the parent recomputes itself as checked, unchecked or
 * null (mixed) from its enabled children. The _locked flag stops that upward recomputation while a
 * push-down runs, and the Children setter and CollectionChanged handler keep the per-child
 * subscriptions matched to the current members.
 */
using ValvoTec.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace ValvoTec.Core.Wrappers
{
    public class CheckItemTree<T> : NotifyPropertyChanged
    {
        private bool? _isChecked;
        private bool _isEnabled;
        private bool _isExpanded;
        private T _content;
        private ObservableCollection<CheckItemTree<T>> _children;
        private bool _isExpanderVisible;
        /// <summary>
        /// Set only for the duration of the IsChecked setter; ReloadChecked returns early while it
        /// is true, so the children's echoed events cannot overwrite the value being pushed down.
        /// </summary>
        private bool _locked;

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                _locked = true;
                // When the value is unchanged the setter neither notifies nor cascades, so a
                // subtree that already holds the value stops the recursion.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");

                    // A null (mixed) state is never pushed down; only true or false cascade, and
                    // disabled children keep their own state.
                    if (_isChecked.HasValue)
                    {
                        if (Children != null)
                        {
                            foreach (CheckItemTree<T> child in Children)
                            {
                                if (child.IsEnabled)
                                    child.IsChecked = _isChecked;
                            }
                        }
                    }
                }
                _locked = false;
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled; set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded; set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsExpanderVisible
        {
            get => _isExpanderVisible; set
            {
                _isExpanderVisible = value;
                OnPropertyChanged("IsExpanderVisible");
            }
        }

        public T Content
        {
            get => _content;
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        public CheckItemTree(T content = default(T), List<CheckItemTree<T>> children = null, bool isChecked = false, bool isEnabled = true)
        {
            this.Content = content;
            // Children is assigned before IsChecked, so the constructor's isChecked cascades to
            // any children passed in. A null list becomes an empty collection.
            if (children == null)
            {
                this.Children = new ObservableCollection<CheckItemTree<T>>();
            }
            else
            {
                this.Children = new ObservableCollection<CheckItemTree<T>>(children);
            }
            this.IsChecked = isChecked;
            this.IsEnabled = isEnabled;
        }

        public ObservableCollection<CheckItemTree<T>> Children
        {
            get { return _children; }
            set
            {
                // Handlers are removed from the old collection and its items before the swap, so a
                // replaced collection no longer drives this node.
                if (_children != null)
                {
                    _children.CollectionChanged -= ChildrenCollectionChanged;
                    Unsubscribe(_children);
                }

                _children = value;

                if (_children != null)
                {
                    _children.CollectionChanged += ChildrenCollectionChanged;
                    Subscribe(_children);
                    ReloadChecked();
                    ReloadExpanderVisibility();
                }

                OnPropertyChanged("Children");
            }
        }

        private void Subscribe(IEnumerable collection)
        {
            foreach (CheckItemTree<T> wrapper in collection)
            {
                wrapper.PropertyChanged += OnChildrenChanged;
            }
        }

        private void Unsubscribe(IEnumerable collection)
        {
            foreach (CheckItemTree<T> wrapper in collection)
            {
                wrapper.PropertyChanged -= OnChildrenChanged;
            }
        }


        private void ChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var removed = e.OldItems;
            if (removed != null)
            {
                Unsubscribe(removed);
            }
            var added = e.NewItems;
            if (added != null)
            {
                Subscribe(added);
            }
            ReloadChecked();
            ReloadExpanderVisibility();
        }

        private void OnChildrenChanged(object sender, PropertyChangedEventArgs e)
        {
            // This branch returns, so the IsEnabled test in the next condition is never reached
            // from here; the check state is recomputed in this branch instead.
            if (e.PropertyName.Equals("IsEnabled"))
            {
                ReloadEnabled();
                ReloadChecked();
                return;
            }

            if (e.PropertyName.Equals("IsChecked") || e.PropertyName.Equals("IsEnabled"))
            {
                ReloadChecked();
                return;
            }
            if (e.PropertyName.Equals("IsVisible"))
            {
                ReloadExpanderVisibility();
                return;
            }
        }

        private void ReloadEnabled()
        {
            // With no children the node's enabled state is left unchanged. Otherwise the node is
            // enabled when at least one child is: children enabled {false, true} give true, and
            // {false, false} give false.
            if (Children == null || Children.Count == 0)
                return;

            foreach (var child in Children)
            {
                if (child.IsEnabled)
                {
                    IsEnabled = true;
                    return;
                }

            }
            IsEnabled = false;
        }

        private void ReloadChecked()
        {
            var areAllChecked = true;
            var areAllUnChecked = true;

            // This is skipped while this node's own setter is cascading. With an empty collection
            // both flags stay true, so the node becomes unchecked (false).
            if (_locked) return;
            if (Children == null) return;

            // Only enabled children vote. For example, children true, false, true give null, and
            // the loop stops at the second child; true, true with a disabled false child give
            // true.
            foreach (var item in Children)
            {
                if (item.IsEnabled)
                {
                    if (!item.IsChecked.HasValue)
                    {
                        areAllUnChecked = false;
                        areAllChecked = false;
                    }
                    else if (item.IsChecked == true)
                    {
                        areAllUnChecked = false;
                    }
                    else
                    {
                        areAllChecked = false;
                    }

                    if (!areAllChecked && !areAllUnChecked)
                        break;
                }

            }

            // The field is written directly rather than through the property, so no cascade back
            // down to the children starts; the notification then reaches bindings and any parent
            // listening on this node.
            if (areAllUnChecked)
                _isChecked = false;
            else if (areAllChecked)
                _isChecked = true;
            else
                _isChecked = null;

            OnPropertyChanged("IsChecked");
        }
        public void ReloadExpanderVisibility()
        {
            if (Children == null)
                IsExpanderVisible = false;
            else
                IsExpanderVisible = Children.Any();
        }
    }
}
