/*
 * Creates a CameraGridSetup table tied to Channel, adds an isFullscreen flag to WindowSetup, then
 * adds two binary columns to Device through raw SQL guarded by existence checks. The builder calls
 * only queue schema operations, while the raw SQL runs at once on its own DatabaseContext. Down
 * removes all of it.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using System.Text;

    public partial class v1194Beta : DbMigration
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public override void Up()
        {
            logger.Debug("Starting creating CameraGridSetup table.");
            // ChannelId is required and is both indexed and bound by foreign key to Channel;
            // WindowSetup_Id is a nullable long with no key here.
            CreateTable(
                   "dbo.CameraGridSetup",
                   c => new
                   {
                       Id = c.Long(nullable: false, identity: true),
                       isCamera = c.Boolean(nullable: false),
                       ChannelId = c.Long(nullable: false),
                       DateCreated = c.String(maxLength: 4000),
                       DateModified = c.String(maxLength: 4000),
                       isVisible = c.Boolean(nullable: false),
                       gridData = c.String(maxLength: 4000),
                       WindowSetup_Id = c.Long(),
                   })
                   .PrimaryKey(t => t.Id)
                   .ForeignKey("dbo.Channel", t => t.ChannelId)
                   .Index(t => t.ChannelId);
            logger.Debug("Adding column to WindowSetup table.");
            AddColumn("dbo.WindowSetup", "isFullscreen", c => c.Boolean(nullable: false));
            
            using (var db = new DatabaseContext())
            {
                logger.Debug("Adding column to Device table.");
                // Any() is true when INFORMATION_SCHEMA lists the column, so the ALTER runs only
                // where it is missing and the step can run again on a database that already has
                // it.
                var query = $"SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Device' AND COLUMN_NAME = 'StoredEncryptedPassword'";
                var result = db.Database.SqlQuery<string>(query).Any();
                if (!result)
                {
                    // NOT NULL with DEFAULT 0 gives rows already in Device a value.
                    const string k2 = "ALTER TABLE \"Device\" ADD StoredEncryptedPassword VARBINARY(1000) NOT NULL DEFAULT 0";
                    db.Database.ExecuteSqlCommand(k2);
                }

                var query2 = $"SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Device' AND COLUMN_NAME = 'Salt'";
                var result2 = db.Database.SqlQuery<string>(query2).Any();
                if (!result2)
                {
                    const string k2 = "ALTER TABLE \"Device\" ADD Salt BINARY(10) NOT NULL DEFAULT 0";
                    db.Database.ExecuteSqlCommand(k2);
                }
            
                db.SaveChanges();
                logger.Debug("Finished migration.");
            }
        }
        
        private string PrintByteArray(byte[] bytes)
        {
            // Builds a C# array literal from the bytes, e.g. {1, 2} gives "new byte[] { 1, 2, }".
            var sb = new StringBuilder("new byte[] { ");
            foreach (var b in bytes)
            {
                sb.Append($"{b}, ");
            }

            sb.Append("}");
            return sb.ToString();
        }        
        
        public override void Down()
        {
            // The foreign key is dropped before its index, and the CameraGridSetup table goes
            // last.
            DropColumn("dbo.Device", "Salt");
            DropColumn("dbo.Device", "StoredEncryptedPassword");
            DropForeignKey("dbo.CameraGridSetup", "ChannelId", "dbo.Channel");
            DropIndex("dbo.CameraGridSetup", new[] { "ChannelId" });
            DropColumn("dbo.WindowSetup", "isFullscreen");
            DropTable("dbo.CameraGridSetup");
        }
    }
}
