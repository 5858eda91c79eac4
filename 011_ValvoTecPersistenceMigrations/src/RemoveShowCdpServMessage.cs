/*
 * Drops the ShowCdpServMessage column from SystemSettings; Down adds it back as a non-null
 * boolean, but its earlier values are gone.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;

    public partial class RemoveShowCdpServMessage : DbMigration
    {
        public override void Up()
        {
            DropColumn("dbo.SystemSettings", "ShowCdpServMessage");
        }

        public override void Down()
        {
            AddColumn("dbo.SystemSettings", "ShowCdpServMessage", c => c.Boolean(nullable: false));
        }
    }
}
