/*
 * Exercises the user and user group services over the shared test database, always reading back
 * through fresh contexts. Records created there are found again by name, and unknown names give
 * null. A second record with a taken name is refused with a validation error on Name, and later
 * saves still succeed. The administrator helper creates a user holding every permission and makes
 * it the settings' saved user.
 */
using ValvoTec.Core.Exceptions;
using ValvoTec.Model;
using ValvoTec.Model.Permissions;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    [Collection("Database")]
    public class UserServiceTests
    {
        [Fact]
        public void CreatedUserAndGroupAreFoundByName()
        {
            var groups = new UserGroupService(TestDatabase.NewContext());
            groups.CreateOrUpdate(new UserGroup { Name = "Operators", SystemPermissions = SystemPermission.None });
            var users = new UserService(TestDatabase.NewContext());
            users.CreateOrUpdate(new User { UserName = "joana", Password = "s3cret", UserGroup = groups.GetUserGroupByName("Operators") });

            // Read back through a new context, so the group name and password come from the
            // database and not from the objects just saved.
            var user = new UserService(TestDatabase.NewContext()).GetUserByUsername("joana");

            Assert.Equal("Operators", user.UserGroup.Name);
            Assert.Equal("s3cret", user.Password);
            Assert.Null(users.GetUserByUsername("nobody"));
            Assert.Null(groups.GetUserGroupByName("Nobody"));
        }

        [Fact]
        public void ADuplicateNameIsRefusedAndTheServiceStillSaves()
        {
            var groups = new UserGroupService(TestDatabase.NewContext());
            groups.CreateOrUpdate(new UserGroup { Name = "Guards" });

            // The first validation error names the Name property; the test then saves more users
            // to show that the refused save leaves the group service usable.
            var error = Assert.Throws<ValidationException>(() => groups.CreateOrUpdate(new UserGroup { Name = "Guards" }));
            Assert.Equal("Name", error.ValidationErrors[0].PropertyName);

            var users = new UserService(TestDatabase.NewContext());
            users.CreateOrUpdate(new User { UserName = "paulo", Password = "1", UserGroup = groups.GetUserGroupByName("Guards") });
            Assert.Throws<ValidationException>(() => users.CreateOrUpdate(new User { UserName = "paulo", Password = "2", UserGroup = groups.GetUserGroupByName("Guards") }));
            users.CreateOrUpdate(new User { UserName = "paula", Password = "3", UserGroup = groups.GetUserGroupByName("Guards") });

            // Single shows the refused duplicate added no second Guards row, and the refused paulo
            // kept its first password.
            Assert.Single(groups.GetAll(), g => g.Name == "Guards");
            Assert.Equal("1", users.GetUserByUsername("paulo").Password);
            Assert.NotNull(users.GetUserByUsername("paula"));
        }

        [Fact]
        public void AddUserAdminCreatesTheAdministratorWithEveryPermission()
        {
            var users = new UserService(TestDatabase.NewContext());
            // The first argument becomes the admin's password, and with autoLogin set the
            // settings' SavedUser points at the new admin, as the last assertion checks through
            // its own context.
            users.AddUserAdmin("first", autoLogin: true);

            var admin = new UserService(TestDatabase.NewContext()).GetUserByUsername("admin");
            Assert.False(admin.IsNotAdmin);
            Assert.True(admin.HasSystemPermission(SystemPermission.All));
            Assert.Equal("first", admin.Password);
            using (var context = TestDatabase.NewContext())
            {
                Assert.Equal(admin.Id, context.CurrentSystemSettings.SavedUser.Id);
            }
        }
    }
}
