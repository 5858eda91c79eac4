namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// The tab that lists the users and user groups.
    /// </summary>
    public interface IAccountViewModel : ITabViewModel
    {
    }
}
