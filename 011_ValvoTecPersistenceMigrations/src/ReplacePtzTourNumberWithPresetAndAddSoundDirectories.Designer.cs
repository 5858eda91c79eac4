namespace ValvoTec.Persistence.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class ReplacePtzTourNumberWithPresetAndAddSoundDirectories : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ReplacePtzTourNumberWithPresetAndAddSoundDirectories));
        
        string IMigrationMetadata.Id
        {
            get { return "202003162126434_v11811"; }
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
