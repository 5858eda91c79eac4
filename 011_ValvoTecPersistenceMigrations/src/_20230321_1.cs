/*
 * Makes no schema change in either direction; it only marks a point that the next migration builds
 * on.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class _20230321_1 : DbMigration
    {
        public override void Up()
        {
        }
        
        public override void Down()
        {
        }
    }
}
