/*
 * Menu entry model whose header and image switch between a default and an alternate pair. Its
 * visibility and alternate state can follow a property of another object. IsAlternate picks which
 * pair Header and Image read and write, and changing it re-notifies both.
 * OnIsAlternatePropertyChanged and OnIsVisiblePropertyChanged are handlers for another object's
 * PropertyChanged. They compare the named property's value with a stored target value to set
 * IsAlternate or IsVisible.
 */
using ValvoTec.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace ValvoTec.Core.Wrappers
{
    public class MenuItemWrapper : NotifyPropertyChanged
    {
        private bool _isAlternate;
        private string _defaultHeader;
        private string _defaultImage;
        private string _alternateHeader;
        private string _alternateImage;
        private bool _isVisible = true;
        private bool _imageOnly;
        private List<MenuItemWrapper> _subItems;

        /// <summary>
        /// In alternate mode, a null alternate header falls back to the default header; Image has
        /// no such fallback and returns null. Setting Header writes whichever side is active.
        /// </summary>
        public string Header
        {
            get
            {
                if (IsAlternate && _alternateHeader is not null)
                    return _alternateHeader;
                return _defaultHeader;
            }

            set
            {
                if (IsAlternate)
                    _alternateHeader = value;
                else
                    _defaultHeader = value;
                OnPropertyChanged();
            }
        }

        public string Image
        {
            get
            {
                if (IsAlternate)
                    return _alternateImage;
                return _defaultImage;
            }

            set
            {
                if (IsAlternate)
                    _alternateImage = value;
                else
                    _defaultImage = value;
                OnPropertyChanged();
            }
        }

        public bool IsAlternate
        {
            get => _isAlternate;
            set
            {
                // Notifications fire only on an actual change, and Header and Image are raised too
                // because their values depend on this flag.
                if (_isAlternate != value)
                {
                    _isAlternate = value;
                    OnPropertyChanged("IsAlternate");
                    OnPropertyChanged("Header");
                    OnPropertyChanged("Image");
                }
            }
        }

        public bool IsVisible { get => _isVisible; set { _isVisible = value; OnPropertyChanged(); } }

        /// <summary>
        /// These setters write one side directly and raise Header or Image only when that side is
        /// the active one.
        /// </summary>
        public string DefaultHeader { get => _defaultHeader; set { _defaultHeader = value; OnPropertyChanged(); if (!IsAlternate) OnPropertyChanged("Header"); } }

        public string AlternateHeader { get => _alternateHeader; set { _alternateHeader = value; OnPropertyChanged(); if (IsAlternate) OnPropertyChanged("Header"); } }

        public string DefaultImage { get => _defaultImage; set { _defaultImage = value; OnPropertyChanged(); if (!IsAlternate) OnPropertyChanged("Image"); } }

        public string AlternateImage { get => _alternateImage; set { _alternateImage = value; OnPropertyChanged(); if (IsAlternate) OnPropertyChanged("Image"); } }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public List<MenuItemWrapper> SubItems { get => _subItems; set { _subItems = value; OnPropertyChanged(); } }

        public object IsAlternateValue { get; set; }

        public string IsAlternatePropertyName { get; set; }

        public object IsVisibleValue { get; set; }

        public string IsVisiblePropertyName { get; set; }

        public bool ImageOnly { get => _imageOnly; set { _imageOnly = value; OnPropertyChanged(); } }

        /// <summary>
        /// Reads the watched property from the sender by reflection and sets IsAlternate when it
        /// equals IsAlternateValue; a null value matches only a null target. Equals on boxed values
        /// also compares types, so an int property holding 1 does not match an IsAlternateValue of
        /// 1L.
        /// </summary>
        public void OnIsAlternatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(IsAlternatePropertyName))
            {
                object propertyValue = sender.GetType().GetProperty(e.PropertyName).GetValue(sender);
                if (propertyValue == null)
                    IsAlternate = IsAlternateValue == null;
                else
                    IsAlternate = propertyValue.Equals(IsAlternateValue);
            }
        }

        /// <summary>
        /// Same matching rule, applied to IsVisible with IsVisiblePropertyName and IsVisibleValue.
        /// </summary>
        public void OnIsVisiblePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(IsVisiblePropertyName))
            {
                object propertyValue = sender.GetType().GetProperty(e.PropertyName).GetValue(sender);
                if (propertyValue == null)
                    IsVisible = IsVisibleValue == null;
                else
                    IsVisible = propertyValue.Equals(IsVisibleValue);
            }
        }
    }
}
