/*
 * Holds an address entry that is either one value or a start-to-end range, with change
 * notification and derived text and visibility for a WPF view. The IsRange mode decides which
 * stored strings IpString shows and which of the two Visibility properties is Visible, while the
 * unused strings stay stored. Constructors pick the mode from their arguments, and ToString dumps
 * the fields by reflection.
 */
using ValvoTec.Model.DeviceSettings.Enums;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace ValvoTec.Model.DeviceSettings
{
    public class IpAddressRange : NotifyPropertyChanged
    {
        private IpRangeType _isRange;
        private string _ipValue;
        private string _initialIp;
        private string _finalIp;

        /// <summary>
        /// Stand for Range of IPs, not for range setting.
        /// </summary>
        public IpRangeType IsRange
        {
            get => _isRange;
            set
            {
                // IpString and both Visibility properties are computed from IsRange, so their
                // names are raised here too; without that a bound view keeps showing the old
                // mode's text and layout.
                _isRange = value; 
                OnPropertyChanged(nameof(IsRange));
                OnPropertyChanged(nameof(IpString));
                OnPropertyChanged(nameof(IsSingleVisibility));
                OnPropertyChanged(nameof(IsRangeVisibility));
            } 
        }
        public string IpValue { get => _ipValue; set { _ipValue = value; OnPropertyChanged(nameof(IpValue)); } }
        public string InitialIp { get => _initialIp; set { _initialIp = value; OnPropertyChanged(nameof(InitialIp)); } }
        public string FinalIp { get => _finalIp; set { _finalIp = value; OnPropertyChanged(nameof(FinalIp)); } }
        public string IpString => IsRange == IpRangeType.RangedIp ? $"{InitialIp}-{FinalIp}" : IpValue;
        public Visibility IsSingleVisibility => IsRange == IpRangeType.RangedIp ? Visibility.Collapsed : Visibility.Visible;
        /// <summary>
        /// Always the opposite of IsSingleVisibility, so exactly one of the two input layouts is
        /// shown.
        /// </summary>
        public Visibility IsRangeVisibility => IsRange == IpRangeType.RangedIp ? Visibility.Visible : Visibility.Collapsed;
        
        public IpAddressRange()
        {
            IsRange = IpRangeType.SingleIp;
            IpValue = string.Empty;
            InitialIp = string.Empty;
            FinalIp = string.Empty;
        }
        
        public IpAddressRange(string ipValue)
        {
            IsRange = IpRangeType.SingleIp;
            IpValue = ipValue;
            InitialIp = string.Empty;
            FinalIp = string.Empty;
        }
        
        public IpAddressRange(string initialIp, string finalIp)
        {
            IsRange = IpRangeType.RangedIp;
            IpValue = string.Empty;
            InitialIp = initialIp;
            FinalIp = finalIp;
        }

        public IpAddressRange(IpAddressRange ipAddressRange)
        {
            IsRange = ipAddressRange.IsRange;
            IpValue = ipAddressRange.IpValue;
            InitialIp = ipAddressRange.InitialIp;
            FinalIp = ipAddressRange.FinalIp;
        }

        public override string ToString()
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return string.Join("\n", GetType().GetFields(flags).Select(field => $"{field.Name}:{field.GetValue(this)}").ToList());
        }
    }
}
