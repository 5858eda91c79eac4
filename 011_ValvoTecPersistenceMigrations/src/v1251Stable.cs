/*
 * Adds a non-nullable 64-bit LastValidToken column to dbo.SystemSettings. Down drops the column
 * along with its stored value.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class v1251Stable : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.SystemSettings", "LastValidToken", c => c.Long(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SystemSettings", "LastValidToken");
        }
    }
}
