namespace ValvoTec.Persistence.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class v1171Beta : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1171Beta));
        
        string IMigrationMetadata.Id
        {
            get { return "201904121618348_v1171Beta"; }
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
            DropForeignKey("dbo.LayoutComposition", "LPRChannel_Id", "dbo.LPRChannel");
            DropIndex("dbo.LayoutComposition", new[] { "LPRChannel_Id" });
            DropColumn("dbo.LayoutComposition", "LPRChannel_Id");
            AddColumn("dbo.LPRChannel", "SecondaryChannelsId", c => c.Long(defaultValue: 0L));
            CreateIndex("dbo.LPRChannel", "SecondaryChannelsId");
        }
        
        public override void Down()
        {
            DropIndex("dbo.LPRChannel", new[] { "SecondaryChannelsId" });
            DropColumn("dbo.LPRChannel", "SecondaryChannelsId");
            AddColumn("dbo.LayoutComposition", "LPRChannel_Id", c => c.Long());
            CreateIndex("dbo.LayoutComposition", "LPRChannel_Id");
            AddForeignKey("dbo.LayoutComposition", "LPRChannel_Id", "dbo.LPRChannel", "Id");
        }
    }
}
