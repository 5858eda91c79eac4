namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class v1155Beta : DbMigration
    {
        public override void Up()
        {
            DropForeignKey("dbo.AlarmLog", "AlarmId", "dbo.Alarm");
            DropIndex("dbo.AlarmLog", new[] { "AlarmId" });
            CreateTable(
                "dbo.FaceDetectionEvent",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ChannelId = c.Long(nullable: false),
                        TicksOfStart = c.DateTime(nullable: false),
                        TicksOfEnd = c.DateTime(nullable: false),
                        IdOfVisibleLightPicture = c.String(maxLength: 4000),
                        EventType = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Channel", t => t.ChannelId, cascadeDelete: true)
                .Index(t => t.ChannelId);
            
            AddColumn("dbo.BaseAction", "IsMultibox", c => c.Boolean());
            AddColumn("dbo.BaseAction", "MultiboxCommandNumber", c => c.Int());
            AddColumn("dbo.BaseAction", "SoundPath", c => c.String(maxLength: 4000));
            AddColumn("dbo.AlarmLog", "AlarmName", c => c.String(maxLength: 4000));
            AddColumn("dbo.AlarmLog", "AlarmType", c => c.Int(nullable: false));
            AddColumn("dbo.Device", "Manufacturer", c => c.Int(nullable: false));
            AddColumn("dbo.AlarmChannel", "MultiboxCommandNumber", c => c.Int(nullable: false));
            AddColumn("dbo.AlarmChannel", "IsMultibox", c => c.Boolean(nullable: false));
            AddColumn("dbo.AlarmChannel", "Multibox", c => c.Int(nullable: false));
            AddColumn("dbo.AlarmChannel", "PositionInMultibox", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.FaceDetectionEvent", "ChannelId", "dbo.Channel");
            DropIndex("dbo.FaceDetectionEvent", new[] { "ChannelId" });
            DropColumn("dbo.AlarmChannel", "PositionInMultibox");
            DropColumn("dbo.AlarmChannel", "Multibox");
            DropColumn("dbo.AlarmChannel", "IsMultibox");
            DropColumn("dbo.AlarmChannel", "MultiboxCommandNumber");
            DropColumn("dbo.Device", "Manufacturer");
            DropColumn("dbo.AlarmLog", "AlarmType");
            DropColumn("dbo.AlarmLog", "AlarmName");
            DropColumn("dbo.BaseAction", "SoundPath");
            DropColumn("dbo.BaseAction", "MultiboxCommandNumber");
            DropColumn("dbo.BaseAction", "IsMultibox");
            DropTable("dbo.FaceDetectionEvent");
            CreateIndex("dbo.AlarmLog", "AlarmId");
            AddForeignKey("dbo.AlarmLog", "AlarmId", "dbo.Alarm", "Id", cascadeDelete: true);
        }
    }
}
