namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Fisheye mounting position; Off is 0.
    /// </summary>
    public enum FisheyeType
    {
        Off = 0,
        Ceiling = 1,
        Floor = 2,
        Wall = 3
    }
}
