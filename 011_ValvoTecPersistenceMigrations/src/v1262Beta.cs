/*
 * Entity Framework migration that adds a required integer column to dbo.LayoutChannelIndex in Up
 * and removes it again in Down.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class v1262Beta : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.LayoutChannelIndex", "OpenChannelStream_VirtualLineDrawMode", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            // Dropping the column discards any values stored in it.
            DropColumn("dbo.LayoutChannelIndex", "OpenChannelStream_VirtualLineDrawMode");
        }
    }
}
