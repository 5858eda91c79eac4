namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class AddAlarmChannelOutput : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddAlarmChannelOutput));
        
        string IMigrationMetadata.Id
        {
            get { return "202304041942469_v1222"; }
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
            AddColumn("dbo.AlarmChannel", "OutputType", c => c.Int(nullable: false, defaultValue: 1));
            AddColumn("dbo.AlarmChannel", "ButtonTime", c => c.Int(nullable: false, defaultValue: 0));
            AddColumn("dbo.AlarmChannel", "IsOutput", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.AlarmChannel", "IsOutput");
            DropColumn("dbo.AlarmChannel", "ButtonTime");
            DropColumn("dbo.AlarmChannel", "OutputType");
        }
    }
}
