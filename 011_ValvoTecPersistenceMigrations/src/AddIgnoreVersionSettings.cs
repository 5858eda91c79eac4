namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class AddIgnoreVersionSettings : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddIgnoreVersionSettings));
        
        string IMigrationMetadata.Id
        {
            get { return "202210212008456_v1218"; }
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
            AddColumn("dbo.SystemSettings", "IgnoreVersion", c => c.Boolean(nullable: false));
            AddColumn("dbo.SystemSettings", "IgnoredVersionNum", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.SystemSettings", "IgnoredVersionNum");
            DropColumn("dbo.SystemSettings", "IgnoreVersion");
        }
    }
}
