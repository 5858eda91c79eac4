/*
 * Drops the State column from dbo.AlarmChannel on upgrade. On downgrade it comes back as a
 * non-nullable boolean, but its earlier values are not restored.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class RemoveAlarmChannelState : DbMigration
    {
        public override void Up()
        {
            DropColumn("dbo.AlarmChannel", "State");
        }
        
        public override void Down()
        {
            AddColumn("dbo.AlarmChannel", "State", c => c.Boolean(nullable: false));
        }
    }
}
