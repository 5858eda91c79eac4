/*
 * Maps the application's model types to database tables with Entity Framework 6, and adds a few
 * helper operations used by the rest of the program. Construction registers an initializer that
 * migrates the database to the latest schema when it is first used. CurrentSystemSettings reads
 * the settings row and creates a default one when none can be read. The SaveChanges override
 * handles update conflicts by refreshing original values from the store and retrying. It handles
 * validation failures by rolling the failing entries back before throwing. OnModelCreating defines
 * the keys, relationships and cascade-delete rules between the entities.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;
using NLog;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Persistence;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Model.Permissions;
using ValvoTec.Model.Settings;
using ValvoTec.Persistence.Migrations;

namespace ValvoTec.Persistence
{
    /// <summary>
    /// The attribute makes EF use the named DbConfiguration class for this context instead of
    /// looking one up by convention.
    /// </summary>
    [DbConfigurationType(typeof(System.Data.SqlServerCe.SqliteDbConfiguration))]
    public class DatabaseContext : DbContext, IDbContext
    {
        /// <summary>
        /// Static, so every context instance writes through the same logger.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // tables
        public DbSet<SystemSettings> SystemSettings { get; set; }
        public DbSet<User> User { get; set; }
        public DbSet<Log> Log { get; set; }
        public DbSet<UserGroup> UserGroup { get; set; }
        public DbSet<DeviceGroup> DeviceGroup { get; set; }
        public DbSet<Device> Device { get; set; }
        public DbSet<UserChannelPermission> UserChannelPermission { get; set; }
        public DbSet<UserGroupChannelPermission> UserGroupChannelPermission { get; set; }
        public DbSet<UserChannelPermissionTemplate> UserChannelPermissionTemplate { get; set; }
        public DbSet<UserGroupChannelPermissionTemplate> UserGroupChannelPermissionTemplate { get; set; }
        public DbSet<Channel> Channel { get; set; }
        public DbSet<Layout> Layout { get; set; }
        public DbSet<LayoutChannelIndex> LayoutChannelIndex { get; set; }
        public DbSet<LayoutComposition> LayoutComposition { get; set; }
        public DbSet<LayoutPlaylist> LayoutPlaylist { get; set; }
        public DbSet<PtzPreset> PtzPreset { get; set; }
        public DbSet<PtzTour> PtzTour { get; set; }
        public DbSet<PtzTourItem> PtzTourItem { get; set; }
        public DbSet<Photo> Photo { get; set; }
        public DbSet<Video> Video { get; set; }
        public DbSet<Map> Map { get; set; }
        public DbSet<MapChannel> MapChannel { get; set; }
        public DbSet<Alarm> Alarm { get; set; }
        public DbSet<AlarmSource> AlarmSource { get; set; }
        public DbSet<AlarmLog> AlarmLog { get; set; }
        public DbSet<BaseAction> Action { get; set; }
        public DbSet<TimePeriod> TimePeriod { get; set; }
        public DbSet<Schedule> Schedule { get; set; }
        public DbSet<LocalRecordingConfiguration> LocalRecordingConfiguration { get; set; }
        public DbSet<WindowSetup> WindowSetup { get; set; }
        public DbSet<LocalRecordingDrive> LocalRecordingDrive { get; set; }
        public DbSet<LPREvent> LPREvent { get; set; }
        public DbSet<LPRChannel> LPRChannel { get; set; }
        public DbSet<LPRAccessList> LPRAccessList { get; set; }
        public DbSet<AlarmChannel> AlarmChannel { get; set; }
        /// <summary>
        /// The property name differs from the entity type; the table name for this type is fixed
        /// explicitly at the end of OnModelCreating.
        /// </summary>
        public DbSet<LegacyInstallationReport> InstallationReport { get; set; }
        public DbSet<FaceDetectionEvent> FaceDetectionEvent { get; set; }
        public DbSet<CameraGridSetup> CameraGridSetups { get; set; }
        public DbSet<ExtraIp> ExtraIp { get; set; }

        /// <summary>
        /// DbContext instances are not thread-safe, so this object gives callers a shared monitor
        /// to lock on around use of one context. Nothing in this class locks on it.
        /// </summary>
        public object DbLock { get; } = new object();

        /// <summary>
        /// The string is looked up first as a connection-string name in the application config. If
        /// no such name exists, it is used as the database name.
        /// </summary>
        public DatabaseContext() : base("ValvoTec.Persistence.DatabaseContext")
        {
            // The initializer is registered globally for this context type, not per instance, so
            // each construction re-registers the same migrate-to-latest strategy. The
            // Configuration class drives the migrations.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<DatabaseContext, Configuration>());
        }

        // Helper methods
        public SystemSettings CurrentSystemSettings
        {
            get
            {
                SystemSettings systemSettings;

                try
                {
                    // No ordering is applied. If several rows exist, the result is whichever row
                    // the provider returns first.
                    systemSettings = SystemSettings.FirstOrDefault();

                    if (systemSettings == null)
                    {
                        // The default row is saved right away, so later reads find it instead of
                        // creating another.
                        systemSettings = Model.SystemSettings.GetDefaultSettings();
                        SystemSettings.Add(systemSettings);

                        SaveChanges();
                    }

                    return systemSettings;
                }
                catch (Exception ex)
                {
                    // Any failure in the try block lands here, including a failed save at the Add
                    // branch. A fresh default row is added and saved. An exception thrown by this
                    // save propagates out of the getter.
                    systemSettings = Model.SystemSettings.GetDefaultSettings();
                    SystemSettings.Add(systemSettings);
                    SaveChanges();

                    logger.Error(ex.Message, "Failed to get CurrentSystemSettings, creating default model.");

                    return systemSettings;
                }
            }
        }

        /// <summary>
        /// Returns null when no device group has exactly this name.
        /// </summary>
        public DeviceGroup DefaultGroup => DeviceGroup.FirstOrDefault(d => d.Name.Equals("DefaultGroup"));

        public void AddOrAttach(IPersistenceModel model)
        {
            // Entry attaches a detached model to the context. An Id of 0 means the model was never
            // stored, so it is inserted. Any other Id marks every property as changed, so the
            // whole row is updated. For example, Id 0 produces an INSERT on the next save, while
            // Id 5 produces an UPDATE of row 5.
            Entry(model).State = model.Id == 0 ? EntityState.Added : EntityState.Modified;
        }

        /// <summary>
        /// Every save goes through this override, including the ones made by CurrentSystemSettings.
        /// </summary>
        public override int SaveChanges()
        {
            try
            {
                return base.SaveChanges();
            }
            catch (DbUpdateConcurrencyException ex)
            {
                logger.Error(ex, "Concurrency exception in SaveChanges");
                // Each conflicting entry is reconciled before retrying. A null result from
                // GetDatabaseValues means the row no longer exists, so the entry is detached and
                // dropped from the save. Otherwise the original values become the stored ones, so
                // the retry writes the local values over the database (client wins).
                foreach (var entry in ex.Entries)
                {
                    var databaseValues = entry.GetDatabaseValues();
                    if (databaseValues == null)
                        entry.State = EntityState.Detached;
                    else
                        entry.OriginalValues.SetValues(databaseValues);
                }

                // The retry calls this override again, so a further conflict goes through the same
                // handling.
                return SaveChanges();
            }
            catch (DbEntityValidationException ex)
            {
                // EntityValidationErrors lists only the entries that failed validation. Valid
                // pending changes stay tracked and will be written by the next save.
                var validationException = new ValidationException(ex);

                foreach (var result in ex.EntityValidationErrors)
                {
                    var entry = result.Entry;

                    // return object to original state
                    switch (entry.State)
                    {
                        case EntityState.Added:
                            entry.State = EntityState.Detached;
                            break;
                        case EntityState.Modified:
                            entry.CurrentValues.SetValues(entry.OriginalValues);
                            entry.State = EntityState.Unchanged;
                            break;
                        case EntityState.Deleted:
                            entry.State = EntityState.Unchanged;
                            break;
                    }
                }

                // The caller receives the exception only after the failing entries have been
                // reverted.
                throw validationException;
            }
        }

        /// <summary>
        /// Reload re-reads the entity's values from the store and discards local edits. Any
        /// exception is logged and swallowed, so the caller gets no signal that the reload failed.
        /// </summary>
        public void Reload(IPersistenceModel model)
        {

            try
            {
                Entry(model).Reload();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

        }

        /// <summary>
        /// Load adds collection members that are missing from the context, but it does not
        /// overwrite entities that are already tracked. Refresh with StoreWins then overwrites the
        /// loaded members' values with database values. The compiled expression supplies the
        /// collection instance to refresh.
        /// </summary>
        public void ReloadRelationship<T, TChild>(T model, Expression<Func<T, ICollection<TChild>>> relationships) where T : class, IPersistenceModel where TChild : class
        {
            Entry(model).Collection(relationships).Load();
            ((IObjectContextAdapter)this).ObjectContext.Refresh(RefreshMode.StoreWins, relationships.Compile().Invoke(model));
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without pluralization, table names equal the entity type names, for example Device
            // rather than Devices.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // Device Relationships
            modelBuilder.Entity<Device>()
                .HasRequired(d => d.DeviceGroup)
                .WithMany(g => g.Devices);

            //Channel Relationships
            modelBuilder.Entity<PtzTour>().HasRequired(p => p.Channel).WithMany(d => d.PtzTours).WillCascadeOnDelete(true);
            // Deleting a tour deletes every item in its preset list.
            modelBuilder.Entity<PtzTour>().HasMany(d => d.PresetList).WithRequired(p => p.PtzTour).WillCascadeOnDelete(true);

            // The preset gets an optional foreign key to its channel without a navigation property
            // back. Deleting a channel deletes its presets.
            modelBuilder.Entity<Channel>().HasMany(p => p.PtzPresets).WithOptional().WillCascadeOnDelete(true);

            // DeviceId is the explicit foreign key. Deleting a device deletes its channels, which
            // in turn cascades to everything configured to cascade from Channel.
            modelBuilder.Entity<Channel>().HasRequired(d => d.Device).WithMany(d => d.Channels).HasForeignKey(c => c.DeviceId).WillCascadeOnDelete(true);

            modelBuilder.Entity<Channel>().HasMany(p => p.CameraGridSetups).WithOptional().HasForeignKey(o=>o.ChannelId).WillCascadeOnDelete(true);

            //ExtraIp Relationships
            modelBuilder.Entity<ExtraIp>().HasRequired(d => d.Device).WithMany(e => e.ExtraIp).HasForeignKey(c => c.DeviceId).WillCascadeOnDelete(true);

            // UserPermissions Relationships
            modelBuilder.Entity<UserChannelPermission>().HasRequired(p=>p.Channel).WithMany().WillCascadeOnDelete(true);
            // Removing a user removes that user's per-channel restrictions. The template rows
            // below follow the same pattern per device.
            modelBuilder.Entity<UserChannelPermission>().HasRequired(p => p.User).WithMany(u => u.ChannelRestrictions).WillCascadeOnDelete(true);

            modelBuilder.Entity<UserChannelPermissionTemplate>().HasRequired(p => p.Device).WithMany().WillCascadeOnDelete(true);
            modelBuilder.Entity<UserChannelPermissionTemplate>().HasRequired(p => p.User).WithMany(u => u.ChannelRestrictionsTemplate).WillCascadeOnDelete(true);

            modelBuilder.Entity<UserGroupChannelPermission>().HasRequired(p => p.Channel).WithMany().WillCascadeOnDelete(true);
            modelBuilder.Entity<UserGroupChannelPermission>().HasRequired(p => p.UserGroup).WithMany(u => u.ChannelRestrictions).WillCascadeOnDelete(true);

            modelBuilder.Entity<UserGroupChannelPermissionTemplate>().HasRequired(p => p.Device).WithMany().WillCascadeOnDelete(true);
            modelBuilder.Entity<UserGroupChannelPermissionTemplate>().HasRequired(p => p.UserGroup).WithMany(u => u.ChannelRestrictionsTemplate).WillCascadeOnDelete(true);

            //Layout Composition
            modelBuilder.ComplexType<OpenChannelStream>();

            //Windows
            modelBuilder.Entity<WindowSetup>().HasRequired<User>(d => d.User).WithMany(d => d.WindowSetups).WillCascadeOnDelete(true);

            // Layout Relationships
            modelBuilder.Entity<LayoutChannelIndex>().HasRequired(d => d.LayoutComposition).WithMany(d => d.LayoutChannelIndexes).HasForeignKey(c => c.LayoutCompositionId).WillCascadeOnDelete(true);
            // The playlist link is optional, but deleting a playlist still deletes the
            // compositions that reference it.
            modelBuilder.Entity<LayoutComposition>().HasOptional(p => p.LayoutPlaylist).WithMany(d => d.LayoutCompositions).WillCascadeOnDelete(true);
            // WithOptionalPrincipal makes LayoutComposition the principal, so the Layout row holds
            // the foreign key. Deleting a composition deletes its layout.
            modelBuilder.Entity<LayoutComposition>().HasOptional(p => p.Layout).WithOptionalPrincipal().WillCascadeOnDelete(true);
            // Many-to-many mappings like this one get a join table generated by EF.
            modelBuilder.Entity<LayoutPlaylist>().HasMany(d => d.WindowSetups).WithMany(d => d.LayoutPlaylists);
            modelBuilder.Entity<LPRChannel>().HasMany(d => d.WindowSetups).WithMany(d => d.LPRChannels);

            // Media Relationships
            modelBuilder.Entity<Photo>().HasRequired(p => p.Channel).WithMany().WillCascadeOnDelete(true);
            modelBuilder.Entity<Video>().HasOptional(v => v.Channel).WithMany().WillCascadeOnDelete(true);

            // Map Relationships
            modelBuilder.Entity<MapChannel>().HasRequired(mc => mc.Channel).WithMany(c => c.MapChannels).HasForeignKey(mc => mc.ChannelId).WillCascadeOnDelete(true);
            modelBuilder.Entity<MapChannel>().HasRequired(mc => mc.Map).WithMany(m => m.MapChannels).HasForeignKey(mc => mc.MapId).WillCascadeOnDelete(true);

            // Cascade is off for this self-reference, so deleting a map does not delete its child
            // areas.
            modelBuilder.Entity<Map>().HasOptional(m => m.ParentMap).WithMany(m => m.Areas).HasForeignKey(m => m.ParentMapId).WillCascadeOnDelete(false);

            // Alarms Relationships
            modelBuilder.Entity<AlarmSource>().HasRequired(a => a.Alarm).WithMany(d => d.AlarmSources).WillCascadeOnDelete(true);
            modelBuilder.Entity<AlarmSource>().HasRequired(a => a.Device).WithMany().WillCascadeOnDelete(true);
            modelBuilder.Entity<AlarmLog>().HasRequired(a => a.Device).WithMany().WillCascadeOnDelete(true);
            modelBuilder.Entity<Alarm>().HasMany(s => s.Schedules).WithOptional().WillCascadeOnDelete(true);
            modelBuilder.Entity<BaseAction>().HasRequired(c => c.Alarm).WithMany(a => a.Actions).HasForeignKey(f => f.AlarmId).WillCascadeOnDelete(true);

            //License Plate Reader
            modelBuilder.Entity<LPREvent>().HasRequired(a => a.Channel).WithMany().WillCascadeOnDelete(true);
            // This is a one-to-zero-or-one mapping: an LPR channel requires a channel, and a
            // channel has at most one LPR channel.
            modelBuilder.Entity<LPRChannel>().HasRequired(a => a.Channel).WithOptional(c => c.LPRChannel).WillCascadeOnDelete(true);
            // Deleting an access list used as a blacklist does not delete the LPR channels that
            // reference it.
            modelBuilder.Entity<LPRChannel>().HasOptional(a => a.Blacklist).WithMany().WillCascadeOnDelete(false);
            modelBuilder.Entity<LPRChannel>().HasMany(d => d.AlarmChannels).WithMany(a => a.LPRChannels);
            modelBuilder.Entity<LPRChannel>().HasOptional(d => d.SecondaryChannels).WithMany(d => d.LPRChannels).WillCascadeOnDelete(true);

            modelBuilder.Entity<FaceDetectionEvent>().HasRequired(a => a.Channel).WithMany().WillCascadeOnDelete(true);

            //LocalRecordingConfiguration
            modelBuilder.Entity<LocalRecordingConfiguration>().HasRequired<Channel>(s => s.Channel).WithOptional().WillCascadeOnDelete();
            modelBuilder.Entity<LocalRecordingConfiguration>().HasMany<Schedule>(s => s.Schedules).WithOptional().WillCascadeOnDelete();

            //Invalid type mapping
            modelBuilder.Entity<LegacyInstallationReport>().ToTable("InstallationReport");
        }
    }
}
