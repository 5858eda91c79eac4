namespace ValvoTec.Persistence.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Linq;
    using ValvoTec.Model;
    using ValvoTec.Model.Devices;

    /// <summary>
    /// Migrations of DatabaseContext: only the explicit migrations of this folder run, and Seed
    /// adds the rows the programs take for granted.
    /// </summary>
    internal sealed class Configuration : DbMigrationsConfiguration<DatabaseContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
        }

        /// <summary>
        /// Runs after every migration; adds the group that new devices join and the user group a new
        /// user starts in (the client's NoneUserGroupName, with no permission) when they are missing.
        /// </summary>
        protected override void Seed(DatabaseContext context)
        {
            if (!context.DeviceGroup.Any(g => g.Name == "DefaultGroup"))
            {
                context.DeviceGroup.Add(new DeviceGroup { Name = "DefaultGroup" });
                context.SaveChanges();
            }
            if (!context.UserGroup.Any(g => g.Name == "Nenhum"))
            {
                context.UserGroup.Add(new UserGroup { Name = "Nenhum" });
                context.SaveChanges();
            }
        }
    }
}
