namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// MOTOR is 0, so a default-initialised field means motor vehicle.
    /// </summary>
    public enum EM_SNAPCATEGORY
    {
        /// <summary>
        /// 机动车抓拍
        /// </summary>
        EM_SNAPCATEGORY_MOTOR = 0,

        /// <summary>
        /// 非机动车/行人抓拍
        /// </summary>
        EM_SNAPCATEGORY_NONMOTOR = 1,
    }
}
