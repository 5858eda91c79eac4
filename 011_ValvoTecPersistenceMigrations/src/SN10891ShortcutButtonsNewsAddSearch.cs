/*
 * Adds a non-nullable boolean IsNewsShowed column to dbo.SystemSettings on upgrade, and drops it
 * and its stored values on downgrade.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SN10891ShortcutButtonsNewsAddSearch : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.SystemSettings", "IsNewsShowed", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SystemSettings", "IsNewsShowed");
        }
    }
}
