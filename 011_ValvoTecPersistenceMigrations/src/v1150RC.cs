namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class v1150RC : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(v1150RC));
        
        string IMigrationMetadata.Id
        {
            get { return "201811132004107_v1150RC"; }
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
            AddColumn("dbo.LPRChannel", "CreationDate", c => c.DateTime(nullable: false, defaultValue: DateTime.Now));
            AddColumn("dbo.LPREvent", "IsSynchronized", c => c.Boolean(nullable: false, defaultValue: true));
            AddColumn("dbo.LPREvent", "IsSynchronizing", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("dbo.SystemSettings", "LeftDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "TakenAwayDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "FaceDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "CrossLineDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "CrossRegionDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "CameraMovedSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "AudioDetectionSoundDirectory", c => c.String(maxLength: 4000));

            var soundDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), "Sound").Replace("'", "''");
            var leftDetectionSoundDirectory = System.IO.Path.Combine(soundDirectory, "Objeto-abandonado.wav");
            Sql("UPDATE \"SystemSettings\" SET \"SystemSettings\".LeftDetectionSoundDirectory = '" + leftDetectionSoundDirectory + "' WHERE \"SystemSettings\".Id = 1");

            var takenAwayDetectionSoundDirectory = System.IO.Path.Combine(soundDirectory, "Retirada-de-objeto.wav");
            Sql("UPDATE \"SystemSettings\" SET \"SystemSettings\".TakenAwayDetectionSoundDirectory = '" + takenAwayDetectionSoundDirectory + "' WHERE \"SystemSettings\".Id = 1");

            var faceDetectionSoundDirectory = System.IO.Path.Combine(soundDirectory, "Rosto-detectado.wav");
            Sql("UPDATE \"SystemSettings\" SET \"SystemSettings\".FaceDetectionSoundDirectory = '" + faceDetectionSoundDirectory + "' WHERE \"SystemSettings\".Id = 1");

            var crossLineDetectionSoundDirectory = System.IO.Path.Combine(soundDirectory, "Cruzamento-de-linha-detectado.wav");
            Sql("UPDATE \"SystemSettings\" SET \"SystemSettings\".CrossLineDetectionSoundDirectory = '" + crossLineDetectionSoundDirectory + "' WHERE \"SystemSettings\".Id = 1");

            var crossRegionDetectionSoundDirectory = System.IO.Path.Combine(soundDirectory, "Invasao-de-area-detectada.wav");
            Sql("UPDATE \"SystemSettings\" SET \"SystemSettings\".CrossRegionDetectionSoundDirectory = '" + crossRegionDetectionSoundDirectory + "' WHERE \"SystemSettings\".Id = 1");

            var cameraMovedSoundDirectory = System.IO.Path.Combine(soundDirectory, "Reposicionamento-de-camera-detectado.wav");
            Sql("UPDATE \"SystemSettings\" SET \"SystemSettings\".CameraMovedSoundDirectory = '" + cameraMovedSoundDirectory + "' WHERE \"SystemSettings\".Id = 1");

            var audioDetectionSoundDirectory = System.IO.Path.Combine(soundDirectory, "Audio-detectado.wav");
            Sql("UPDATE \"SystemSettings\" SET \"SystemSettings\".AudioDetectionSoundDirectory = '" + audioDetectionSoundDirectory + "' WHERE \"SystemSettings\".Id = 1");

            var systemPermissions = 65535;
            Sql("UPDATE UserGroup SET UserGroup.SystemPermissions = " + systemPermissions + " WHERE UserGroup.Id = 1;");
            Sql("UPDATE \"User\" SET \"User\".SystemPermissions = " + systemPermissions + " WHERE \"User\".Id = 1;");
        }
        
        public override void Down()
        {
            DropColumn("dbo.SystemSettings", "AudioDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "CameraMovedSoundDirectory");
            DropColumn("dbo.SystemSettings", "CrossRegionDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "CrossLineDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "FaceDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "TakenAwayDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "LeftDetectionSoundDirectory");
            DropColumn("dbo.LPREvent", "IsSynchronizing");
            DropColumn("dbo.LPREvent", "IsSynchronized");
            DropColumn("dbo.LPRChannel", "CreationDate");

            var systemPermissions = 65535;
            Sql("UPDATE UserGroup SET UserGroup.SystemPermissions = " + systemPermissions + " WHERE UserGroup.Id = 1;");
            Sql("UPDATE \"User\" SET \"User\".SystemPermissions = " + systemPermissions + " WHERE \"User\".Id = 1;");
        }
    }
}
