using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;

namespace ValvoTec.Persistence.Migrations
{
	[GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
	public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
	{
		public override void Up()
		{
			if (!ExistsDevice()) { CreateTable(
							"dbo.BaseAction",
							c => new
							{
								Id = c.Long(false, true),
								AlarmId = c.Long(false),
								Type = c.Int(false),
								DeviceId = c.Long(),
								Months = c.Int(),
								DayOfWeeks = c.Int(),
								EmailAttachment = c.Int(),
								CronExpression = c.String(maxLength: 4000),
								MessageToSend = c.String(maxLength: 4000),
								RecipientList = c.String(maxLength: 4000),
								Discriminator = c.String(nullable: false, maxLength: 128),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Alarm", t => t.AlarmId, cascadeDelete: true)
							.ForeignKey("dbo.Device", t => t.DeviceId, cascadeDelete: true)
							.Index(t => t.AlarmId)
							.Index(t => t.DeviceId);
			CreateTable(
							"dbo.Alarm",
							c => new
							{
								Id = c.Long(false, true),
								Name = c.String(nullable: false, maxLength: 4000),
								Description = c.String(maxLength: 4000),
								Type = c.Int(false),
								Priority = c.Int(false),
								Enabled = c.Boolean(false),
								Device_Id = c.Long(),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Device", t => t.Device_Id)
							.Index(t => t.Device_Id);
			CreateTable(
							"dbo.AlarmLog",
							c => new
							{
								Id = c.Long(false, true),
								AlarmId = c.Long(false),
								Status = c.Int(false),
								StartTimeLocal = c.DateTime(false),
								StartTimeUTC = c.DateTime(false),
								Type = c.String(maxLength: 4000),
								TriggerType = c.Int(false),
								Device_Id = c.Long(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Alarm", t => t.AlarmId, cascadeDelete: true)
							.ForeignKey("dbo.Device", t => t.Device_Id, cascadeDelete: true)
							.Index(t => t.AlarmId)
							.Index(t => t.Device_Id);
			CreateTable(
							"dbo.Device",
							c => new
							{
								Id = c.Long(false, true),
								IPAddressUri = c.String(maxLength: 4000),
								Name = c.String(nullable: false, maxLength: 4000),
								Username = c.String(maxLength: 4000),
								Password = c.String(maxLength: 4000),
								Manufacturer = c.String(maxLength: 4000),
								ResolutionWidth = c.Int(false),
								ResolutionHeight = c.Int(false),
								Model = c.String(maxLength: 4000),
								StreamUri = c.String(maxLength: 4000),
								PtzUri = c.String(maxLength: 4000),
								BitRateLimit = c.Int(false),
								IsStatic = c.Boolean(false),
								X = c.Int(),
								Y = c.Int(),
								Width = c.Int(),
								Height = c.Int(),
								BlockPortForwarding = c.Boolean(false),
								DeviceGroup_Id = c.Long(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.DeviceGroup", t => t.DeviceGroup_Id, cascadeDelete: true)
							.Index(t => t.DeviceGroup_Id);
			CreateTable(
							"dbo.Channel",
							c => new
							{
								Id = c.Long(false, true),
								Name = c.String(maxLength: 4000),
								Number = c.Int(false),
								Enabled = c.Boolean(false),
								DeviceId = c.Long(false),
								DisplayPriority = c.Int(false),
								X = c.Int(false),
								Y = c.Int(false),
								Width = c.Int(false),
								Height = c.Int(false),
								RecordingMode = c.Int(false),
								IsStatic = c.Boolean(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Device", t => t.DeviceId, cascadeDelete: true)
							.Index(t => new { t.Number, t.DeviceId }, unique: true, name: "UniqueDeviceChannel");
			CreateTable(
							"dbo.MapChannel",
							c => new
							{
								Id = c.Long(false, true),
								ChannelId = c.Long(false),
								MapId = c.Long(false),
								X = c.Double(false),
								Y = c.Double(false),
								Rotation = c.Double(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Channel", t => t.ChannelId, cascadeDelete: true)
							.ForeignKey("dbo.Map", t => t.MapId, cascadeDelete: true)
							.Index(t => t.MapId)
							.Index(t => t.ChannelId);
			CreateTable(
							"dbo.Map",
							c => new
							{
								Id = c.Long(false, true),
								Name = c.String(maxLength: 4000),
								ImagePath = c.String(maxLength: 4000),
								ParentMapId = c.Long(),
								Width = c.Double(false),
								Height = c.Double(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Map", t => t.ParentMapId)
							.Index(t => t.ParentMapId);
			CreateTable(
							"dbo.PtzPreset",
							c => new
							{
								Id = c.Long(false, true),
								Number = c.Int(false),
								Name = c.String(maxLength: 4000),
								Channel_Id = c.Long(),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Channel", t => t.Channel_Id, cascadeDelete: true)
							.Index(t => t.Channel_Id);
			CreateTable(
							"dbo.PtzTour",
							c => new
							{
								Id = c.Long(false, true),
								Number = c.Int(false),
								Name = c.String(maxLength: 4000),
								Channel_Id = c.Long(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Channel", t => t.Channel_Id, cascadeDelete: true)
							.Index(t => t.Channel_Id);
			CreateTable(
							"dbo.PtzTourItem",
							c => new
							{
								Id = c.Long(false, true),
								Type = c.Int(false),
								Duration = c.Int(false),
								Speed = c.Int(false),
								PtzTour_Id = c.Long(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.PtzTour", t => t.PtzTour_Id, cascadeDelete: true)
							.Index(t => t.PtzTour_Id);
			CreateTable(
							"dbo.DeviceGroup",
							c => new
							{
								Id = c.Long(false, true),
								Name = c.String(nullable: false, maxLength: 4000),
							})
							.PrimaryKey(t => t.Id)
							.Index(t => t.Name, unique: true);
			CreateTable(
							"dbo.Photo",
							c => new
							{
								Id = c.Long(false, true),
								FilePath = c.String(maxLength: 4000),
								Description = c.String(maxLength: 4000),
								CaptureTimeUTC = c.DateTime(false),
								ImageUrl = c.String(maxLength: 4000),
								VideoUrl = c.String(maxLength: 4000),
								Width = c.Int(false),
								Height = c.Int(false),
								Rating = c.Int(false),
								Channel_Id = c.Long(false),
								Device_Id = c.Long(),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Channel", t => t.Channel_Id, cascadeDelete: true)
							.ForeignKey("dbo.Device", t => t.Device_Id)
							.Index(t => t.Channel_Id)
							.Index(t => t.Device_Id);
			CreateTable(
							"dbo.Video",
							c => new
							{
								Id = c.Long(false, true),
								VideoFileName = c.String(maxLength: 4000),
								StartTimeUTC = c.DateTime(false),
								EndTimeUTC = c.DateTime(false),
								VideoFileLocation = c.String(maxLength: 4000),
								VideoFileUrl = c.String(maxLength: 4000),
								MetadataFileName = c.String(maxLength: 4000),
								MetadataFileLocation = c.String(maxLength: 4000),
								MetadataFileUrl = c.String(maxLength: 4000),
								DurationMilliSeconds = c.Long(false),
								ContainsAudio = c.Boolean(false),
								VideoFilePresent = c.Boolean(false),
								MetadataPresent = c.Boolean(false),
								RetryCount = c.Int(false),
								Rating = c.Int(false),
								LastModifiedDateTimeUTC = c.DateTime(false),
								MetadataRetryCount = c.Int(false),
								Channel_Id = c.Long(),
								Device_Id = c.Long(),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Channel", t => t.Channel_Id, cascadeDelete: true)
							.ForeignKey("dbo.Device", t => t.Device_Id)
							.Index(t => t.Channel_Id)
							.Index(t => t.Device_Id);
			CreateTable(
							"dbo.AlarmSource",
							c => new
							{
								Id = c.Long(false, true),
								AlarmId = c.Long(false),
								DeviceId = c.Long(false),
								TriggerState = c.Int(false),
								IsRuleBased = c.Boolean(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Alarm", t => t.AlarmId, cascadeDelete: true)
							.ForeignKey("dbo.Device", t => t.DeviceId, cascadeDelete: true)
							.Index(t => t.AlarmId)
							.Index(t => t.DeviceId);
			CreateTable(
							"dbo.Schedule",
							c => new
							{
								Id = c.Long(false, true),
								ScheduleMode = c.Int(false),
								Alarm_Id = c.Long(),
								LocalRecordingConfiguration_Id = c.Long(),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Alarm", t => t.Alarm_Id, cascadeDelete: true)
							.ForeignKey("dbo.LocalRecordingConfiguration", t => t.LocalRecordingConfiguration_Id, cascadeDelete: true)
							.Index(t => t.Alarm_Id)
							.Index(t => t.LocalRecordingConfiguration_Id);
			CreateTable(
							"dbo.TimePeriod",
							c => new
							{
								Id = c.Long(false, true),
								ScheduleId = c.Long(false),
								FromTimeUTC = c.DateTime(false),
								ToTimeUTC = c.DateTime(false),
								DayOfWeek = c.Int(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Schedule", t => t.ScheduleId, cascadeDelete: true)
							.Index(t => t.ScheduleId);
			CreateTable(
							"dbo.Layout",
							c => new
							{
								Id = c.Long(false, true),
								Height = c.Int(false),
								Width = c.Int(false),
								X = c.Int(false),
								Y = c.Int(false),
								IsMonitorFullscreen = c.Boolean(false),
								LayoutComposition_Id = c.Long(),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.LayoutComposition", t => t.LayoutComposition_Id, cascadeDelete: true)
							.Index(t => t.LayoutComposition_Id);
			CreateTable(
							"dbo.LayoutChannelIndex",
							c => new
							{
								Id = c.Long(false, true),
								LayoutCompositionId = c.Long(false),
								ChannelId = c.Long(false),
								Count = c.Int(false),
								IsDefault = c.Boolean(false),
								X = c.Int(false),
								Y = c.Int(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.LayoutComposition", t => t.LayoutCompositionId, cascadeDelete: true)
							.Index(t => t.LayoutCompositionId);
			CreateTable(
							"dbo.LayoutComposition",
							c => new
							{
								Id = c.Long(false, true),
								Name = c.String(maxLength: 4000),
								Rows = c.Int(false),
								Columns = c.Int(false),
								IsDefault = c.Boolean(false),
								LayoutPlaylist_Id = c.Long(),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.LayoutPlaylist", t => t.LayoutPlaylist_Id, cascadeDelete: true)
							.Index(t => t.LayoutPlaylist_Id);
			CreateTable(
							"dbo.LayoutPlaylist",
							c => new
							{
								Id = c.Long(false, true),
								Name = c.String(maxLength: 4000),
								IsDefault = c.Boolean(false),
							})
							.PrimaryKey(t => t.Id);
			CreateTable(
							"dbo.WindowSetup",
							c => new
							{
								Id = c.Long(false, true),
								IsEditMode = c.Boolean(false),
								X = c.Double(false),
								Y = c.Double(false),
								Width = c.Double(false),
								Height = c.Double(false),
								User_Id = c.Long(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.User", t => t.User_Id, cascadeDelete: true)
							.Index(t => t.User_Id);
			CreateTable(
							"dbo.User",
							c => new
							{
								Id = c.Long(false, true),
								UserName = c.String(nullable: false, maxLength: 4000),
								FullName = c.String(maxLength: 4000),
								Password = c.Binary(nullable: false, maxLength: 4000),
								Salt = c.Binary(nullable: false, maxLength: 4000),
								UserStatus = c.Int(false),
								UserGroup_Id = c.Long(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.UserGroup", t => t.UserGroup_Id, cascadeDelete: true)
							.Index(t => t.UserName, unique: true)
							.Index(t => t.UserGroup_Id);
			CreateTable(
							"dbo.UserChannelPermission",
							c => new
							{
								Id = c.Long(false, true),
								SystemPermissions = c.Int(false),
								Channel_Id = c.Long(false),
								User_Id = c.Long(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Channel", t => t.Channel_Id, cascadeDelete: true)
							.ForeignKey("dbo.User", t => t.User_Id, cascadeDelete: true)
							.Index(t => t.Channel_Id)
							.Index(t => t.User_Id);
			CreateTable(
							"dbo.UserChannelPermissionTemplate",
							c => new
							{
								Id = c.Long(false, true),
								AllChannels = c.Int(false),
								Device_Id = c.Long(false),
								User_Id = c.Long(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Device", t => t.Device_Id, cascadeDelete: true)
							.ForeignKey("dbo.User", t => t.User_Id, cascadeDelete: true)
							.Index(t => t.Device_Id)
							.Index(t => t.User_Id);
			CreateTable(
							"dbo.UserGroup",
							c => new
							{
								Id = c.Long(false, true),
								Name = c.String(nullable: false, maxLength: 4000),
								Description = c.String(maxLength: 4000),
								Administrator = c.Int(false),
							})
							.PrimaryKey(t => t.Id)
							.Index(t => t.Name, unique: true);
			CreateTable(
							"dbo.UserGroupChannelPermission",
							c => new
							{
								Id = c.Long(false, true),
								SystemPermissions = c.Int(false),
								Channel_Id = c.Long(false),
								UserGroup_Id = c.Long(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Channel", t => t.Channel_Id, cascadeDelete: true)
							.ForeignKey("dbo.UserGroup", t => t.UserGroup_Id, cascadeDelete: true)
							.Index(t => t.Channel_Id)
							.Index(t => t.UserGroup_Id);
			CreateTable(
							"dbo.UserGroupChannelPermissionTemplate",
							c => new
							{
								Id = c.Long(false, true),
								AllChannels = c.Int(false),
								Device_Id = c.Long(false),
								UserGroup_Id = c.Long(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Device", t => t.Device_Id, cascadeDelete: true)
							.ForeignKey("dbo.UserGroup", t => t.UserGroup_Id, cascadeDelete: true)
							.Index(t => t.Device_Id)
							.Index(t => t.UserGroup_Id);
			CreateTable(
							"dbo.LocalRecordingConfiguration",
							c => new
							{
								Id = c.Long(false),
								RetentionDays = c.Long(false),
								Enabled = c.Boolean(false),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.Channel", t => t.Id, cascadeDelete: true)
							.Index(t => t.Id);
			CreateTable(
							"dbo.LocalRecordingDrive",
							c => new
							{
								Id = c.Long(false, true),
								Drive = c.String(maxLength: 4000),
								MinimumFreeDiskSpaceInMegaBytes = c.Long(false),
								MaximumAllowableAppDiskUsageInMegaBytes = c.Long(false),
							})
							.PrimaryKey(t => t.Id);
			CreateTable(
							"dbo.Log",
							c => new
							{
								Id = c.Long(false, true),
								Timestamp = c.DateTime(false),
								LogType = c.String(maxLength: 4000),
								LogAction = c.String(maxLength: 4000),
								Origin = c.String(maxLength: 4000),
								Detail = c.String(maxLength: 4000),
								ExceptionStack = c.String(maxLength: 4000),
								TotalNoOfDevices = c.Int(false),
							})
							.PrimaryKey(t => t.Id);
			CreateTable(
							"dbo.SystemSettings",
							c => new
							{
								Id = c.Long(false, true),
								Language = c.String(maxLength: 4000),
								Theme = c.String(maxLength: 4000),
								StartWindowFullScreen = c.Boolean(false),
								StartWindowWidth = c.Int(false),
								StartWindowHeight = c.Int(false),
								StartWindowTop = c.Int(false),
								StartWindowLeft = c.Int(false),
								StartWindowState = c.String(maxLength: 4000),
								TargetBitRateLimit = c.Int(false),
								DateFormat = c.String(maxLength: 4000),
								LastModifiedDateTimeUTC = c.DateTime(false),
								ResetSystemSettings = c.Boolean(false),
								ScaleVideoToFit = c.Boolean(false),
								MaintainRelativeWindowSize = c.Boolean(false),
								EnableMotionOnActivity = c.Boolean(false),
								EnableQuadcodeUsageInVideoView = c.Boolean(false),
								EnableDebugIndicator = c.Boolean(false),
								LimitTotalBitRate = c.Boolean(false),
								EnableAlarmNotifier = c.Boolean(false),
								EmailSmtpHost = c.String(maxLength: 4000),
								EmailSmtpPort = c.String(maxLength: 4000),
								EmailUsername = c.String(maxLength: 4000),
								EmailSentFrom = c.String(maxLength: 4000),
								MinNotificationColor = c.String(maxLength: 4000),
								CritlNotificationColor = c.String(maxLength: 4000),
								MajorNotificationColor = c.String(maxLength: 4000),
								WarnNotificationColor = c.String(maxLength: 4000),
								ReferenceResolutionWidth = c.Int(false),
								ReferenceResolutionHeight = c.Int(false),
								CachingPolicy = c.Int(false),
								PermissableFreeMemoryThresholdSystemPercent = c.Int(false),
								PermissableFreeMemoryThresholdProcessPercent = c.Int(false),
								EmailSmtpTimeout = c.Int(false),
								Salt = c.Binary(maxLength: 4000),
								SavedPassword = c.Binary(maxLength: 4000),
								SavedPasswordIV = c.Binary(maxLength: 4000),
								SavedUserName = c.String(maxLength: 4000),
								EmailPassword = c.Binary(maxLength: 4000),
								EmailPasswordIV = c.Binary(maxLength: 4000),
								NotificationTimeout = c.Int(false),
								SavedUser_Id = c.Long(),
							})
							.PrimaryKey(t => t.Id)
							.ForeignKey("dbo.User", t => t.SavedUser_Id)
							.Index(t => t.SavedUser_Id);
			CreateTable(
							"dbo.LayoutPlaylistWindowSetup",
							c => new
							{
								LayoutPlaylist_Id = c.Long(false),
								WindowSetup_Id = c.Long(false),
							})
							.PrimaryKey(t => new { t.LayoutPlaylist_Id, t.WindowSetup_Id })
							.ForeignKey("dbo.LayoutPlaylist", t => t.LayoutPlaylist_Id, cascadeDelete: true)
							.ForeignKey("dbo.WindowSetup", t => t.WindowSetup_Id, cascadeDelete: true)
							.Index(t => t.LayoutPlaylist_Id)
							.Index(t => t.WindowSetup_Id);
			}

		}
	}
}
