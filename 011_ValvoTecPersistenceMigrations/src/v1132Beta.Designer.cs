namespace ValvoTec.Persistence.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class v1132Beta : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1132Beta));
        
        string IMigrationMetadata.Id {
            get { return "201807262241448_v1132Beta"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
