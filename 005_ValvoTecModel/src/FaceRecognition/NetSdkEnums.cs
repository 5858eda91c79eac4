namespace ValvoTec.Model.FaceRecognition
{

    /// <summary>
    /// Members after the first take implicit values 1, 2 and 3 in order; inserting a member shifts
    /// every later value.
    /// </summary>
    public enum FaceRecognitionGroupOperationType
    {
        /// <summary>
        /// Unkown Type
        /// </summary>
        NET_FACERECONGNITION_GROUP_UNKOWN = 0,
        /// <summary>
        /// Add Group
        /// </summary>
        CreateGroup,
        /// <summary>
        /// Modify Group
        /// </summary>
        EditGroup,
        /// <summary>
        /// Delete Group
        /// </summary>
        DeleteGroup,
    }

    /// <summary>
    /// Implicit numbering gives sunglasses 1 and glasses 2, so order must stay fixed.
    /// </summary>
    public enum FaceRecognitionGlassesType
    {
        /// <summary>
        /// not set
        /// </summary>
        EM_GLASSES_UNKNOWN = 0,
        /// <summary>
        /// sunglasses
        /// </summary>
        EM_GLASSES_SUNGLASS, 
        /// <summary>
        /// wear glasses
        /// </summary>
        EM_GLASSES_GLASS,
    }
}
