namespace ValvoTec.Persistence.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class v1187 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1187));
        
        string IMigrationMetadata.Id
        {
            get { return "201911201457419_v1187"; }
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
            AddColumn("dbo.BaseAction", "PositionInMultibox", c => c.Int(defaultValue: 0));
            AddColumn("dbo.Video", "StreamType", c => c.Int(defaultValue: 0));
            Sql("UPDATE \"BaseAction\" SET \"BaseAction\".PositionInMultibox = ((\"BaseAction\".MultiboxCommandNumber % 6) + 1)");
        }
        
        public override void Down()
        {
            DropColumn("dbo.Video", "StreamType");
            DropColumn("dbo.BaseAction", "PositionInMultibox");
        }
    }
}
