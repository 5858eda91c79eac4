namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Handles the main window's tabs dragged out to, and back from, other windows.
    /// </summary>
    public interface IMainWindowInterTabClient
    {
    }
}
