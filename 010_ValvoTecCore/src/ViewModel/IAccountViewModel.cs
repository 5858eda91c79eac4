namespace ValvoTec.Core.ViewModel
{
    public interface IAccountViewModel
    {
    }
}
