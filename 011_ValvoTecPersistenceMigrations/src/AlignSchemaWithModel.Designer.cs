namespace ValvoTec.Persistence.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class AlignSchemaWithModel : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AlignSchemaWithModel));
        
        string IMigrationMetadata.Id
        {
            get { return "202612131307401_AlignSchemaWithModel"; }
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
