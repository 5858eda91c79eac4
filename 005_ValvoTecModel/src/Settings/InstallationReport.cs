/*
 * Holds an installation record stored in the database under an identity key, with the last
 * reported version, the installation date and an update flag; every setter calls OnPropertyChanged
 * with the property name written as a string literal.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValvoTec.Model.Settings
{
    public class InstallationReport : NotifyPropertyChanged, IPersistenceModel
    {
        private long _id;
        private string _lastReportedVersion;
        private DateTime _installationDate;
        private bool _hasUpdatedDate;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                // The name is a literal, so renaming the property without changing this string
                // sends listeners the old name.
                OnPropertyChanged("Id");
            }
        }

        public string LastReportedVersion
        {
            get => _lastReportedVersion;
            set
            {
                _lastReportedVersion = value;
                OnPropertyChanged("LastReportedVersion");
            }
        }
        public DateTime InstallationDate
        {
            get => _installationDate;
            set
            {
                _installationDate = value;
                OnPropertyChanged("InstallationDate");
            }
        }
        public bool HasUpdatedDate
        {
            get => _hasUpdatedDate;
            set
            {
                _hasUpdatedDate = value;
                OnPropertyChanged("HasUpdatedDate");
            }
        }

        /// <summary>
        /// A new report starts with an empty version, the local time of construction as its
        /// installation date and HasUpdatedDate set to true; because these go through the setters,
        /// each one calls OnPropertyChanged during construction.
        /// </summary>
        public InstallationReport()
        {
            LastReportedVersion = string.Empty;
            InstallationDate = DateTime.Now;
            HasUpdatedDate = true;
        }
    }
}
