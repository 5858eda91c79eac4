/*
 * Upgrades the schema with two LPR tables, an AlarmLog flag and several SystemSettings columns,
 * but only when no LPRChannel table exists yet. ExistsLPRChannel decides this by opening its own
 * DbContext on DatabaseContext.sdf in the app domain's DataDirectory and counting matching
 * INFORMATION_SCHEMA rows. Up then writes SystemPermissions for user group 1 and user 1 whether or
 * not the schema block ran. Down undoes the schema changes only when the table is present, and
 * leaves the permission values as they are.
 */
namespace ValvoTec.Persistence.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using System.IO;
    using System.Data.Entity;

    public sealed partial class v1132Beta : DbMigration {
        public override void Up() 
        {
            // The whole block hangs on this single check, so running Up against a database that
            // already has LPRChannel skips every table and column change below.
            if (!ExistsLPRChannel())
            {
                CreateTable(
                    "dbo.LPRChannel",
                    c => new {
                        Id = c.Long(nullable: false, identity: true),
                        ChannelId = c.Long(nullable: false),
                    })
                    .PrimaryKey(t => t.Id)
                    .ForeignKey("dbo.Channel", t => t.ChannelId, cascadeDelete: true)
                    .Index(t => t.ChannelId, unique: true);

                CreateTable(
                    "dbo.LPREvent",
                    c => new {
                        Id = c.Long(nullable: false, identity: true),
                        ChannelId = c.Long(nullable: false),
                        Latitude = c.String(maxLength: 4000),
                        Longitude = c.String(maxLength: 4000),
                        ObtainedDateTime = c.DateTime(nullable: false),
                        LicensePlateNumber = c.String(maxLength: 4000),
                        IsWhiteList = c.Boolean(nullable: false),
                    })
                    .PrimaryKey(t => t.Id)
                    .ForeignKey("dbo.Channel", t => t.ChannelId, cascadeDelete: true)
                    .Index(t => t.ChannelId);

                AddColumn("dbo.AlarmLog", "KeepLog", c => c.Boolean(nullable: false));
                AddColumn("dbo.SystemSettings", "ShowCpuRamUsage", c => c.Boolean(nullable: false));
                AddColumn("dbo.SystemSettings", "SelectedVisualizationAspectRatio", c => c.Int(nullable: false));
                AddColumn("dbo.SystemSettings", "SelectedReproductionAspectRatio", c => c.Int(nullable: false));
                AddColumn("dbo.SystemSettings", "SelectedStoreAlarmLogDaysOption", c => c.Int(nullable: false));
                AddColumn("dbo.SystemSettings", "SelectedStoreLPRLogDaysOption", c => c.Int(nullable: false));
                AddColumn("dbo.SystemSettings", "SelectedDecodeType", c => c.Int(nullable: false));
                AddColumn("dbo.SystemSettings", "SelectedRenderType", c => c.Int(nullable: false));
                AddColumn("dbo.SystemSettings", "IsBetaTestEnabled", c => c.Boolean(nullable: false));

                // SelectedAspectRatio is dropped after the two new aspect-ratio columns are added,
                // and its values are not copied into them.
                DropColumn("dbo.SystemSettings", "SelectedAspectRatio");
            }
            // The interpolation puts the number into the SQL text as a literal. Being outside the
            // guard, both updates run on every Up.
            Sql($"UPDATE UserGroup SET UserGroup.SystemPermissions = {65535} WHERE UserGroup.Id = 1;");
            // User is wrapped in double quotes because USER is a reserved word in SQL.
            Sql($"UPDATE \"User\" SET \"User\".SystemPermissions = {65535} WHERE \"User\".Id = 1;");
        }

        public override void Down()
        {
            if (ExistsLPRChannel())
            {
                // Foreign keys and indexes are dropped before the two tables, and the tables are
                // dropped last, so that no constraint still refers to a table as it is removed.
                AddColumn("dbo.SystemSettings", "SelectedAspectRatio", c => c.Int(nullable: false));
                DropForeignKey("dbo.LPREvent", "ChannelId", "dbo.Channel");
                DropForeignKey("dbo.LPRChannel", "ChannelId", "dbo.Channel");
                DropIndex("dbo.LPREvent", new[] { "ChannelId" });
                DropIndex("dbo.LPRChannel", new[] { "ChannelId" });
                DropColumn("dbo.SystemSettings", "IsBetaTestEnabled");
                DropColumn("dbo.SystemSettings", "SelectedRenderType");
                DropColumn("dbo.SystemSettings", "SelectedDecodeType");
                DropColumn("dbo.SystemSettings", "SelectedStoreLPRLogDaysOption");
                DropColumn("dbo.SystemSettings", "SelectedStoreAlarmLogDaysOption");
                DropColumn("dbo.SystemSettings", "SelectedReproductionAspectRatio");
                DropColumn("dbo.SystemSettings", "SelectedVisualizationAspectRatio");
                DropColumn("dbo.SystemSettings", "ShowCpuRamUsage");
                DropColumn("dbo.AlarmLog", "KeepLog");
                DropTable("dbo.LPREvent");
                DropTable("dbo.LPRChannel");
            }
        }

        private static bool ExistsLPRChannel()
        {
            // A null DataDirectory entry makes ToString throw here, so Up and Down both fail
            // before any schema change.
            using (DbContext context = new DbContext(Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), "DatabaseContext.sdf")))
            {
                var lp = context.Database.SqlQuery<int>(string.Concat("SELECT COUNT(TABLE_NAME) ",
                    "FROM INFORMATION_SCHEMA.TABLES ",
                    "WHERE TABLE_NAME = 'LPRChannel'"));

                // COUNT always returns one row, so Any only guards an empty result. The deferred
                // query is executed again by First, and the method returns true only for a count
                // above zero.
                return lp.Any() && lp.First() > 0;
            }
        }
    }
}
