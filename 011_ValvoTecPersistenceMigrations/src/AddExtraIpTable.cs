namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Linq;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class AddExtraIpTable : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddExtraIpTable));
        
        string IMigrationMetadata.Id
        {
            get { return "202207151456330_v1215"; }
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
            CreateTable(
                "dbo.ExtraIp",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        DeviceId = c.Long(nullable: false),
                        IpAddress = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Device", t => t.DeviceId, cascadeDelete: true)
                .Index(t => t.DeviceId, unique: true, name: "UniqueDeviceChannel");
            
            AddColumn("dbo.Device", "MainIPAddress", c => c.String(maxLength: 4000));
            AddColumn("dbo.Device", "DomainAddress", c => c.String(maxLength: 4000));
            AddColumn("dbo.Device", "IsMainIPEnabled", c => c.Boolean(nullable: false));
            AddColumn("dbo.Device", "IsDomainEnabled", c => c.Boolean(nullable: false));
            AddColumn("dbo.Device", "IsAlternativeIPEnabled", c => c.Boolean(nullable: false));
            AddColumn("dbo.Device", "IsCallazoCloudEnabled", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.ExtraIp", "DeviceId", "dbo.Device");
            DropIndex("dbo.ExtraIp", "UniqueDeviceChannel");
            DropColumn("dbo.Device", "IsCallazoCloudEnabled");
            DropColumn("dbo.Device", "IsAlternativeIPEnabled");
            DropColumn("dbo.Device", "IsDomainEnabled");
            DropColumn("dbo.Device", "IsMainIPEnabled");
            DropColumn("dbo.Device", "DomainAddress");
            DropColumn("dbo.Device", "MainIPAddress");
            DropTable("dbo.ExtraIp");
        }
    }
}
