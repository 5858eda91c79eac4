/*
 * Adds one ShowGridChannelMenu flag, which cannot be null, to SystemSettings, and Down drops that
 * same column to undo it.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class v1212 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.SystemSettings", "ShowGridChannelMenu", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SystemSettings", "ShowGridChannelMenu");
        }
    }
}
