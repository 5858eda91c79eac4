/*
 * Removes the Sim_MasterMigraion_Tran table on upgrade and rebuilds it on rollback. The rebuilt
 * definition combines the columns of the initial CreateTable with LogMessage, ExportCount and
 * ImportCount from the 20230321 migration. Rolling back therefore leaves the table in the shape it
 * had before this step.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class _20240402 : DbMigration
    {
        /// <summary>
        /// Dropping the table deletes all of its rows, and nothing here copies them elsewhere
        /// first.
        /// </summary>
        public override void Up()
        {
            DropTable("dbo.Sim_MasterMigraion_Tran");
        }
        
        /// <summary>
        /// Restores structure only. The table comes back empty with Id as an identity primary key,
        /// and any data removed by Up is not recovered.
        /// </summary>
        public override void Down()
        {
            // Every non-null integer column, such as Status, Source, Destination, LogStatus,
            // IsMigrated and the two counts, needs a value on each insert. RecTimeStamp is
            // declared here as a plain non-null long rather than an identity column, so inserts
            // after a rollback must supply it.
            CreateTable(
                "dbo.Sim_MasterMigraion_Tran",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        CompanyId = c.Long(nullable: false),
                        BranchId = c.Long(),
                        Code = c.String(maxLength: 128),
                        GuId = c.String(nullable: false, maxLength: 36),
                        Description = c.String(maxLength: 8000),
                        SequenceNo = c.String(nullable: false, maxLength: 128),
                        Status = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        CreatedByUserInfoId = c.Long(),
                        CreatedDate = c.DateTime(nullable: false),
                        ModifiedByUserInfoId = c.Long(),
                        LastModifiedDate = c.DateTime(nullable: false),
                        RefOutBoundProcessId = c.Long(nullable: false),
                        ReferenceNo = c.String(maxLength: 4000),
                        ExternalReferenceNo = c.String(maxLength: 4000),
                        Remarks = c.String(maxLength: 4000),
                        RefTable = c.String(maxLength: 4000),
                        RefId = c.Long(),
                        RefSubTable = c.String(maxLength: 4000),
                        RefSubId = c.Long(),
                        SourceModule = c.String(maxLength: 4000),
                        Source = c.Int(nullable: false),
                        DestinationModule = c.String(maxLength: 4000),
                        Destination = c.Int(nullable: false),
                        LogStatus = c.Int(nullable: false),
                        LogDescription = c.String(maxLength: 4000),
                        LogMessage = c.String(maxLength: 4000),
                        IsMigrated = c.Int(nullable: false),
                        ExportCount = c.Int(nullable: false),
                        ImportCount = c.Int(nullable: false),
                        RecTimeStamp = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
    }
}
