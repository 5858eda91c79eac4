namespace ValvoTec.Persistence.Migrations
{
    using System.Data.Entity.Migrations;

    /// <summary>
    /// A composition's Duration: the seconds it shows when it plays in a playlist.
    /// </summary>
    public partial class AddLayoutCompositionDuration : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.LayoutComposition", "Duration", c => c.Int(nullable: false));
        }

        public override void Down()
        {
            DropColumn("dbo.LayoutComposition", "Duration");
        }
    }
}
