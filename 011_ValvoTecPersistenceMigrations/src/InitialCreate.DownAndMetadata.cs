/*
 * Undoes the initial Entity Framework 6 schema and supplies the metadata EF uses to identify this
 * migration. Down removes the schema in three passes: first foreign keys, then indexes, then
 * tables, so no table is dropped while a constraint still points at it. ExistsDevice opens a
 * context on a DatabaseContext.sdf file in the AppDomain's DataDirectory and asks
 * INFORMATION_SCHEMA whether a table named Device exists. The IMigrationMetadata members return
 * the migration id, a null source model and a target model read through the ResourceManager field.
 */
namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.Data.Entity;
    using System.IO;
    using System.Linq;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
    {
        public override void Down()
        {
            // All constraint drops come first, because a table that another table still references
            // through a foreign key cannot be dropped.
            DropForeignKey("dbo.SystemSettings", "SavedUser_Id", "dbo.User");
            DropForeignKey("dbo.Schedule", "LocalRecordingConfiguration_Id", "dbo.LocalRecordingConfiguration");
            // Here the Id column of LocalRecordingConfiguration is itself the foreign key to
            // Channel, so its primary key doubles as the link; the matching index on Id is dropped
            // below.
            DropForeignKey("dbo.LocalRecordingConfiguration", "Id", "dbo.Channel");
            DropForeignKey("dbo.LayoutChannelIndex", "LayoutCompositionId", "dbo.LayoutComposition");
            DropForeignKey("dbo.LayoutComposition", "LayoutPlaylist_Id", "dbo.LayoutPlaylist");
            DropForeignKey("dbo.LayoutPlaylistWindowSetup", "WindowSetup_Id", "dbo.WindowSetup");
            DropForeignKey("dbo.LayoutPlaylistWindowSetup", "LayoutPlaylist_Id", "dbo.LayoutPlaylist");
            DropForeignKey("dbo.WindowSetup", "User_Id", "dbo.User");
            DropForeignKey("dbo.User", "UserGroup_Id", "dbo.UserGroup");
            DropForeignKey("dbo.UserGroupChannelPermissionTemplate", "UserGroup_Id", "dbo.UserGroup");
            DropForeignKey("dbo.UserGroupChannelPermissionTemplate", "Device_Id", "dbo.Device");
            DropForeignKey("dbo.UserGroupChannelPermission", "UserGroup_Id", "dbo.UserGroup");
            DropForeignKey("dbo.UserGroupChannelPermission", "Channel_Id", "dbo.Channel");
            DropForeignKey("dbo.UserChannelPermissionTemplate", "User_Id", "dbo.User");
            DropForeignKey("dbo.UserChannelPermissionTemplate", "Device_Id", "dbo.Device");
            DropForeignKey("dbo.UserChannelPermission", "User_Id", "dbo.User");
            DropForeignKey("dbo.UserChannelPermission", "Channel_Id", "dbo.Channel");
            DropForeignKey("dbo.Layout", "LayoutComposition_Id", "dbo.LayoutComposition");
            DropForeignKey("dbo.BaseAction", "DeviceId", "dbo.Device");
            DropForeignKey("dbo.BaseAction", "AlarmId", "dbo.Alarm");
            DropForeignKey("dbo.Schedule", "Alarm_Id", "dbo.Alarm");
            DropForeignKey("dbo.TimePeriod", "ScheduleId", "dbo.Schedule");
            DropForeignKey("dbo.AlarmSource", "DeviceId", "dbo.Device");
            DropForeignKey("dbo.AlarmSource", "AlarmId", "dbo.Alarm");
            DropForeignKey("dbo.AlarmLog", "Device_Id", "dbo.Device");
            DropForeignKey("dbo.Video", "Device_Id", "dbo.Device");
            DropForeignKey("dbo.Video", "Channel_Id", "dbo.Channel");
            DropForeignKey("dbo.Photo", "Device_Id", "dbo.Device");
            DropForeignKey("dbo.Photo", "Channel_Id", "dbo.Channel");
            DropForeignKey("dbo.Device", "DeviceGroup_Id", "dbo.DeviceGroup");
            DropForeignKey("dbo.PtzTourItem", "PtzTour_Id", "dbo.PtzTour");
            DropForeignKey("dbo.PtzTour", "Channel_Id", "dbo.Channel");
            DropForeignKey("dbo.PtzPreset", "Channel_Id", "dbo.Channel");
            DropForeignKey("dbo.MapChannel", "MapId", "dbo.Map");
            // Map refers to itself through ParentMapId, and this self-reference has to be removed
            // before dbo.Map can be dropped.
            DropForeignKey("dbo.Map", "ParentMapId", "dbo.Map");
            DropForeignKey("dbo.MapChannel", "ChannelId", "dbo.Channel");
            DropForeignKey("dbo.Channel", "DeviceId", "dbo.Device");
            DropForeignKey("dbo.Alarm", "Device_Id", "dbo.Device");
            DropForeignKey("dbo.AlarmLog", "AlarmId", "dbo.Alarm");
            // Indexes given as column arrays are matched by the name EF derives from the columns,
            // for example IX_WindowSetup_Id for the column WindowSetup_Id, so these lists must
            // name exactly the indexed columns.
            DropIndex("dbo.LayoutPlaylistWindowSetup", new[] { "WindowSetup_Id" });
            DropIndex("dbo.LayoutPlaylistWindowSetup", new[] { "LayoutPlaylist_Id" });
            DropIndex("dbo.SystemSettings", new[] { "SavedUser_Id" });
            DropIndex("dbo.LocalRecordingConfiguration", new[] { "Id" });
            DropIndex("dbo.UserGroupChannelPermissionTemplate", new[] { "UserGroup_Id" });
            DropIndex("dbo.UserGroupChannelPermissionTemplate", new[] { "Device_Id" });
            DropIndex("dbo.UserGroupChannelPermission", new[] { "UserGroup_Id" });
            DropIndex("dbo.UserGroupChannelPermission", new[] { "Channel_Id" });
            // UserGroup.Name, like UserName and DeviceGroup.Name below, is an index on a plain
            // column rather than on a foreign-key column.
            DropIndex("dbo.UserGroup", new[] { "Name" });
            DropIndex("dbo.UserChannelPermissionTemplate", new[] { "User_Id" });
            DropIndex("dbo.UserChannelPermissionTemplate", new[] { "Device_Id" });
            DropIndex("dbo.UserChannelPermission", new[] { "User_Id" });
            DropIndex("dbo.UserChannelPermission", new[] { "Channel_Id" });
            DropIndex("dbo.User", new[] { "UserGroup_Id" });
            DropIndex("dbo.User", new[] { "UserName" });
            DropIndex("dbo.WindowSetup", new[] { "User_Id" });
            DropIndex("dbo.LayoutComposition", new[] { "LayoutPlaylist_Id" });
            DropIndex("dbo.LayoutChannelIndex", new[] { "LayoutCompositionId" });
            DropIndex("dbo.Layout", new[] { "LayoutComposition_Id" });
            DropIndex("dbo.TimePeriod", new[] { "ScheduleId" });
            DropIndex("dbo.Schedule", new[] { "LocalRecordingConfiguration_Id" });
            DropIndex("dbo.Schedule", new[] { "Alarm_Id" });
            DropIndex("dbo.AlarmSource", new[] { "DeviceId" });
            DropIndex("dbo.AlarmSource", new[] { "AlarmId" });
            DropIndex("dbo.Video", new[] { "Device_Id" });
            DropIndex("dbo.Video", new[] { "Channel_Id" });
            DropIndex("dbo.Photo", new[] { "Device_Id" });
            DropIndex("dbo.Photo", new[] { "Channel_Id" });
            DropIndex("dbo.DeviceGroup", new[] { "Name" });
            DropIndex("dbo.PtzTourItem", new[] { "PtzTour_Id" });
            DropIndex("dbo.PtzTour", new[] { "Channel_Id" });
            DropIndex("dbo.PtzPreset", new[] { "Channel_Id" });
            DropIndex("dbo.Map", new[] { "ParentMapId" });
            DropIndex("dbo.MapChannel", new[] { "ChannelId" });
            DropIndex("dbo.MapChannel", new[] { "MapId" });
            // This index is removed by its explicit name, UniqueDeviceChannel, because that name
            // cannot be derived from a column list.
            DropIndex("dbo.Channel", "UniqueDeviceChannel");
            DropIndex("dbo.Device", new[] { "DeviceGroup_Id" });
            DropIndex("dbo.AlarmLog", new[] { "Device_Id" });
            DropIndex("dbo.AlarmLog", new[] { "AlarmId" });
            DropIndex("dbo.Alarm", new[] { "Device_Id" });
            DropIndex("dbo.BaseAction", new[] { "DeviceId" });
            DropIndex("dbo.BaseAction", new[] { "AlarmId" });
            // Tables go last; with the foreign keys above already dropped, these drops no longer
            // depend on the references between the tables.
            DropTable("dbo.LayoutPlaylistWindowSetup");
            DropTable("dbo.SystemSettings");
            DropTable("dbo.Log");
            DropTable("dbo.LocalRecordingDrive");
            DropTable("dbo.LocalRecordingConfiguration");
            DropTable("dbo.UserGroupChannelPermissionTemplate");
            DropTable("dbo.UserGroupChannelPermission");
            DropTable("dbo.UserGroup");
            DropTable("dbo.UserChannelPermissionTemplate");
            DropTable("dbo.UserChannelPermission");
            DropTable("dbo.User");
            DropTable("dbo.WindowSetup");
            DropTable("dbo.LayoutPlaylist");
            DropTable("dbo.LayoutComposition");
            DropTable("dbo.LayoutChannelIndex");
            DropTable("dbo.Layout");
            DropTable("dbo.TimePeriod");
            DropTable("dbo.Schedule");
            DropTable("dbo.AlarmSource");
            DropTable("dbo.Video");
            DropTable("dbo.Photo");
            DropTable("dbo.DeviceGroup");
            DropTable("dbo.PtzTourItem");
            DropTable("dbo.PtzTour");
            DropTable("dbo.PtzPreset");
            DropTable("dbo.Map");
            DropTable("dbo.MapChannel");
            DropTable("dbo.Channel");
            DropTable("dbo.Device");
            DropTable("dbo.AlarmLog");
            DropTable("dbo.Alarm");
            DropTable("dbo.BaseAction");
        }

        // Check DB is already exist

        private static bool ExistsDevice()
        {
            // GetData returns an object, so ToString throws a NullReferenceException if
            // DataDirectory has not been set on the current AppDomain.
            var dataDirectory = System.AppDomain.CurrentDomain.GetData("DataDirectory").ToString();

            // Path.Combine joins the folder and file name; with a DataDirectory of C:\Data the
            // result is C:\Data\DatabaseContext.sdf.
            var databasePath = Path.Combine(dataDirectory, "DatabaseContext.sdf");

            // The path is passed as the context's name-or-connection-string argument, and the
            // using block disposes the context and its connection on every exit, including when
            // the query throws.
            using (var context = new System.Data.Entity.DbContext(databasePath))
            {
                // SqlQuery is deferred, so nothing runs here; the query is sent to the database
                // when the result is enumerated.
                var result = context.Database.SqlQuery<int>(
                               "SELECT COUNT(TABLE_NAME) FROM INFORMATION_SCHEMA.TABLES " +
                               "WHERE TABLE_NAME = 'Device'");

                // Any and First each enumerate the query, so it runs twice. COUNT always yields
                // one row, which makes Any true whenever the query succeeds, and the result is
                // true only when the count is 1 or more.
                return result.Any() && result.First() > 0;
            }
        }

        /// <summary>
        /// The timestamp prefix of the id sets the order EF applies migrations in, and the id is
        /// what EF stores in its migrations history table for this migration.
        /// </summary>
        string IMigrationMetadata.Id
        {
            get { return "201807262234503_InitialCreate"; }
        }
        
        string IMigrationMetadata.Source
        {
            // A null source means no earlier model is stored for this migration.
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            // The target model is read from the resource entry named Target; GetString returns
            // null if the resource set has no such entry.
            get { return Resources.GetString("Target"); }
        }

        /// <summary>
        /// A ResourceManager built from the type looks up resources named after the class's full
        /// name, here ValvoTec.Persistence.Migrations.InitialCreate. As a field initializer it is
        /// set before any constructor body runs, so Target can use it.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(InitialCreate));
    }
}
