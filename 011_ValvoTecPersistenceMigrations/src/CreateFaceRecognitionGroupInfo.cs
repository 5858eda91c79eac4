/*
 * Adds a FaceRecognitionGroupInfo table and links Alarm and Channel rows to it through new
 * nullable long columns, each indexed and given a foreign key; Down undoes this in reverse order.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class CreateFaceRecognitionGroupInfo : DbMigration
    {
        public override void Up()
        {
            // Id is an identity key; Enable is a required int, and the three text columns are
            // optional and capped at 4000 characters.
            CreateTable(
                "dbo.FaceRecognitionGroupInfo",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(maxLength: 4000),
                        Description = c.String(maxLength: 4000),
                        Data = c.String(maxLength: 4000),
                        Enable = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Nullable, so existing Alarm and Channel rows get null instead of needing a group.
            AddColumn("dbo.Alarm", "FaceDictionary_Id", c => c.Long());
            AddColumn("dbo.Channel", "FaceRecognitionGroupInfo_Id", c => c.Long());
            CreateIndex("dbo.Alarm", "FaceDictionary_Id");
            CreateIndex("dbo.Channel", "FaceRecognitionGroupInfo_Id");
            AddForeignKey("dbo.Channel", "FaceRecognitionGroupInfo_Id", "dbo.FaceRecognitionGroupInfo", "Id");
            AddForeignKey("dbo.Alarm", "FaceDictionary_Id", "dbo.FaceRecognitionGroupInfo", "Id");
        }
        
        public override void Down()
        {
            // Foreign keys go first and the table last, since it cannot be dropped while still
            // referenced.
            DropForeignKey("dbo.Alarm", "FaceDictionary_Id", "dbo.FaceRecognitionGroupInfo");
            DropForeignKey("dbo.Channel", "FaceRecognitionGroupInfo_Id", "dbo.FaceRecognitionGroupInfo");
            DropIndex("dbo.Channel", new[] { "FaceRecognitionGroupInfo_Id" });
            DropIndex("dbo.Alarm", new[] { "FaceDictionary_Id" });
            DropColumn("dbo.Channel", "FaceRecognitionGroupInfo_Id");
            DropColumn("dbo.Alarm", "FaceDictionary_Id");
            DropTable("dbo.FaceRecognitionGroupInfo");
        }
    }
}
