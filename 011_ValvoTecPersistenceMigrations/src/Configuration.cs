namespace ValvoTec.Persistence.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Linq;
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
        /// Runs after every migration; adds the group that new devices join when it is missing.
        /// </summary>
        protected override void Seed(DatabaseContext context)
        {
            if (!context.DeviceGroup.Any(g => g.Name == "DefaultGroup"))
            {
                context.DeviceGroup.Add(new DeviceGroup { Name = "DefaultGroup" });
                context.SaveChanges();
            }
        }
    }
}
