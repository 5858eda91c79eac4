namespace ValvoTec.Persistence.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class ExtraIpDeviceIndexNotUnique : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ExtraIpDeviceIndexNotUnique));
        
        string IMigrationMetadata.Id
        {
            get { return "202612151100000_ExtraIpDeviceIndexNotUnique"; }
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
