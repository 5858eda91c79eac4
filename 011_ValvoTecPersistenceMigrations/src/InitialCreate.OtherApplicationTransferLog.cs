/*
 * Creates the Sim_MasterMigraion_Tran table when the migration is applied and drops it when it is
 * reverted. The table has an identity Id primary key, company and branch ownership columns, audit
 * user and date fields, and pointers to a referenced table and row with an optional sub-table and
 * sub-row. It also holds source and destination module descriptors and log status fields. Later
 * migrations in this folder add three columns to this table and finally drop it.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;

    public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Builds the whole table in one CreateTable call. Columns declared without nullable:
        /// false, such as BranchId, Code and the Ref* fields, accept NULL, and each maxLength caps
        /// stored length, for example 36 for GuId and 4000 for the free-text fields.
        /// </summary>
        public override void Up()
        {
            // The anonymous type's property names become the column names, and PrimaryKey makes Id
            // alone the key.
            CreateTable(
                    "Sim_MasterMigraion_Tran",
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
                            IsMigrated = c.Int(nullable: false),
                            RecTimeStamp = c.Long(nullable: false, identity: true),
                        })
                .PrimaryKey(t => t.Id);
        }

        /// <summary>
        /// Reverses Up by dropping the whole table, which discards every row stored in it.
        /// </summary>
        public override void Down()
        {
            DropTable("Sim_MasterMigraion_Tran");
        }
    }
}
