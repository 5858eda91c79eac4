/*
 * Adds two integer columns to Device and two settings columns to SystemSettings. Down drops all
 * four again in the reverse of the order Up added them.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class v1203 : DbMigration
    {
        public override void Up()
        {
            // Explicit defaults of 0 and 2 fill these columns for device rows that already exist.
            AddColumn("dbo.Device", "BrowserType", c => c.Int(nullable: false, defaultValue: 0));
            AddColumn("dbo.Device", "ConnectionMethod", c => c.Int(nullable: false, defaultValue: 2));
            AddColumn("dbo.SystemSettings", "BrowserTypeSelected", c => c.Int(nullable: false));
            AddColumn("dbo.SystemSettings", "HasEncryptedPwd", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SystemSettings", "HasEncryptedPwd");
            DropColumn("dbo.SystemSettings", "BrowserTypeSelected");
            DropColumn("dbo.Device", "ConnectionMethod");
            DropColumn("dbo.Device", "BrowserType");
        }
    }
}
