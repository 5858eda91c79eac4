/*
 * Adds the LogMessage text column and the ExportCount and ImportCount integer counters to
 * Sim_MasterMigraion_Tran, and removes them again on rollback.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class _20230321 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Sim_MasterMigraion_Tran", "LogMessage", c => c.String(maxLength: 4000));
            AddColumn("dbo.Sim_MasterMigraion_Tran", "ExportCount", c => c.Int(nullable: false));
            AddColumn("dbo.Sim_MasterMigraion_Tran", "ImportCount", c => c.Int(nullable: false));
        }
        
        /// <summary>
        /// Drops the columns in the reverse order of Up.
        /// </summary>
        public override void Down()
        {
            DropColumn("dbo.Sim_MasterMigraion_Tran", "ImportCount");
            DropColumn("dbo.Sim_MasterMigraion_Tran", "ExportCount");
            DropColumn("dbo.Sim_MasterMigraion_Tran", "LogMessage");
        }
    }
}
