namespace ValvoTec.Persistence.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class v1200Beta : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1200Beta));
        
        string IMigrationMetadata.Id
        {
            get { return "202112151859277_v1200Beta"; }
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
