/*
 * Switches PtzTourItem from a numeric Number column to a nullable Preset_Id foreign key on
 * dbo.PtzPreset, and adds twelve sound directory string columns to dbo.SystemSettings. Up adds the
 * columns first, then the index and key on Preset_Id, and drops Number last. Down undoes these
 * steps, removing the key and index before the column they cover.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ReplacePtzTourNumberWithPresetAndAddSoundDirectories : DbMigration
    {
        public override void Up()
        {
            // c.Long() without nullable: false makes Preset_Id nullable, so existing tour items
            // get null and need no matching preset.
            AddColumn("dbo.PtzTourItem", "Preset_Id", c => c.Long());
            // Each directory column is an optional string capped at 4000 characters, and all
            // twelve follow this pattern.
            AddColumn("dbo.SystemSettings", "AuthorizedPlateSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "RecognizedPlateSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "RejectedPlateSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "CrowdSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "CrowdDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "UnrecognizedFaceSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "RecognizedFaceSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "HumansAndVehiclesDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "PersonDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "FacialRecognitionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "MotorVehicleDetectionSoundDirectory", c => c.String(maxLength: 4000));
            AddColumn("dbo.SystemSettings", "NonMotorVehicleDetectionSoundDirectory", c => c.String(maxLength: 4000));
            CreateIndex("dbo.PtzTourItem", "Preset_Id");
            AddForeignKey("dbo.PtzTourItem", "Preset_Id", "dbo.PtzPreset", "Id");
            // Number is dropped without its values being copied into Preset_Id, so tour items keep
            // no link to their former numbers.
            DropColumn("dbo.PtzTourItem", "Number");
        }
        
        public override void Down()
        {
            // Number comes back as a non-nullable int, but its former values are not restored.
            AddColumn("dbo.PtzTourItem", "Number", c => c.Int(nullable: false));
            // The foreign key and index must go before Preset_Id itself can be dropped, which
            // happens last.
            DropForeignKey("dbo.PtzTourItem", "Preset_Id", "dbo.PtzPreset");
            DropIndex("dbo.PtzTourItem", new[] { "Preset_Id" });
            DropColumn("dbo.SystemSettings", "NonMotorVehicleDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "MotorVehicleDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "FacialRecognitionSoundDirectory");
            DropColumn("dbo.SystemSettings", "PersonDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "HumansAndVehiclesDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "RecognizedFaceSoundDirectory");
            DropColumn("dbo.SystemSettings", "UnrecognizedFaceSoundDirectory");
            DropColumn("dbo.SystemSettings", "CrowdDetectionSoundDirectory");
            DropColumn("dbo.SystemSettings", "CrowdSoundDirectory");
            DropColumn("dbo.SystemSettings", "RejectedPlateSoundDirectory");
            DropColumn("dbo.SystemSettings", "RecognizedPlateSoundDirectory");
            DropColumn("dbo.SystemSettings", "AuthorizedPlateSoundDirectory");
            DropColumn("dbo.PtzTourItem", "Preset_Id");
        }
    }
}
