/*
 * Adds a required boolean CompatibilityMode column to dbo.Device in Up, and Down drops it.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddDeviceCompatibilityMode : DbMigration
    {
        public override void Up()
        {
            // nullable: false means every Device row must hold a value.
            AddColumn("dbo.Device", "CompatibilityMode", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Device", "CompatibilityMode");
        }
    }
}
