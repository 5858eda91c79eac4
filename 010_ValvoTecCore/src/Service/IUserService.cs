using System.Collections.Generic;
using ValvoTec.Model;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// The client's users, kept in the database.
    /// </summary>
    public interface IUserService
    {
        List<User> GetAll();

        /// <summary>
        /// Null when no user has that name.
        /// </summary>
        User GetUserByUsername(string userName);

        /// <summary>
        /// Inserts a user with Id 0, updates any other.
        /// </summary>
        void CreateOrUpdate(User user);

        void Delete(long id);

        /// <summary>
        /// Creates the first user, "admin", in the administrators' group with every permission.
        /// </summary>
        void AddUserAdmin(string password, bool autoLogin = false);
    }
}
