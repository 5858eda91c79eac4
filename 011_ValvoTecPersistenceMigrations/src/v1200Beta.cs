/*
 * Changes the shape of the SystemSettings table. Up adds eleven columns and drops two. Down undoes
 * this in mirror order, so a rollback leaves the same set of columns as before Up ran.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class v1200Beta : DbMigration
    {
        public override void Up()
        {
            // The first four flags and TimeRefresh cannot be null and set no explicit default. The
            // three string columns and the binary column can be null, so existing rows need no
            // value for them.
            AddColumn("dbo.SystemSettings", "CheckDontShow", c => c.Boolean(nullable: false));
            AddColumn("dbo.SystemSettings", "ShowSyncWarning", c => c.Boolean(nullable: false));
            AddColumn("dbo.SystemSettings", "EnableGDPRE", c => c.Boolean(nullable: false));
            AddColumn("dbo.SystemSettings", "PasswordChange", c => c.Boolean(nullable: false));
            AddColumn("dbo.SystemSettings", "TimeRefresh", c => c.Double(nullable: false));
            AddColumn("dbo.SystemSettings", "GuardianToken", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "GuardianRefreshToken", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "ValvoTecUserName", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "EncryptedDevicePassword", c => c.Binary(maxLength: 4000));
            // Only these two flags set an explicit default of true, so settings rows already in
            // the table start with both drawer options switched on.
            AddColumn("dbo.SystemSettings", "IsIVSDrawerRuleEnabled", c => c.Boolean(nullable: false, defaultValue: true));
            AddColumn("dbo.SystemSettings", "IsIVSDrawerEventEnabled", c => c.Boolean(nullable: false, defaultValue: true));
            // The two old columns are dropped only after all new columns exist. Nothing here moves
            // their values into the new columns, so those values are lost.
            DropColumn("dbo.SystemSettings", "DefaultDevicePassword");
            DropColumn("dbo.SystemSettings", "IsIVSLineDrawingEnabled");
        }
        
        public override void Down()
        {
            // The two dropped columns are re-created first with their former types, but without
            // their old values. The added columns are then dropped in the reverse of the order Up
            // added them.
            AddColumn("dbo.SystemSettings", "IsIVSLineDrawingEnabled", c => c.Boolean(nullable: false));
            AddColumn("dbo.SystemSettings", "DefaultDevicePassword", c => c.String(maxLength: 4000));
            DropColumn("dbo.SystemSettings", "IsIVSDrawerEventEnabled");
            DropColumn("dbo.SystemSettings", "IsIVSDrawerRuleEnabled");
            DropColumn("dbo.SystemSettings", "EncryptedDevicePassword");
            DropColumn("dbo.SystemSettings", "ValvoTecUserName");
            DropColumn("dbo.SystemSettings", "GuardianRefreshToken");
            DropColumn("dbo.SystemSettings", "GuardianToken");
            DropColumn("dbo.SystemSettings", "TimeRefresh");
            DropColumn("dbo.SystemSettings", "PasswordChange");
            DropColumn("dbo.SystemSettings", "EnableGDPRE");
            DropColumn("dbo.SystemSettings", "ShowSyncWarning");
            DropColumn("dbo.SystemSettings", "CheckDontShow");
        }
    }
}
