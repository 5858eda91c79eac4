using Newtonsoft.Json;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValvoTec.Model
{
    /// <summary>
    /// Disco do sistema.
    /// </summary>
    public class LocalRecordingDrive : NotifyPropertyChanged, IPersistenceModel
    {
        /// <summary>
        /// Every setter raises a change even when the value is unchanged.
        /// </summary>
        private long _id;
        private string _path;
        private long _usedsize;
        private long _totalsize;
        private long _availablesize;
        private bool _isFaulted;

        /// <summary>
        /// Id do drive.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Path de gravação.
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                OnPropertyChanged("Path");
            }
        }

        /// <summary>
        /// Tamanho já utilizado no disco (em Bytes).
        /// </summary>
        public long UsedSize
        {
            get { return _usedsize; }
            set
            {
                _usedsize = value;
                OnPropertyChanged("UsedSize");
            }
        }

        /// <summary>
        /// Tamanho total alocado no disco (em Bytes).
        /// </summary>
        public long TotalSize
        {
            get { return _totalsize; }
            set
            {
                // Zero is ignored: the previous total stays and no change is raised. Negative
                // values are stored.
                if (value == 0)
                    return;
                _totalsize = value;
                OnPropertyChanged("TotalSize");
            }
        }

        /// <summary>
        /// Tamanho disponível no drive.
        /// </summary>
        [NotMapped]
        [XmlIgnore, JsonIgnore]
        public long AvailableSize
        {
            get { return _availablesize; }
            set
            {
                _availablesize = value;
                OnPropertyChanged("AvailableSize");
                // MaximumAllocationSize is derived from this value, so its change is raised here
                // too. For example, 100 GiB free gives a limit of 90 GiB, truncated to whole
                // bytes.
                OnPropertyChanged("MaximumAllocationSize");
            }
        }

        /// <summary>
        /// Erro de acesso ao disco.
        /// </summary>
        [NotMapped]
        [XmlIgnore, JsonIgnore]
        public bool IsFaulted
        {
            get { return _isFaulted; }
            set
            {
                _isFaulted = value;
                OnPropertyChanged("IsFaulted");
            }
        }

        /// <summary>
        /// Limite máximo de alocação do disco em bytes.
        /// Usado para informar ao usuário.
        /// </summary>
        [NotMapped]
        [XmlIgnore, JsonIgnore]
        public long MaximumAllocationSize => (long)(0.9 * AvailableSize);

        /// <summary>
        /// 419430400 bytes is 400 MiB. These limits are static and not readonly, so a change
        /// applies to every drive.
        /// </summary>
        public static long FullThreshold = 419430400L;

        /// <summary>
        /// 524288000 bytes is 500 MiB.
        /// </summary>
        public static long DeleteThreshold = 524288000L;

        /// <summary>
        /// Tamanho toral mínimo para alcor das gravações.
        /// </summary>
        public static long MinTotalSize = 6442450944L;

        /// <summary>
        /// Construtor padrão.
        /// </summary>
        public LocalRecordingDrive()
        {
        }

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="drive"></param>
        public LocalRecordingDrive(DriveInfo drive)
        {
            // drive.Name ends with a separator, for example C:\, so the folder sits at the root of
            // that drive.
            this.Path = System.IO.Path.Combine(drive.Name, "Callazo", "LocalRecording");
            // Free space is read once here and never refreshed by this class.
            this.AvailableSize = drive.AvailableFreeSpace;
            // Starts at the 6 GiB minimum (6442450944 bytes), whatever the free space.
            this.TotalSize = LocalRecordingDrive.MinTotalSize;
        }
    }
}
