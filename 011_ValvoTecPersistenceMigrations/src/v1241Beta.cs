/*
 * Adds a favorite flag to dbo.AlarmChannel, and columns for the access control server address,
 * user and encrypted password to dbo.SystemSettings. It also drops ShowCpuRamUsage. The password
 * is kept as binary data of at most 4000 bytes.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class v1241Beta : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.AlarmChannel", "IsFavoriteItem", c => c.Boolean(nullable: false));
            AddColumn("dbo.SystemSettings", "AccessControlServerIP", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "AccessControlUser", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "EncryptedAccessControlPassword", c => c.Binary(maxLength: 4000));
            DropColumn("dbo.SystemSettings", "ShowCpuRamUsage");
        }
        
        public override void Down()
        {
            // Recreates ShowCpuRamUsage as a non-nullable boolean before dropping the added
            // columns. Its earlier values are not restored.
            AddColumn("dbo.SystemSettings", "ShowCpuRamUsage", c => c.Boolean(nullable: false));
            DropColumn("dbo.SystemSettings", "EncryptedAccessControlPassword");
            DropColumn("dbo.SystemSettings", "AccessControlUser");
            DropColumn("dbo.SystemSettings", "AccessControlServerIP");
            DropColumn("dbo.AlarmChannel", "IsFavoriteItem");
        }
    }
}
