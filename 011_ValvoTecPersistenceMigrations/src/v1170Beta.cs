namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class v1170Beta : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1170Beta));
        
        string IMigrationMetadata.Id
        {
            get { return "201904021510417_v1170Beta"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return Resources.GetString("Source"); }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            DropColumn("dbo.AlarmChannel", "Name");
            AddColumn("dbo.AlarmChannel", "Name", c => c.String());
            DropColumn("dbo.SystemSettings", "IsIVSLineDrawingEnabled");
            AddColumn("dbo.SystemSettings", "IsIVSLineDrawingEnabled", c => c.Boolean(nullable: false, defaultValue: false));
            Sql("UPDATE \"User\" SET \"User\".SystemPermissions = " + (65535).ToString() + " WHERE \"User\".Id = 1");
            Sql("UPDATE \"UserGroup\" SET \"UserGroup\".SystemPermissions = " + (65535).ToString() + " WHERE \"UserGroup\".Id = 1");
        }
        
        public override void Down()
        {
            DropColumn("dbo.AlarmChannel", "Name");
            DropColumn("dbo.SystemSettings", "IsIVSLineDrawingEnabled");
        }
    }
}
