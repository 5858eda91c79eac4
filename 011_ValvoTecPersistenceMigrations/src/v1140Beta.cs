namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class v1140Beta : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1140Beta));

        string IMigrationMetadata.Id
        {
            get { return "201809271306188_v1140Beta"; }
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
            AddColumn("dbo.Device", "HasMultibox", c => c.Boolean(nullable: false, defaultValue: true));

            Sql($"UPDATE UserGroup SET UserGroup.SystemPermissions = {(1 << 16) - 1} WHERE UserGroup.Id = 1;");
            Sql($"UPDATE \"User\" SET \"User\".SystemPermissions = {(1 << 16) - 1} WHERE \"User\".Id = 1;");
        }
        
        public override void Down()
        {
            DropColumn("dbo.Device", "HasMultibox");
            
            Sql($"UPDATE UserGroup SET UserGroup.SystemPermissions = {(1 << 16) - 1} WHERE UserGroup.Id = 1;");
            Sql($"UPDATE \"User\" SET \"User\".SystemPermissions = {(1 << 16) - 1} WHERE \"User\".Id = 1;");
        }
    }
}
