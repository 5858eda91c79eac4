namespace ValvoTec.Persistence.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class SN10891ShortcutButtonsNewsAddSearch : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(SN10891ShortcutButtonsNewsAddSearch));
        
        string IMigrationMetadata.Id
        {
            get { return "202405141419186_SN10891ShortcutButtonsNewsAddSearch"; }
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
