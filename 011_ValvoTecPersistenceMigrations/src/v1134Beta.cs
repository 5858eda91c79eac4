namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class v1134Beta : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1134Beta));

        string IMigrationMetadata.Id
        {
            get { return "201809040119084_v1134Beta"; }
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
            AddColumn("dbo.SystemSettings", "RequirePassword", c => c.Boolean(nullable: false, defaultValue: true));
            AlterColumn("dbo.Layout", "ColumnSeparatorData", c => c.Long(nullable: false));
            AlterColumn("dbo.Layout", "RowSeparatorData", c => c.Long(nullable: false));

            Sql($"UPDATE UserGroup SET UserGroup.SystemPermissions = {(1 << 16) - 1} WHERE UserGroup.Id = 1;");
            Sql($"UPDATE \"User\" SET \"User\".SystemPermissions = {(1 << 16) - 1} WHERE \"User\".Id = 1;");
        }
        
        public override void Down()
        {
            AlterColumn("dbo.Layout", "RowSeparatorData", c => c.Int(nullable: false));
            AlterColumn("dbo.Layout", "ColumnSeparatorData", c => c.Int(nullable: false));
            DropColumn("dbo.SystemSettings", "RequirePassword");

            Sql($"UPDATE UserGroup SET UserGroup.SystemPermissions = {(1 << 16) - 1} WHERE UserGroup.Id = 1;");
            Sql($"UPDATE \"User\" SET \"User\".SystemPermissions = {(1 << 16) - 1} WHERE \"User\".Id = 1;");
        }
    }
}
