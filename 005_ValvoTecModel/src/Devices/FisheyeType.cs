namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Fisheye mounting position; None is 0.
    /// </summary>
    public enum FisheyeType
    {
        None = 0,
        Ceiling = 1,
        Floor = 2,
        Wall = 3
    }
}
