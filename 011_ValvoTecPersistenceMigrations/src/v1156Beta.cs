namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class v1156Beta : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1156Beta));
        
        string IMigrationMetadata.Id
        {
            get { return "201903082135505_v1156Beta"; }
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
            DropColumn("dbo.BaseAction", "IsMultibox");
            AddColumn("dbo.BaseAction", "IsMultibox", c => c.Boolean(defaultValue: false));
            DropColumn("dbo.BaseAction", "MultiboxCommandNumber");
            AddColumn("dbo.BaseAction", "MultiboxCommandNumber", c => c.Int(defaultValue: -1));
            DropColumn("dbo.AlarmChannel", "MultiboxCommandNumber");
            AddColumn("dbo.AlarmChannel", "MultiboxCommandNumber", c => c.Int(nullable: false, defaultValue: -1));
            DropColumn("dbo.AlarmChannel", "IsMultibox");
            AddColumn("dbo.AlarmChannel", "IsMultibox", c => c.Boolean(nullable: false, defaultValue: false));
            DropColumn("dbo.AlarmChannel", "Multibox");
            AddColumn("dbo.AlarmChannel", "Multibox", c => c.Int(nullable: false, defaultValue: -1));
            DropColumn("dbo.AlarmChannel", "PositionInMultibox");
            AddColumn("dbo.AlarmChannel", "PositionInMultibox", c => c.Int(nullable: false, defaultValue: -1));
        }
        
        public override void Down()
        {
            DropColumn("dbo.AlarmChannel", "PositionInMultibox");
            AddColumn("dbo.AlarmChannel", "PositionInMultibox", c => c.Int(nullable: false));
            DropColumn("dbo.AlarmChannel", "Multibox");
            AddColumn("dbo.AlarmChannel", "Multibox", c => c.Int(nullable: false));
            DropColumn("dbo.AlarmChannel", "IsMultibox");
            AddColumn("dbo.AlarmChannel", "IsMultibox", c => c.Boolean(nullable: false));
            DropColumn("dbo.AlarmChannel", "MultiboxCommandNumber");
            AddColumn("dbo.AlarmChannel", "MultiboxCommandNumber", c => c.Int(nullable: false));
            DropColumn("dbo.BaseAction", "MultiboxCommandNumber");
            AddColumn("dbo.BaseAction", "MultiboxCommandNumber", c => c.Int());
            DropColumn("dbo.BaseAction", "IsMultibox");
            AddColumn("dbo.BaseAction", "IsMultibox", c => c.Boolean());
        }
    }
}
