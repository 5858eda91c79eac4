namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class v1230Beta : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1230Beta));
        
        string IMigrationMetadata.Id
        {
            get { return "202306092023555_v1230Beta"; }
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
            AddColumn("dbo.LayoutComposition", "LiveEventsEnabled", c => c.Boolean(nullable: false));
            AddColumn("dbo.LayoutComposition", "LiveEventsTypesSelected", c => c.String(maxLength: 4000));
            AddColumn("dbo.WindowSetup", "LiveEventsEnabled", c => c.Boolean(nullable: false));
            AddColumn("dbo.WindowSetup", "LiveEventsTypesSelected", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "IpUtilityPath", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SystemSettings", "IpUtilityPath");
            DropColumn("dbo.WindowSetup", "LiveEventsTypesSelected");
            DropColumn("dbo.WindowSetup", "LiveEventsEnabled");
            DropColumn("dbo.LayoutComposition", "LiveEventsTypesSelected");
            DropColumn("dbo.LayoutComposition", "LiveEventsEnabled");
        }
    }
}
