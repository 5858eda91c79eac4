/*
 * Entity Framework migration that adds an LPR access-list table, links each LPR channel to an
 * optional list, adds enable and access flags, and fills in log-retention settings. Up applies
 * these changes and Down removes the schema changes in reverse dependency order.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class v1150Beta : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.LPRAccessList",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        PlateNumber = c.String(maxLength: 4000),
                        IsEnabled = c.Int(nullable: false),
                        IsValid = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            AddColumn("dbo.LPRChannel", "IsEnabled", c => c.Boolean(nullable: false));
            AddColumn("dbo.LPRChannel", "IsAccessListEnabled", c => c.Boolean(nullable: false));
            // Nullable, so existing channel rows stay valid without any access list.
            AddColumn("dbo.LPRChannel", "AccessListId", c => c.Long());
            AddColumn("dbo.LPREvent", "AllowedAccess", c => c.Boolean(nullable: false));
            CreateIndex("dbo.LPRChannel", "AccessListId");
            // With cascade delete, removing an access-list row also deletes every channel that
            // references it.
            AddForeignKey("dbo.LPRChannel", "AccessListId", "dbo.LPRAccessList", "Id", cascadeDelete: true);
    // Touches only settings row 1, and only where the option is 0: a value of 0 becomes 30, while
    // 14 stays 14.
    Sql("UPDATE \"SystemSettings\" SET \"SystemSettings\".SelectedStoreLogDaysOption = 30 WHERE \"SystemSettings\".Id = 1 AND \"SystemSettings\".SelectedStoreLogDaysOption = 0");
    Sql("UPDATE \"SystemSettings\" SET \"SystemSettings\".SelectedStoreAlarmLogDaysOption = 30 WHERE \"SystemSettings\".Id = 1 AND \"SystemSettings\".SelectedStoreAlarmLogDaysOption = 0");
    Sql("UPDATE \"SystemSettings\" SET \"SystemSettings\".SelectedStoreLPRLogDaysOption = 30 WHERE \"SystemSettings\".Id = 1 AND \"SystemSettings\".SelectedStoreLPRLogDaysOption = 0");
        }
        
        public override void Down()
        {
            // The key and index go first because the column cannot be dropped while they use it,
            // and the table is dropped last.
            DropForeignKey("dbo.LPRChannel", "AccessListId", "dbo.LPRAccessList");
            DropIndex("dbo.LPRChannel", new[] { "AccessListId" });
            DropColumn("dbo.LPREvent", "AllowedAccess");
            DropColumn("dbo.LPRChannel", "AccessListId");
            DropColumn("dbo.LPRChannel", "IsAccessListEnabled");
            DropColumn("dbo.LPRChannel", "IsEnabled");
            DropTable("dbo.LPRAccessList");
        }
    }
}
