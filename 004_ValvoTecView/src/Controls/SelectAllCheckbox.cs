/*
 * Tri-state check box that shows whether the ICheckItem entries of its ItemsSource are all
 * checked, all unchecked or mixed. When the source raises collection-change notifications, the box
 * listens both to the collection and to PropertyChanged on each item, moving those item
 * subscriptions as items are added or removed. Every such notification, and every change of
 * source, recomputes IsChecked in ReloadChecked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ValvoTec.Core.Wrappers;

namespace ValvoTec.View.Controls
{
    public class SelectAllCheckbox : CheckBox
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SelectAllCheckbox)
           , new PropertyMetadata(new PropertyChangedCallback(OnItemsSourceChanged)));

        private static void OnItemsSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var obj = sender as SelectAllCheckbox;
            // The old source is detached first, so a replaced collection and its items no longer
            // call back into this box.
            var notify = e.OldValue as INotifyCollectionChanged;
            if (notify != null)
            {
                notify.CollectionChanged -= obj.OnItemsCollectionChanged;
                obj.Unsubscribe(e.OldValue as IEnumerable);
            }

            // A source that does not raise collection changes gets no item subscriptions, so later
            // edits to its items are not reflected until the source is reassigned.
            notify = e.NewValue as INotifyCollectionChanged;
            if (notify != null)
            {
                notify.CollectionChanged += obj.OnItemsCollectionChanged;
                obj.Subscribe(e.NewValue as IEnumerable);
            }

            obj.ReloadChecked();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IEnumerable collection = e.OldItems;

            if (collection != null)
            {
                Unsubscribe(collection);
            }

            collection = e.NewItems;

            if (collection != null)
            {
                Subscribe(collection);
            }

            ReloadChecked();
        }

        /// <summary>
        /// Any property change on an item triggers a full recount, not only a change to IsChecked.
        /// </summary>
        private void OnCheckItemChanged(object sender, PropertyChangedEventArgs e)
        {
            ReloadChecked();
        }

        private void Subscribe(IEnumerable collection)
        {
            foreach (ICheckItem item in collection)
            {
                item.PropertyChanged += OnCheckItemChanged;
            }
        }

        private void Unsubscribe(IEnumerable collection)
        {
            foreach (ICheckItem item in collection)
            {
                item.PropertyChanged -= OnCheckItemChanged;
            }
        }

        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Only enabled items count. Enabled items checked, checked and unchecked give null
        /// (indeterminate), and all checked gives true. An empty source, or one with no enabled
        /// items, gives false. A null source leaves IsChecked unchanged.
        /// </summary>
        private void ReloadChecked()
        {
            bool allChecked = true;
            bool allUnchecked = true;

            if (ItemsSource == null)
            {
                return;
            }

            List<ICheckItem> checkItems = ItemsSource.OfType<ICheckItem>().ToList();

            if (!checkItems.Any(o => o.IsEnabled))
            {
                this.IsChecked = false;

                return;
            }

            foreach (ICheckItem item in checkItems)
            {
                if (item.IsEnabled)
                {
                    if (item.IsChecked)
                    {
                        allUnchecked = false;
                    }
                    else
                    {
                        allChecked = false;
                    }

                    // Once both a checked and an unchecked enabled item have been seen, the result
                    // is fixed as mixed, so the scan stops early.
                    if (!allChecked && !allUnchecked)
                    {
                        break;
                    }
                }
            }

            if (allChecked)
            {
                this.IsChecked = true;
            }
            else if (allUnchecked)
            {
                this.IsChecked = false;
            }
            else
            {
                this.IsChecked = null;
            }
        }
    }
}
