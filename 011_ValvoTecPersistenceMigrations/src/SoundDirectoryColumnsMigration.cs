namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class SoundDirectoryColumnsMigration : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(SoundDirectoryColumnsMigration));

        string IMigrationMetadata.Id
        {
            get { return "202010200350571_v1192"; }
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
            AddColumn("dbo.SystemSettings", "IVSDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "FaceRecognitionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "FaceRecognizedSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "FaceUnrecognizedSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "LPRSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "LPRAuthorizedSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "LPRUnauthorizedSoundDirectory", c => c.String(maxLength: 4000));
            DropColumn("dbo.SystemSettings", "AuthorizedPlateSoundDirectory");
            DropColumn("dbo.SystemSettings", "RecognizedPlateSoundDirectory");
            DropColumn("dbo.SystemSettings", "RejectedPlateSoundDirectory");
            DropColumn("dbo.SystemSettings", "CrowdSoundDirectory");
            DropColumn("dbo.SystemSettings", "CrowdDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "UnrecognizedFaceSoundDirectory");
            DropColumn("dbo.SystemSettings", "RecognizedFaceSoundDirectory");
            DropColumn("dbo.SystemSettings", "HumansAndVehiclesDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "PersonDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "FacialRecognitionSoundDirectory");
            DropColumn("dbo.SystemSettings", "MotorVehicleDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "NonMotorVehicleDetectionSoundDirectory");

            Sql("UPDATE \"SystemSettings\" set \"IVSDirectory\" = (\"PhotoDirectory\") + '\\IVS'");

            var soundDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), "Sound");

            var faceRecognitionSoundDirectory = System.IO.Path.Combine(
            soundDirectory,
                "Pessoa-detectada.wav");
            Sql($"UPDATE \"SystemSettings\" SET \"SystemSettings\".FaceRecognitionSoundDirectory = '{EscapeSqlLiteral(faceRecognitionSoundDirectory)}' WHERE \"SystemSettings\".Id = 1");

            var faceRecognizedSoundDirectory = System.IO.Path.Combine(
            soundDirectory,
                "Face-reconhecida.wav");
            Sql($"UPDATE \"SystemSettings\" SET \"SystemSettings\".FaceRecognizedSoundDirectory = '{EscapeSqlLiteral(faceRecognizedSoundDirectory)}' WHERE \"SystemSettings\".Id = 1");

            var faceUnrecognizedSoundDirectory = System.IO.Path.Combine(
            soundDirectory,
                "Face-nao-reconhecida.wav");
            Sql($"UPDATE \"SystemSettings\" SET \"SystemSettings\".FaceUnrecognizedSoundDirectory = '{EscapeSqlLiteral(faceUnrecognizedSoundDirectory)}' WHERE \"SystemSettings\".Id = 1");

            var lPRSoundDirectory = System.IO.Path.Combine(
            soundDirectory,
                "Placa-reconhecida.wav");
            Sql($"UPDATE \"SystemSettings\" SET \"SystemSettings\".LPRSoundDirectory = '{EscapeSqlLiteral(lPRSoundDirectory)}' WHERE \"SystemSettings\".Id = 1");

            var lPRAuthorizedSoundDirectory = System.IO.Path.Combine(
            soundDirectory,
                "Placa-autorizada.wav");
            Sql($"UPDATE \"SystemSettings\" SET \"SystemSettings\".LPRAuthorizedSoundDirectory = '{EscapeSqlLiteral(lPRAuthorizedSoundDirectory)}' WHERE \"SystemSettings\".Id = 1");

            var lPRUnauthorizedSoundDirectory = System.IO.Path.Combine(
            soundDirectory,
                "Placa-rejeitada.wav");
            Sql($"UPDATE \"SystemSettings\" SET \"SystemSettings\".LPRUnauthorizedSoundDirectory = '{EscapeSqlLiteral(lPRUnauthorizedSoundDirectory)}' WHERE \"SystemSettings\".Id = 1");
        }
        
        public override void Down()
        {
            Sql("UPDATE \"Devices\" SET \"Devices\".Type = '1' WHERE \"Devices\".Type = 5");
            Sql("UPDATE \"Devices\" SET \"Devices\".Type = '1' WHERE \"Devices\".Type = 6");

            AddColumn("dbo.SystemSettings", "NonMotorVehicleDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "MotorVehicleDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "FacialRecognitionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "PersonDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "HumansAndVehiclesDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "RecognizedFaceSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "UnrecognizedFaceSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "CrowdDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "CrowdSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "RejectedPlateSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "RecognizedPlateSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "AuthorizedPlateSoundDirectory", c => c.String(maxLength: 4000));
            DropColumn("dbo.SystemSettings", "LPRUnauthorizedSoundDirectory");
            DropColumn("dbo.SystemSettings", "LPRAuthorizedSoundDirectory");
            DropColumn("dbo.SystemSettings", "LPRSoundDirectory");
            DropColumn("dbo.SystemSettings", "FaceUnrecognizedSoundDirectory");
            DropColumn("dbo.SystemSettings", "FaceRecognizedSoundDirectory");
            DropColumn("dbo.SystemSettings", "FaceRecognitionSoundDirectory");
            DropColumn("dbo.SystemSettings", "IVSDirectory");
        }

        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
    }
}
