/*
 * Holds one access-control live event as settable properties, all filled by a single constructor.
 * The constructor copies each argument into its matching property without checks, so null strings
 * or a null face image pass straight through.
 */
using ValvoTec.Model.AccessControl;
using ValvoTec.Model.Devices;

namespace ValvoTec.Model.LiveEvents
{
    public class AccessControlModel
    {
        #region Propriedades

        public bool IsVisitor { get; set; }
        public CredentialType CredentialType { get; set; }
        public bool IsCoerced { get; set; }
        public AccessDirectionType Direction { get; set; }
        public AcessControlStatusType StatusType{ get; set; }
        public string AccessPoint { get; set; }
        public string Name { get; set; }
        public string EventType { get; set; }
        public string AccessPointID { get; set; }
        public byte[] FaceSource { get; set; }
        public string LicensePlate { get; set; }
        #endregion

        public string AccessDeviceID { get; set; }
        public int PortNumber { get; set; }
        /// <summary>
        /// The arguments come in a different order from the properties: statusType comes before
        /// isCoerced here. Callers passing arguments by position must follow this parameter list,
        /// not the property order.
        /// </summary>
        public AccessControlModel(bool isVisitor,
                                  CredentialType credentialType,
                                  AcessControlStatusType statusType,
                                  bool isCoerced,
                                  AccessDirectionType direction,
                                  string accessPoint,
                                  string name, string eventType,
                                  string pointAccessID,
                                  byte[] faceSource,
                                  string licensePlate,
                                  string accessDeviceID,
                                  int portNumber)
        {
            IsVisitor = isVisitor;
            CredentialType = credentialType;
            IsCoerced = isCoerced;
            Direction = direction;
            StatusType = statusType;
            AccessPoint = accessPoint;
            Name = name;
            EventType = eventType;
            // The pointAccessID argument is stored as AccessPointID.
            AccessPointID = pointAccessID;
            // The array reference is kept, not copied, so later changes the caller makes to that
            // array show up in FaceSource.
            FaceSource = faceSource;
            LicensePlate = licensePlate;
            AccessDeviceID = accessDeviceID;
           PortNumber = portNumber;

        }
    }
}
