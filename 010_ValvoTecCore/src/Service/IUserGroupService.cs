using System.Collections.Generic;
using ValvoTec.Model;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// The groups of users, kept in the database.
    /// </summary>
    public interface IUserGroupService
    {
        List<UserGroup> GetAll();

        /// <summary>
        /// Null when no group has that name.
        /// </summary>
        UserGroup GetUserGroupByName(string name);

        /// <summary>
        /// Inserts a group with Id 0, updates any other.
        /// </summary>
        void CreateOrUpdate(UserGroup userGroup);

        void Delete(long id);
    }
}
