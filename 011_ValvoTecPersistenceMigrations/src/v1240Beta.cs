/*
 * Extends three tables on upgrade: a custom message text on dbo.BaseAction, a register ID and
 * enable flag on dbo.Device, and seven dbo.SystemSettings columns for offline timing and
 * directory, register server address, port and switch, the last survey version and the channel bar
 * flag. Every added string column is capped at 4000 characters.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class v1240Beta : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.BaseAction", "CustomMessage", c => c.String(maxLength: 4000));
            AddColumn("dbo.Device", "RegisterID", c => c.String(maxLength: 4000));
            AddColumn("dbo.Device", "IsRegisterEnabled", c => c.Boolean(nullable: false));
            AddColumn("dbo.SystemSettings", "DeviceTimeOffline", c => c.Int(nullable: false));
            AddColumn("dbo.SystemSettings", "RegisterServerPort", c => c.Int(nullable: false));
            AddColumn("dbo.SystemSettings", "RegisterServerIP", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "RegisterServerEnabled", c => c.Boolean(nullable: false));
            // The column is nullable, but an insert that leaves it out gets the database default
            // "0.0.0".
            AddColumn("dbo.SystemSettings", "LastSurveyVersion", c => c.String(maxLength: 4000, defaultValue: "0.0.0"));
            AddColumn("dbo.SystemSettings", "KeepChannelBarActive", c => c.Boolean(nullable: false));
            AddColumn("dbo.SystemSettings", "DeviceOfflineDirectory", c => c.String(maxLength: 4000));
        }
        
        /// <summary>
        /// Drops the same ten columns that Up adds, in reverse order, so a downgrade loses any data
        /// stored in them.
        /// </summary>
        public override void Down()
        {
            DropColumn("dbo.SystemSettings", "DeviceOfflineDirectory");
            DropColumn("dbo.SystemSettings", "KeepChannelBarActive");
            DropColumn("dbo.SystemSettings", "LastSurveyVersion");
            DropColumn("dbo.SystemSettings", "RegisterServerEnabled");
            DropColumn("dbo.SystemSettings", "RegisterServerIP");
            DropColumn("dbo.SystemSettings", "RegisterServerPort");
            DropColumn("dbo.SystemSettings", "DeviceTimeOffline");
            DropColumn("dbo.Device", "IsRegisterEnabled");
            DropColumn("dbo.Device", "RegisterID");
            DropColumn("dbo.BaseAction", "CustomMessage");
        }
    }
}
