namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class v1141Beta : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1141Beta));

        string IMigrationMetadata.Id
        {
            get
            {
                return "201810241432592_v1141Beta";
            }
        }

        string IMigrationMetadata.Source
        {
            get
            {
                return null;
            }
        }

        string IMigrationMetadata.Target
        {
            get
            {
                return this.Resources.GetString("Target");
            }
        }

        public override void Up()
        {
            CreateTable(
                "dbo.InstallationReport",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    DataReceived = c.String(maxLength: 4000),
                    DTEvent = c.DateTime(nullable: false),
                    IsConsumed = c.Boolean(nullable: false),
                })
                .PrimaryKey(t => t.Id);

            AddColumn("dbo.WindowSetup", "IsLPRChannelOpened", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("dbo.WindowSetup", "LPRChannel_Id", c => c.Long(nullable: true, identity: false));
            AddColumn("dbo.SystemSettings", "IsStoreLogDaysOption", c => c.Boolean(nullable: false, defaultValue: true));
            AddColumn("dbo.SystemSettings", "SelectedStoreLogRecordsOption", c => c.Int(nullable: false, defaultValue: 40000));
            AddColumn("dbo.SystemSettings", "IsStoreAlarmLogDaysOption", c => c.Boolean(nullable: false, defaultValue: true));
            AddColumn("dbo.SystemSettings", "SelectedStoreAlarmLogRecordsOption", c => c.Int(nullable: false, defaultValue: 40000));
            AddColumn("dbo.SystemSettings", "SelectedStoreLPRLogRecordsOption", c => c.Int(nullable: false, defaultValue: 40000));
            AddColumn("dbo.SystemSettings", "IsStoreLPRLogDaysOption", c => c.Boolean(nullable: false, defaultValue: true));
            CreateIndex("dbo.WindowSetup", "LPRChannel_Id");
            AddForeignKey("dbo.WindowSetup", "LPRChannel_Id", "dbo.Channel", "Id", cascadeDelete: false);
            DropColumn("dbo.Device", "HasMultibox");
            Sql(@"UPDATE ""SystemSettings"" SET ""SystemSettings"".VisualizationTimeout = 300 WHERE ""SystemSettings"".Id = 1");
        }

        public override void Down()
        {
            AddColumn("dbo.Device", "HasMultibox", c => c.Boolean(nullable: false));
            DropForeignKey("dbo.WindowSetup", "LPRChannel_Id", "dbo.Channel");
            DropIndex("dbo.WindowSetup", new[] { "LPRChannel_Id" });
            DropColumn("dbo.SystemSettings", "IsStoreLPRLogDaysOption");
            DropColumn("dbo.SystemSettings", "SelectedStoreLPRLogRecordsOption");
            DropColumn("dbo.SystemSettings", "SelectedStoreAlarmLogRecordsOption");
            DropColumn("dbo.SystemSettings", "IsStoreAlarmLogDaysOption");
            DropColumn("dbo.SystemSettings", "SelectedStoreLogRecordsOption");
            DropColumn("dbo.SystemSettings", "IsStoreLogDaysOption");
            DropColumn("dbo.WindowSetup", "LPRChannel_Id");
            DropColumn("dbo.WindowSetup", "IsLPRChannelOpened");
            DropTable("dbo.InstallationReport");
            Sql(@"UPDATE ""SystemSettings"" SET ""SystemSettings"".VisualizationTimeout = 60 WHERE ""SystemSettings"".Id = 1");
        }
    }
}
