namespace ValvoTec.Core.ViewModel
{
    public interface IMainWindowInterTabClient
    {
    }
}
