namespace ValvoTec.Persistence.Migrations
{
    using System.Data.Entity.Migrations;

    /// <summary>
    /// ExtraIp's index on DeviceId was unique (UniqueDeviceChannel), so a device could keep only one
    /// extra address; it becomes the plain foreign key index.
    /// </summary>
    public partial class ExtraIpDeviceIndexNotUnique : DbMigration
    {
        public override void Up()
        {
            DropIndex("dbo.ExtraIp", "UniqueDeviceChannel");
            CreateIndex("dbo.ExtraIp", "DeviceId");
        }

        public override void Down()
        {
            DropIndex("dbo.ExtraIp", new[] { "DeviceId" });
            CreateIndex("dbo.ExtraIp", "DeviceId", unique: true, name: "UniqueDeviceChannel");
        }
    }
}
