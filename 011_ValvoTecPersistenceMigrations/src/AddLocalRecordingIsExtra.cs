/*
 * Adds a required boolean IsExtra column to dbo.LocalRecordingConfiguration in Up, and Down drops
 * it again.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddLocalRecordingIsExtra : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.LocalRecordingConfiguration", "IsExtra", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            // Dropping discards the stored IsExtra values, and running Up again does not bring
            // them back.
            DropColumn("dbo.LocalRecordingConfiguration", "IsExtra");
        }
    }
}
