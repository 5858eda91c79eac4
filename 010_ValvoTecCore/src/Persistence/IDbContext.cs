/*
 * Declares the data context that services use to reach the database: one Entity Framework DbSet
 * per persisted model type, plus a few shortcuts and save and reload operations. IAlarmManager
 * exposes an instance of it through its DbContext property, so alarm handling reads and writes
 * through this contract rather than through a concrete context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Linq.Expressions;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Model.Permissions;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LiveEvents;
using Action = ValvoTec.Model.Alarms.BaseAction;
namespace ValvoTec.Core.Persistence
{
    public interface IDbContext
    {
        DbSet<SystemSettings> SystemSettings { get; set; }
        DbSet<User> User { get; set; }
        DbSet<Log> Log { get; set; }
        DbSet<UserGroup> UserGroup { get; set; }
        DbSet<DeviceGroup> DeviceGroup { get; set; }
        DbSet<Device> Device { get; set; }
        DbSet<UserChannelPermission> UserChannelPermission { get; set; }
        DbSet<UserGroupChannelPermission> UserGroupChannelPermission { get; set; }
        DbSet<UserChannelPermissionTemplate> UserChannelPermissionTemplate { get; set; }
        DbSet<UserGroupChannelPermissionTemplate> UserGroupChannelPermissionTemplate { get; set; }
        DbSet<Channel> Channel { get; set; }
        DbSet<Layout> Layout { get; set; }
        DbSet<LayoutChannelIndex> LayoutChannelIndex { get; set; }
        DbSet<LayoutComposition> LayoutComposition { get; set; }
        DbSet<LayoutPlaylist> LayoutPlaylist { get; set; }
        DbSet<PtzPreset> PtzPreset { get; set; }
        DbSet<Photo> Photo { get; set; }
        DbSet<ExtraIp> ExtraIp { get; set; }
        DbSet<Video> Video { get; set; }
        DbSet<Map> Map { get; set; }
        DbSet<MapChannel> MapChannel { get; set; }
        DbSet<Alarm> Alarm { get; set; }
        DbSet<AlarmSource> AlarmSource { get; set; }
        DbSet<AlarmLog> AlarmLog { get; set; }
        /// <summary>
        /// Because of the Action alias in the usings, this set holds
        /// ValvoTec.Model.Alarms.BaseAction entities, not System.Action delegates.
        /// </summary>
        DbSet<Action> Action { get; set; }
        DbSet<TimePeriod> TimePeriod { get; set; }
        DbSet<Schedule> Schedule { get; set; }
        DbSet<LPREvent> LPREvent { get; set; }
        DbSet<LPRChannel> LPRChannel { get; set; }
        DbSet<LPRAccessList> LPRAccessList { get; set; }
        DbSet<FaceDetectionEvent> FaceDetectionEvent { get; set; }
        /// <summary>
        /// These two shortcuts have getters only, so callers read the current settings row and
        /// default device group here but cannot replace them through this contract.
        /// </summary>
        SystemSettings CurrentSystemSettings { get; }
        DeviceGroup DefaultGroup { get; }
        /// <summary>
        /// Takes any IPersistenceModel rather than a concrete entity type, so one call serves every
        /// set above.
        /// </summary>
        void AddOrAttach(IPersistenceModel model);
        /// <summary>
        /// Follows the Entity Framework convention of returning the number of state entries
        /// written.
        /// </summary>
        int SaveChanges();
        void Reload(IPersistenceModel model);
        /// <summary>
        /// The constraints require T to be a class implementing IPersistenceModel, and the
        /// expression must select one collection navigation of T, for example alarm =&gt;
        /// alarm.Sources, so only that relationship is refreshed.
        /// </summary>
        void ReloadRelationship<T, TChild>(T model, Expression<Func<T,ICollection<TChild>>> relationships)
            where T : class, IPersistenceModel
            where TChild : class;
    }
}
