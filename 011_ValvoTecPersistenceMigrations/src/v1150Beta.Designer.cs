namespace ValvoTec.Persistence.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class v1150Beta : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1150Beta));
        
        string IMigrationMetadata.Id
        {
            get { return "201812071602549_v1150Beta"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
