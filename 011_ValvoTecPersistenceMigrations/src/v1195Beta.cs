/*
 * Adds a non-null FirstExecutionAfterMigration flag to SystemSettings, defaulting to true so
 * existing rows start flagged; Down drops it.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class v1195Beta : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.SystemSettings", "FirstExecutionAfterMigration", c => c.Boolean(nullable: false, defaultValue: true));
        }

        public override void Down()
        {
            DropColumn("dbo.SystemSettings", "FirstExecutionAfterMigration");
        }
    }
}
