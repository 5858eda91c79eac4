namespace ValvoTec.Core.ViewModel
{
    public interface ICameraBaseViewModel
    {
    }
}
