namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class v1133Beta : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1133Beta));

        string IMigrationMetadata.Id
        {
            get { return "201807262313020_v1133Beta"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            DropForeignKey("dbo.Alarm", "Device_Id", "dbo.Device");
            DropIndex("dbo.Alarm", new[] { "Device_Id" });
            AddColumn("dbo.Video", "IsLocalMedia", c => c.Boolean(nullable: false));
            AddColumn("dbo.Video", "AlarmType", c => c.Int());
            AddColumn("dbo.LayoutChannelIndex", "FisheyeType", c => c.Int(nullable: false));
            AddColumn("dbo.LayoutChannelIndex", "FisheyeVisualization", c => c.Int(nullable: false));
            AddColumn("dbo.LPREvent", "DownloadStatus", c => c.Int(nullable: false));
            DropColumn("dbo.Alarm", "Device_Id");

            Sql(@"UPDATE Video SET Video.Type = 1, Video.IsLocalMedia = 1 WHERE Video.Type = 0;");
        }
        
        public override void Down()
        {
            AddColumn("dbo.Alarm", "Device_Id", c => c.Long());
            DropColumn("dbo.LPREvent", "DownloadStatus");
            DropColumn("dbo.LayoutChannelIndex", "FisheyeVisualization");
            DropColumn("dbo.LayoutChannelIndex", "FisheyeType");
            DropColumn("dbo.Video", "AlarmType");
            DropColumn("dbo.Video", "IsLocalMedia");
            CreateIndex("dbo.Alarm", "Device_Id");
            AddForeignKey("dbo.Alarm", "Device_Id", "dbo.Device", "Id");
        }
    }
}
