namespace ValvoTec.Core.Service
{
    public interface IUserService
    {
    }
}
