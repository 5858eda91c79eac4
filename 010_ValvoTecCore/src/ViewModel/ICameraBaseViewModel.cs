namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// A camera view shown in a cell of the camera grid.
    /// </summary>
    public interface ICameraBaseViewModel
    {
        /// <summary>
        /// The cell became visible in the grid.
        /// </summary>
        void Activate();

        /// <summary>
        /// The cell left the visible part of the grid.
        /// </summary>
        void Deactivate();
    }
}
