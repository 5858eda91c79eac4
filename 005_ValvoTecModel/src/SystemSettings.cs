using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Security.Cryptography;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Enums;
using ValvoTec.Model.Settings;
using System.Text;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace ValvoTec.Model
{
    /// <summary>
    /// Persisted settings row for the client: language, folders, alarm sound paths, mail, cloud and
    /// access-control logins. Passwords are stored only as encrypted bytes and exposed through
    /// unmapped string wrappers.
    /// </summary>
    public class SystemSettings : IPersistenceModel
    {
        #region Constructor
        /// <summary>
        /// Each new instance gets fresh random salts, so a settings row loaded from storage must
        /// keep its stored salts, or every encrypted password in it can no longer be decrypted.
        /// </summary>
        public SystemSettings()
        {
            // Salt is shared by the device, email and access-control passwords; changing it after
            // any of them is set leaves those bytes unreadable.
            this.Salt = new byte[10];
            var provider = new RNGCryptoServiceProvider();
            provider.GetBytes(this.Salt);
            // The cloud password gets its own salt, independent of Salt.
            this.CloudSalt = new byte[10];
            provider = new RNGCryptoServiceProvider();
            provider.GetBytes(this.CloudSalt);
        }

        #endregion

        /// <summary>
        /// Also used as the default for VisualizationTimeout, so changing it changes that default
        /// as well.
        /// </summary>
        public const int MaxFileRecordingTime = 300;

        
        #region properties

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [XmlIgnore]
        [JsonIgnore]
        public long Id { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public virtual User SavedUser { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public virtual string DefaultDeviceUser { get; set; }
        public virtual bool ShowTimelineTutorial { get; set; }

        /// <summary>
        /// Define the system's default language
        /// </summary>
        public IdiomOptions SelectedLanguage { get; set; }


        /// <summary>
        /// Define how many seconds the devices record after triggers occur on the devices.
        /// </summary>
        public int PostEventRecordingTime { get; set; }

        /// <summary>
        /// Define how many minutes a device needs to be offline for a Shortcut to activate it. 
        /// </summary>
        public int DeviceTimeOffline { get; set; }

        /// <summary>
        /// Tem o nome incorreto (acho que é bem "antigo" e existe há bastante tempo), mas define o tempo máximo que ainda recebemos o alarme de DeviceOffline e desenhamos ele no mapa, atualiza o Shortcut e faz a notificação.
        /// Ainda não sei o uso dele, procurei no código. Ele passava esse valor para o NotificationSystem antes, mas agora esse valor sempre era fixo (24h)
        /// </summary>
        public int MaxEventRecordingTimeService { get; set; }
        
        /// <summary>
        /// Define a quanto tempo um useruário precisa estar em Maximizar/Theatre Mode para iniciar o Living Menu Automaticamente. 
        /// Antigamente era relativo ao Theatre Mode mas agora é aplicável a todos.
        /// </summary>
        public int VisualizationTimeout { get; set; }

        /// <summary>
        /// Define a porta utilizada para vincular o Client-Smart ao aplicativo CVR Mobile mais facilmente.
        /// </summary>
        public int RegisterServerPort { get; set; }

        /// <summary>
        /// Define o IP a ser referenciado utilizado para vincular o Client-Smart ao aplicativo CVR Mobile mais facilmente.
        /// Valor de IP inválido também pode ser considerada como "auto-detecção" pelo software
        /// </summary>
        public string RegisterServerIP { get; set; }

        /// <summary>
        /// Define de a tela de Register Device Server está ativada ou não. Não sei onde ela aparece, provavelmente no modo Tela-Cheia.
        /// </summary>
        public bool RegisterServerEnabled { get; set; }
        
        /// <summary>
        /// Define se a tela de notícias/informativos já foi mostrada ao usuário.
        /// </summary>
        public bool IsNewsShowed { get; set; }

        /// <summary>
        /// Define a versão do último formulário de pesquisa mostrado ao usuário.
        /// </summary>
        public string LastSurveyVersion { get; set; }

        /// <summary>
        /// Define o servidor SMTP utilizado para o envio de e-mail.
        /// </summary>
        public string SmtpServer { get; set; }

        /// <summary>
        /// Define a porta para o servidor SMTP utilizado para o envio de e-mail.
        /// </summary>
        public int SmtpPort { get; set; }

        /// <summary>
        /// Define o e-mail a ser utilizado na autenticação do servidor SMTP.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// esse prop e utilizada para indicar se o item "não mostrar" na tela de aceitação de LGDP esta marcada ou nao
        /// </summary>
        public bool CheckDontShow { get; set; }

        /// <summary>
        /// Define a hora que o sistema sincroniza com o relógio do DVR. Pode ser parte da data e tem que ser no horário Brasil UTC-3.
        /// Apesar de estar definido como uma data, apenas o horário é utilizado. Analisar o mecanismo de sync automático em SettingsViewModel para maiores informações.
        /// É aceito SyncTime = true mas SyncTimeHour diferente de Date.Now no maximo em um minuto. É uma configuração provavelmente redundante e que não entendi o motivo.
        /// </summary>
        public DateTime SyncTimeHour { get; set; }

        /// <summary>
        /// Indica se o sistema deve habilitar o ultimo modo de visualização ao reabrir.
        /// </summary>
        public bool ExhibitLastView { get; set; }

        /// <summary>
        /// Logar automaticamente ao abrir.
        /// </summary>
        public bool AutoLogin { get; set; }

        /// <summary>
        /// Se o sistema deve se abrir ao inicializar o Windows.
        /// </summary>
        public bool StartWithWindows { get; set; }

        /// <summary>
        /// Ignorar verificação de nova versão.
        /// </summary>
        public bool IgnoreVersion { get; set; }

        public string IgnoredVersionNum { get; set; }

        public bool SyncTime { get; set; }

        [DefaultValue(true)]
        public bool ShowSyncWarning { get; set; }

        /// <summary>
        /// Quando ativo, troca automaticamente de um modo de Live por vez
        /// Aqueles que não tem o modo tem o grid menu aparece e sumindo com o tempo para o usuário poder escolher o modo de live e esse sendo sempre ativo.
        /// </summary>
        public bool KeepChannelBarActive { get; set; }

        /// <summary>
        /// Se altera o type ao criar uma guia de navegador default no Client-Smart.
        /// </summary>
        public DeviceBrowserType BrowserTypeSelected { get; set; }

        /// <summary>
        /// Se alarmes que disparam um som para o usuários devem tocar ou não
        /// </summary>
        public bool OpenAudio { get; set; }

        /// <summary>
        /// Se o tocar um som de alarme deve ter o loop ligado ou não, 
        /// quando ligado quando um som de alarme tocar ele vai repetir infitamente até o Pop-alert de alarmes for fechado
        /// </summary>
        public bool Loop { get; set; }

        /// <summary>
        /// Define se deve ou não abrir o Emap quando um evento passado por parâmetro ocorrer.
        /// </summary>
        public bool OpenOnEMapWhenEventOccur { get; set; }
        public bool RequirePassword { get; set; }

        public bool EnableGDPRE { get; set; }

        public bool PasswordChange { get; set; }

        public bool EnableVideoBuffer { get; set; }

        /// <summary>
        /// This flag must be set when we perform the database migration. If the application is running and starts for the first time after updating, the flag will be true
        /// </summary>
        public bool FirstExecutionAfterMigration { get; set; }

        /// <summary>
        /// Indica se o sistema contém uma senha criptografada.
        /// </summary>
        public bool HasEncryptedPwd { get; set; }


        public string PhotoDirectory { get; set; }

        public string RecordingDirectory { get; set; }

        public string IpUtilityPath { get; set; }

        /// <summary>
        /// Diretório das imagens do IVS.
        /// </summary>
        public string IVSDirectory { get; set; }

        public bool ShowGridChannelMenu { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public OperationModeRepair OperationModeRepair { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [DefaultValue(0)]
        public double TimeRefresh { get; set; }


        /// <summary>
        /// Diretório das imagens do Reconhecimento Facial do IVS.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string FaceRecognitionIVSDirectory { get { return Path.Combine(this.IVSDirectory, "FaceRecognition"); } }

        /// <summary>
        /// Diretório das imagens do Reconhecimento Facial Detectado do IVS.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string FaceRecognitionDetectedIVSDirectory { get { return Path.Combine(this.FaceRecognitionIVSDirectory, "Detected"); } }

        /// <summary>
        /// Diretório das imagens do DB do Reconhecimento Facial do IVS.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string FaceRecognitionDBIVSDirectory { get { return Path.Combine(this.FaceRecognitionIVSDirectory, "DB"); } }

        /// <summary>
        /// Diretório das imagens do HumanTraitAnalysis do IVS.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string HumanTraitIVSDirectory { get { return Path.Combine(this.IVSDirectory, "HTrait"); } }

        /// <summary>
        /// Diretório das imagens do HumanTraitAnalysis do IVS para rostos.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string FaceHumanTraitIVSDirectory { get { return Path.Combine(this.HumanTraitIVSDirectory, "Face"); } }

        /// <summary>
        /// Diretório das imagens do HumanTraitAnalysis do IVS para humanos.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string HumanHumanTraitIVSDirectory { get { return Path.Combine(this.HumanTraitIVSDirectory, "Human"); } }

        public string MaskingsDirectory { get; set; }
        public string MotionDetectionDirectory { get; set; }
        public string VideoLossDirectory { get; set; }
        public string FullDiskDirectory { get; set; }
        public string DiskErrorDirectory { get; set; }
        public string DeviceOfflineDirectory { get; set; }
        public string ExternalDirectory { get; set; }

        public string LeftDetectionSoundDirectory { get; set; }
        public string TakenAwayDetectionSoundDirectory { get; set; }
        public string FaceDetectionSoundDirectory { get; set; }
        public string CrossLineDetectionSoundDirectory { get; set; }
        public string CrossRegionDetectionSoundDirectory { get; set; }
        public string CameraMovedSoundDirectory { get; set; }
        public string AudioDetectionSoundDirectory { get; set; }
        public string FaceRecognitionSoundDirectory { get; set; }
        public string FaceRecognizedSoundDirectory { get; set; }
        public string FaceUnrecognizedSoundDirectory { get; set; }
        public string LPRSoundDirectory { get; set; }
        public string LPRAuthorizedSoundDirectory { get; set; }
        public string LPRUnauthorizedSoundDirectory { get; set; }


        /// <summary>
        /// Token do smart host atual.
        /// </summary>
        public string GuardianToken { get; set; }

        /// <summary>
        /// Última vez que o token foi válido.
        /// </summary>
        public long LastValidToken { get; set; }

        /// <summary>
        /// Token para renovação do Token do smart host atual.
        /// </summary>
        public string GuardianRefreshToken { get; set; }

        /// <summary>
        /// Verificação de o usuario está logado ou não em uma cloud
        /// </summary>
        [NotMappedAttribute]
        public bool ContaCallazoStatus { get; set; }

        /// <summary>
        /// Nome do usuario logado na conta Intelbrás
        /// </summary>
        public string ValvoTecUserName { get; set; }
        public PlaybackInterval SelectedInstantPlaybackInterval { get; set; }
        public AspectRatio SelectedVisualizationAspectRatio { get; set; }
        public AspectRatio SelectedReproductionAspectRatio { get; set; }
        public NetworkCapacityOptions SelectedNetworkCapacityOption { get; set; }

        public StoreLogDaysOptions SelectedStoreLogDaysOption { get; set; }
        public StoreLogDaysOptions SelectedStoreAlarmLogDaysOption { get; set; }
        public StoreLogDaysOptions SelectedStoreLPRLogDaysOption { get; set; }
        
        public bool IsStoreLogDaysOption { get; set; }
        public int SelectedStoreLogRecordsOption { get; set; }

        public bool IsStoreAlarmLogDaysOption { get; set; }
        public int SelectedStoreAlarmLogRecordsOption { get; set; }

        public int SelectedStoreLPRLogRecordsOption { get; set; }
        public bool IsStoreLPRLogDaysOption { get; set; }
        public TimeFormatOptions SelectedTimeFormatOption { get; set; }
        public StreamType AlarmRecordingStreamType { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public byte[] EncryptedDevicePassword { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public byte[] EncryptedEmailPassword { get; set; }

        /// <summary>
        /// EncrypetdSavedPassword
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public byte[] EncryptedPassword { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public byte[] Salt { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public string CloudUsername { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public byte[] EncryptedCloudPassword { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public byte[] CloudSalt { get; set; }
        /// <summary>
        /// Null clears the stored bytes, and an empty string is encrypted like any other value.
        /// Salt must already be filled before this setter runs, which the constructor ensures.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public string DefaultDevicePassword
        {
            get
            {
                if (EncryptedDevicePassword != null)
                {
                    return PasswordUtils.DecryptPassword(EncryptedDevicePassword, this.Salt);
                }
                return null;

            }
            set
            {
                if(value != null)
                {
                    EncryptedDevicePassword = PasswordUtils.EncryptPassword(value, Salt);
                }else
                    EncryptedDevicePassword = null;

            }
        }
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public string EmailPassword
        {
            get
            {
                if (EncryptedEmailPassword != null)
                {
                    return PasswordUtils.DecryptPassword(EncryptedEmailPassword, this.Salt);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    EncryptedEmailPassword = PasswordUtils.EncryptPassword(value, Salt);
                }
                else
                    EncryptedEmailPassword = null;
            }
        }

        /// <summary>
        /// Encrypted with the salt of SavedUser, not this object's Salt. With no SavedUser the
        /// getter returns null and the setter drops the password, so SavedUser has to be set first.
        /// Replacing SavedUser makes the stored bytes undecryptable.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public string SavedPassword
        {
            get {
                if(this.EncryptedPassword != null && SavedUser != null)
                    return PasswordUtils.DecryptPassword(this.EncryptedPassword, SavedUser.Salt);
                return null;
            }
            set {
                if (value != null && SavedUser != null)
                    this.EncryptedPassword = PasswordUtils.EncryptPassword(value, SavedUser.Salt);
                else
                    this.EncryptedPassword = null;

            }
        }

        /// <summary>
        /// Uses CloudSalt, so regenerating only Salt leaves the cloud password readable.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public string SavedCloudPassword
        {
            get
            {
                if (this.EncryptedCloudPassword != null)
                    return PasswordUtils.DecryptPassword(this.EncryptedCloudPassword, CloudSalt);
                return null;
            }
            set
            {
                if (value != null)
                    this.EncryptedCloudPassword = PasswordUtils.EncryptPassword(value, CloudSalt);
                else
                    this.EncryptedCloudPassword = null;

            }
        }
        public FullDriveOptions SelectedFullDiskOption { get; set; }
        public DecodeType SelectedDecodeType { get; set; }
        public RenderType SelectedRenderType { get; set; }

        public bool IsBetaTestEnabled { get; set; }
        public bool IsLPRFeatureEnabled { get; set; }

        public bool IsIVSDrawerRuleEnabled { get; set; }
        public bool IsIVSDrawerEventEnabled { get; set; }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool HasLocalRecordingService { get; set; }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public DateTime? LastLiveVideoUsage { get; set; }

        /// <summary>
        /// Hostname or IPv4 address of Access Control Server.
        /// </summary>
        public string AccessControlServerIP { get; set; }

        public string AccessControlUser { get; set; }

        /// <summary>
        /// Shares Salt with the device and email passwords.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public string AccessControlPassword
        {
            get
            {
                if (EncryptedAccessControlPassword != null)
                {
                    return PasswordUtils.DecryptPassword(EncryptedAccessControlPassword, this.Salt);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    EncryptedAccessControlPassword = PasswordUtils.EncryptPassword(value, Salt);
                }
                else
                    EncryptedAccessControlPassword = null;
            }
        }

        /// <summary>
        /// Unlike the other encrypted fields, this one is not excluded from XML or JSON, so it is
        /// serialized together with the rest of the settings.
        /// </summary>
        public byte[] EncryptedAccessControlPassword { get; set; }

        #endregion

        /// <summary>
        /// Atualiza os paths de som sendo utilizado pelo DVR de acordo com a linguagem
        /// </summary>
        public void UpdateSoundFilePathsForSelectedLanguage()
        {
            // Throws if "DataDirectory" is not set in the AppDomain.
            var idiomFolderPath = Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), "Sound");
            var idiomFolderDir = Path.Combine(idiomFolderPath, this.SelectedLanguage.ToString()); 

            switch (this.SelectedLanguage)
            {
                // Portuguese files sit directly in the Sound folder, not in a language subfolder,
                // matching ChangeSoundLanguageToDefault.
                case IdiomOptions.Portuguese:
                    DeviceOfflineDirectory = Path.Combine(idiomFolderPath, "Dispositivo-desconectado.wav");
                    break;
                case IdiomOptions.Spanish:
                    DeviceOfflineDirectory = Path.Combine(idiomFolderDir, "Dispositivo-desconectado.wav");
                    break;
                case IdiomOptions.English:
                    DeviceOfflineDirectory = Path.Combine(idiomFolderDir, "disconnected-device.wav");
                    break;
            }
        }

        /// <summary>
        /// Atualiza os paths de som sendo utilizado pelo DVR de acordo com a linguagem default escolhida 
        /// </summary>
        /// <param name="newSelectedLanguage"> linguagem default selecionada </param>
        public void ChangeSoundLanguageToDefault(IdiomOptions newSelectedLanguage = IdiomOptions.Portuguese)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), "Sound");

            if (newSelectedLanguage == IdiomOptions.Portuguese)
            {
                MaskingsDirectory = Path.Combine(path, "Mascaramento-detectado.wav");
                MotionDetectionDirectory = Path.Combine(path, "Movimento-detectado.wav");
                VideoLossDirectory = Path.Combine(path, "Video-perdido.wav");
                FullDiskDirectory = Path.Combine(path, "HD-cheio.wav");
                DiskErrorDirectory = Path.Combine(path, "Erro-no-HD.wav");
                DeviceOfflineDirectory = Path.Combine(path, "Dispositivo-desconectado.wav");
                ExternalDirectory = Path.Combine(path, "Alarme-externo.wav");
                LeftDetectionSoundDirectory = Path.Combine(path, "Objeto-abandonado.wav");
                TakenAwayDetectionSoundDirectory = Path.Combine(path, "Retirada-de-objeto.wav");
                FaceDetectionSoundDirectory = Path.Combine(path, "Rosto-detectado.wav");
                CrossLineDetectionSoundDirectory = Path.Combine(path, "Cruzamento-de-linha-detectado.wav");
                CrossRegionDetectionSoundDirectory = Path.Combine(path, "Invasao-de-area-detectada.wav");
                CameraMovedSoundDirectory = Path.Combine(path, "Reposicionamento-de-camera-detectado.wav");
                AudioDetectionSoundDirectory = Path.Combine(path, "Audio-detectado.wav");
                FaceRecognitionSoundDirectory = Path.Combine(path, "Pessoa-detectada.wav");
                FaceRecognizedSoundDirectory = Path.Combine(path, "Face-reconhecida.wav");
                FaceUnrecognizedSoundDirectory = Path.Combine(path, "Face-nao-reconhecida.wav");

                LPRSoundDirectory = Path.Combine(path, "Placa-reconhecida.wav");
                LPRAuthorizedSoundDirectory = Path.Combine(path, "Placa-autorizada.wav");
                LPRUnauthorizedSoundDirectory = Path.Combine(path, "Placa-rejeitada.wav");
            }
            else if (newSelectedLanguage == IdiomOptions.Spanish)
            {

                MaskingsDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Camara-obstruida.wav");
                MotionDetectionDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Movimiento-detectado.wav");
                VideoLossDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Video-perdido.wav");
                FullDiskDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "HD-lleno.wav");
                DiskErrorDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Error-de-HD.wav");
                DeviceOfflineDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Dispositivo-desconectado.wav");
                ExternalDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Alarma-externa.wav");
                LeftDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Objeto-abandonado.wav");
                TakenAwayDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Retirada-de-objeto.wav");
                FaceDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Rostro-detectado.wav");
                CrossLineDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Cruce-de-linea-detectado.wav");
                CrossRegionDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Invasion-de-area-detectada.wav");
                CameraMovedSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Reposicionamento-de-camara-detectado.wav");
                AudioDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Audio-detectado.wav");
                FaceRecognitionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Reconocimiento-Facial.wav");
                FaceRecognizedSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Cara-reconocida.wav");
                FaceUnrecognizedSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Cara-no-reconocida.wav");

                LPRSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Matricula-reconocida.wav");
                LPRAuthorizedSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Matricula-autorizada.wav");
                LPRUnauthorizedSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "Matricula-rechazada.wav");
            }
            else if (newSelectedLanguage == IdiomOptions.English)
            {
                // Several English events share default.wav.
                MaskingsDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "default.wav");
                MotionDetectionDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "motion-detect.wav");
                VideoLossDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "video-lost.wav");
                FullDiskDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "storage-device-full.wav");
                DiskErrorDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "storage-device-error.wav");
                DeviceOfflineDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "disconnected-device.wav");
                ExternalDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "external-alarm.wav");
                LeftDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "object-abandoned.wav");
                TakenAwayDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "missing.wav");
                FaceDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "face-detect.wav");
                CrossLineDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "tripwire.wav");
                CrossRegionDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "intrusion.wav");
                CameraMovedSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "scene-change.wav");
                AudioDetectionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "audio-abnormal.wav");
                FaceRecognitionSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "face-recognition.wav");
                FaceRecognizedSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "face-matched.wav");
                FaceUnrecognizedSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "default.wav");

                LPRSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "default.wav");
                LPRAuthorizedSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "default.wav");
                LPRUnauthorizedSoundDirectory = Path.Combine(path, newSelectedLanguage.ToString(), "default.wav");
            }
        }

        /// <summary>
        /// A mutable static field, so a change made anywhere applies to every instance.
        /// </summary>
        public static int MaxEventRecordingTimeLimit = 240;

        #region StaticMethods

        /// <summary>
        /// Builds the factory defaults. Initializer order matters: PhotoDirectory must be set
        /// before IVSDirectory, which the IVS face and trait folders are derived from.
        /// </summary>
        public static SystemSettings GetDefaultSettings()
        {
            //Use the same location for all executions
            var dataDir = AppDomain.CurrentDomain.GetData("DataDirectory").ToString();
            
            /* This is the solution to get the correct "Program Files (x86)" at runtime, for a 64-bit process or a 32-bit process running on a 64-bit system */
            // Neither variable is set under Mono on Linux.
            var path = (IntPtr.Size == 8 || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")) ? Environment.GetEnvironmentVariable("ProgramFiles(x86)") : Environment.GetEnvironmentVariable("ProgramFiles")) ?? "";

            // Both password setters run during initialization and encrypt the empty string with
            // the salt the constructor just created.
            SystemSettings result = new SystemSettings
            {
                DefaultDeviceUser = "",
                DefaultDevicePassword = "",
                ShowTimelineTutorial = true,
                SelectedLanguage = IdiomOptions.Portuguese,
                PostEventRecordingTime = 10,
                DeviceTimeOffline = 3,
                MaxEventRecordingTimeService = 30,
                VisualizationTimeout = MaxFileRecordingTime,
                SmtpServer = "",
                SmtpPort = 587,
                Email = "",
                EmailPassword = "",
                SyncTimeHour = new DateTime(2016, 12, 30, 8, 0, 0),
                LastLiveVideoUsage = null,
                ExhibitLastView = false,
                AutoLogin = true,
                StartWithWindows = false,
                IgnoreVersion = false,
                IgnoredVersionNum = new Version(0, 0, 0, 0).ToString(),
                SyncTime = false,
                ShowSyncWarning = true,
                OpenAudio = true,
                IsIVSDrawerRuleEnabled = true,
                IsIVSDrawerEventEnabled = true,
                Loop = false,
                OpenOnEMapWhenEventOccur = true,
                RequirePassword = true,
                EnableGDPRE = true,
                EnableVideoBuffer = true,
                PhotoDirectory = Path.Combine(dataDir, "Photo"),
                RecordingDirectory = Path.Combine(dataDir, "Recording"),
                IpUtilityPath = Path.Combine(path, "IP Utility", "IP Utility.exe")
            };

            // Must come after the initializer, because it reads PhotoDirectory. For example,
            // <DataDirectory>\Photo\IVS.
            result.IVSDirectory = Path.Combine(result.PhotoDirectory, "IVS");
            result.SelectedInstantPlaybackInterval = PlaybackInterval.FiveMinutes;
            result.SelectedVisualizationAspectRatio = AspectRatio.FullScreen;
            result.SelectedReproductionAspectRatio = AspectRatio.Default;
            result.SelectedNetworkCapacityOption = NetworkCapacityOptions._100M;

            result.SelectedStoreLogDaysOption = StoreLogDaysOptions._7Days;
            result.SelectedStoreAlarmLogDaysOption = StoreLogDaysOptions._7Days;
            result.IsStoreLogDaysOption = false;
            result.SelectedStoreLogRecordsOption = 10000;
            result.IsStoreAlarmLogDaysOption = false;
            result.SelectedStoreAlarmLogRecordsOption = 10000;

            result.SelectedTimeFormatOption = TimeFormatOptions.HourSystem24;
            result.AlarmRecordingStreamType = StreamType.Main;

            result.SelectedFullDiskOption = FullDriveOptions.Overwrite;
            result.SelectedDecodeType = DecodeType.DECODE_SW;
            result.SelectedRenderType = RenderType.RENDER_NOTSET;
            result.IsBetaTestEnabled = false;
            result.IsLPRFeatureEnabled = false;

            result.IsStoreLPRLogDaysOption = false;
            result.SelectedStoreLPRLogDaysOption = StoreLogDaysOptions._7Days;
            result.SelectedStoreLPRLogRecordsOption = 10000;
            result.HasLocalRecordingService = false;
            result.GuardianRefreshToken = string.Empty;
            result.GuardianToken = string.Empty;
            result.ContaCallazoStatus = false;
            result.ValvoTecUserName = string.Empty;

            result.BrowserTypeSelected = DeviceBrowserType.Default;

            result.RegisterServerPort = 8000;
            result.RegisterServerIP = "";

            result.LastSurveyVersion = "0.0.0";
            result.RegisterServerEnabled = false;
            result.IsNewsShowed = false;


            //Access
            result.AccessControlUser = "";
            result.AccessControlPassword = "";
            result.AccessControlServerIP = "";

            // The sound paths are always Portuguese here, even if SelectedLanguage is changed
            // later. Callers must call ChangeSoundLanguageToDefault again for another language.
            result.ChangeSoundLanguageToDefault();
            return result;
        }

        #endregion
    }
}
