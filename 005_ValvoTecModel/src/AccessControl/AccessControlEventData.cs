/*
 * Describes one access-control event as carried in JSON. Newtonsoft.Json binds each property to
 * the key named in its JsonProperty attribute, so the C# names can change without changing the
 * wire format, while changing a key string changes which JSON field fills the property. The class
 * only holds data: the person, credential, access point, camera, device and image references of
 * the event, plus an optional nested vehicle record. It has no logic or validation.
 */
using Newtonsoft.Json;
namespace ValvoTec.Model.AccessControl
{
    public class AccessControlEventData
    {
        /// <summary>
        /// Non-nullable int, long and bool properties like this one keep their default (0 or false)
        /// when the key is missing. With default Newtonsoft.Json settings, a JSON null for them
        /// makes deserialization throw.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        /// <summary>
        /// Stored as a raw long with no conversion to DateTime here, so its unit is decided by
        /// whatever code reads it.
        /// </summary>
        [JsonProperty(PropertyName = "data_evento")]
        public long EventDate { get; set; }

        [JsonProperty(PropertyName = "nome_usuario")]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "pessoa_id")]
        public string PersonId { get; set; }

        [JsonProperty(PropertyName = "usuario_id")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "visitante_id")]
        public string VisitorId { get; set; }

        [JsonProperty(PropertyName = "credencial_id")]
        public string CredentialId { get; set; }

        [JsonProperty(PropertyName = "pessoa_nome")]
        public string PersonName { get; set; }

        [JsonProperty(PropertyName = "nome_operador")]
        public string OperatorName { get; set; }

        [JsonProperty(PropertyName = "nome_ponto_de_acesso")]
        public string AccessPointName { get; set; }

        [JsonProperty(PropertyName = "id_ponto_acesso")]
        public int AccessPointId { get; set; }

        [JsonProperty(PropertyName = "ponto_acesso_imagem_id")]
        public string AccessPointImageId { get; set; }

        [JsonProperty(PropertyName = "ponto_acesso_camera_id")]
        public string AccessPointCameraId { get; set; }

        [JsonProperty(PropertyName = "ponto_acesso_camera_nome")]
        public string AccessPointCameraName { get; set; }

        [JsonProperty(PropertyName = "ponto_acesso_camera_iscftv")]
        public string AccessPointCameraIscftv { get; set; }

        [JsonProperty(PropertyName = "sentido_acesso")]
        public string AccessDirection { get; set; }

        [JsonProperty(PropertyName = "detalhe")]
        public string Detail { get; set; }

        /// <summary>
        /// Inside this class the simple name CredentialType binds to this string property, not to
        /// the CredentialType enum of the same namespace.
        /// </summary>
        [JsonProperty(PropertyName = "tipo_credencial")]
        public string CredentialType { get; set; }

        [JsonProperty(PropertyName = "codigo_credencial")]
        public string CredentialCode { get; set; }

        [JsonProperty(PropertyName = "timestamp_controle_remoto")]
        public string RemoteControlTimestamp { get; set; }

        [JsonProperty(PropertyName = "nome_dispositivo")]
        public string DeviceName { get; set; }

        /// <summary>
        /// A raw int; nothing here maps it to AcessControlStatusType.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// Because this property is named System, a bare System prefix inside this class resolves
        /// to it, so framework types need global::System here.
        /// </summary>
        [JsonProperty(PropertyName = "sistema")]
        public bool System { get; set; }

        [JsonProperty(PropertyName = "special")]
        public bool Special { get; set; }

        [JsonProperty(PropertyName = "dispositivo_id")]
        public int DeviceId { get; set; }

        [JsonProperty(PropertyName = "imagem_id")]
        public string ImageId { get; set; }

        /// <summary>
        /// The four associate image ids are separate properties keyed _1 to _4, not a collection.
        /// </summary>
        [JsonProperty(PropertyName = "imagem_id_associado_1")]
        public string FirstAssociateImageId { get; set; }

        [JsonProperty(PropertyName = "imagem_id_associado_2")]
        public string SecondAssociateImageId { get; set; }

        [JsonProperty(PropertyName = "imagem_id_associado_3")]
        public string ThirdAssociateImageId { get; set; }

        [JsonProperty(PropertyName = "imagem_id_associado_4")]
        public string FourthAssociateImageId { get; set; }

        [JsonProperty(PropertyName = "tipo_dispositivo")]
        public string DeviceType { get; set; }

        [JsonProperty(PropertyName = "num_porta")]
        public int PortNumber { get; set; }

        /// <summary>
        /// Typed as object so any JSON value fits: Newtonsoft.Json yields a CLR primitive for a
        /// scalar and a JToken for an object or array. OperationCode, FingerNumber, RG and CPF work
        /// the same way.
        /// </summary>
        [JsonProperty(PropertyName = "observacoes")]
        public object Observations { get; set; }

        [JsonProperty(PropertyName = "credencial_senha")]
        public bool PasswordCredential { get; set; }

        [JsonProperty(PropertyName = "pessoa_nivel_visitante")]
        public bool VisitorLevelPerson { get; set; }

        [JsonProperty(PropertyName = "cod_operacao")]
        public object OperationCode { get; set; }

        [JsonProperty(PropertyName = "num_dedo")]
        public object FingerNumber { get; set; }

        [JsonProperty(PropertyName = "pin")]
        public int Pin { get; set; }

        [JsonProperty(PropertyName = "fingerprint")]
        public string Fingerprint { get; set; }

        /// <summary>
        /// Deserialized as a nested VehicleAccessControl, and stays null when the key is absent or
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "veiculo")]
        public VehicleAccessControl Vehicle { get; set; }

        [JsonProperty(PropertyName = "rg")]
        public object RG { get; set; }

        [JsonProperty(PropertyName = "cpf")]
        public object CPF { get; set; }

        [JsonProperty(PropertyName = "departamento")]
        public string Department { get; set; }

        [JsonProperty(PropertyName = "apart")]
        public string Apart { get; set; }
    }
}
