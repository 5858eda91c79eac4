/*
 * Persisted entity with a database-generated Id that raises property-change notifications. Each
 * property keeps a private backing field, and its setter stores the value and then calls
 * OnPropertyChanged with the property's name.
 */
namespace ValvoTec.Model.Settings
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// Legacy que não utiliza mais e está aqui somente por compatibilidade de banco de dados
    /// </summary>
    public class LegacyInstallationReport : NotifyPropertyChanged, IPersistenceModel
    {
        private long _id;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                // The name string must match the property name exactly, and the call is
                // unconditional, so assigning the same value again still raises a notification.
                OnPropertyChanged( "Id" );
            }
        }

        private string _lastReportedVersion;
        public string LastReportedVersion
        {
            get
            {
                return _lastReportedVersion;
            }
            set
            {
                _lastReportedVersion = value;
                OnPropertyChanged( "LastReportedVersion" );
            }
        }

        private DateTime _installationDate;
        public DateTime InstallationDate
        {
            get
            {
                return _installationDate;
            }
            set
            {
                _installationDate = value;
                OnPropertyChanged( "InstallationDate" );
            }
        }

        private bool _hasUpdatedDate;
        public bool HasUpdatedDate
        {
            get
            {
                return _hasUpdatedDate;
            }
            set
            {
                _hasUpdatedDate = value;
                OnPropertyChanged( "HasUpdatedDate" );
            }
        }

        /// <summary>
        /// Initializes through the setters, so each default raises a notification during
        /// construction; InstallationDate takes local time from DateTime.Now and HasUpdatedDate
        /// starts true.
        /// </summary>
        public LegacyInstallationReport()
        {
            LastReportedVersion = string.Empty;
            InstallationDate = DateTime.Now;
            HasUpdatedDate = true;
        }
    }
}
