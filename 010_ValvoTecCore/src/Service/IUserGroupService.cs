namespace ValvoTec.Core.Service
{
    public interface IUserGroupService
    {
    }
}
