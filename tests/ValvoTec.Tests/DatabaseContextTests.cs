/*
 * Checks DatabaseContext against the SQLite file in the folder the NewDatabase fixture gives. The
 * checks cover four areas: every mapped table and column exists, a device with its related rows
 * round-trips, and the default group and settings rows are made once. They also cover how
 * SaveChanges handles a deleted row, a concurrency conflict and invalid entries. The constructor
 * sets the AppDomain's DataDirectory before any context is opened, so every new DatabaseContext
 * uses that folder. Most tests write in one context and read in another, so the read comes from
 * the file rather than the first context's cache.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using ValvoTec.Core.Exceptions;
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The tests' database, made from nothing by DatabaseContext's own initializer (every
    /// migration, then the seed).
    /// </summary>
    public sealed class NewDatabase
    {
        /// <summary>
        /// The class fixture is made once for all tests of the class, so every test shares this
        /// folder and its database.
        /// </summary>
        public string Folder { get; } = TestDatabase.Directory;
    }

    [Collection("DataDirectory")]
    public class DatabaseContextTests : IClassFixture<NewDatabase>
    {
        public DatabaseContextTests(NewDatabase database)
        {
            // DataDirectory is AppDomain-wide, so it is set again for each test; the DataDirectory
            // collection keeps tests that change it from running at the same time.
            AppDomain.CurrentDomain.SetData("DataDirectory", database.Folder);
        }

        /// <summary>
        /// Saves a group with a GUID name, so each call makes a distinct row. It returns the entity
        /// after its context is disposed, and only its Id and Name are used afterwards.
        /// </summary>
        private static DeviceGroup SavedGroup()
        {
            using (var context = new DatabaseContext())
            {
                var group = context.DeviceGroup.Add(new DeviceGroup { Name = Guid.NewGuid().ToString() });
                context.SaveChanges();
                return group;
            }
        }

        [Fact]
        public void NewDatabase_HasEveryTableAndColumnTheModelMaps()
        {
            using (var context = new DatabaseContext())
            {
                // The store-space (SSpace) container lists the tables and columns as Entity
                // Framework maps them onto the database, rather than the conceptual model.
                var store = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace
                    .GetItems<EntityContainer>(DataSpace.SSpace).Single().BaseEntitySets.OfType<EntitySet>().ToList();
                // Requiring one known table means an empty mapping cannot pass the column loop
                // unnoticed.
                Assert.Contains(store, set => set.Table == "SecondaryChannels");

                foreach (var set in store)
                {
                    var columns = context.Database.SqlQuery<string>("SELECT name FROM pragma_table_info(@p0)", set.Table).ToList();
                    // Every mapped property missing from the file remains after the
                    // case-insensitive Except and is reported as Table.Column. For example,
                    // "Device.Port" would show if that column were absent.
                    Assert.Empty(set.ElementType.Properties.Select(p => p.Name).Except(columns, StringComparer.OrdinalIgnoreCase).Select(c => set.Table + "." + c));
                }
            }
        }

        [Fact]
        public void Device_SavedWithItsGroupAndChannels_ReadsBack()
        {
            long id;
            using (var context = new DatabaseContext())
            {
                // Port is left unset here, so the check of 37777 on read-back tests a default that
                // comes from outside this test.
                var device = new Device { Name = "Entrance", Address = "10.0.0.2", Password = "s3cret", DeviceGroup = context.DefaultGroup };
                device.Channels.Add(new Channel { Number = 1, Name = "Gate" });
                device.Channels.Add(new Channel { Number = 2, Name = "Hall" });
                device.ExtraIp = new List<ExtraIp> { new ExtraIp { Ip = "10.0.0.3" }, new ExtraIp { Ip = "10.0.0.4" } };
                context.Device.Add(device);
                context.SaveChanges();
                id = device.Id;
            }

            using (var context = new DatabaseContext())
            {
                // A new context starts with nothing tracked, so the related rows appear only
                // through these Includes.
                var device = context.Device.Include(d => d.Channels).Include(d => d.DeviceGroup).Include(d => d.ExtraIp).Single(d => d.Id == id);
                Assert.Equal("DefaultGroup", device.DeviceGroup.Name);
                Assert.Equal(37777, device.Port);
                Assert.Equal("s3cret", device.Password);
                Assert.Equal(new[] { "Gate", "Hall" }, device.Channels.OrderBy(c => c.Number).Select(c => c.Name));
                // The read-back order of ExtraIp rows is not fixed, so the addresses are sorted
                // before they are compared.
                Assert.Equal(new[] { "10.0.0.3", "10.0.0.4" }, device.ExtraIp.Select(e => e.Ip).OrderBy(ip => ip));
            }
        }

        [Fact]
        public void CurrentSystemSettings_MakesItsDefaultRowOnce()
        {
            long id;
            // The first context creates the settings row. The second must find the same Id and
            // still only one row.
            using (var context = new DatabaseContext())
                id = context.CurrentSystemSettings.Id;

            using (var context = new DatabaseContext())
            {
                Assert.Equal(id, context.CurrentSystemSettings.Id);
                Assert.Equal(1, context.SystemSettings.Count());
                // The default photo folder is "Photo" under DataDirectory, for example
                // <folder>\Photo.
                Assert.Equal(Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), "Photo"), context.CurrentSystemSettings.PhotoDirectory);
            }
        }

        [Fact]
        public void DefaultGroup_IsSeededOnce()
        {
            using (var context = new DatabaseContext())
            {
                Assert.NotNull(context.DefaultGroup);
                Assert.Equal(1, context.DeviceGroup.Count(g => g.Name == "DefaultGroup"));
            }
        }

        [Fact]
        public void SaveChanges_DetachesAnEntryWhoseRowIsGone()
        {
            // A second context deletes the row after the first one has loaded it. The first
            // context's update then matches no row, and SaveChanges is expected to report 0 and
            // stop tracking the entry.
            var saved = SavedGroup();
            using (var context = new DatabaseContext())
            {
                var group = context.DeviceGroup.Find(saved.Id);
                using (var other = new DatabaseContext())
                {
                    other.DeviceGroup.Remove(other.DeviceGroup.Find(saved.Id));
                    other.SaveChanges();
                }
                group.Name = Guid.NewGuid().ToString();

                Assert.Equal(0, context.SaveChanges());
                Assert.Equal(EntityState.Detached, context.Entry(group).State);
            }
        }

        /// <summary>The first UPDATE reports no row changed, as when another writer got there first.</summary>
        private sealed class NoRowChangedOnce : DbCommandInterceptor
        {
            /// <summary>
            /// Counts every UPDATE that passes through, including the one whose result it
            /// overwrote.
            /// </summary>
            public int Updates;

            public override void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
            {
                // Because && short-circuits, only UPDATE commands increment the counter, and only
                // the first sees 0 and gets its affected-row count replaced with 0.
                if (command.CommandText.TrimStart().StartsWith("UPDATE", StringComparison.OrdinalIgnoreCase) && Updates++ == 0)
                    interceptionContext.Result = 0;
            }
        }

        [Fact]
        public void SaveChanges_RetriesOverTheStoreValuesOnAConcurrencyConflict()
        {
            var saved = SavedGroup();
            var interceptor = new NoRowChangedOnce();
            using (var context = new DatabaseContext())
            {
                context.DeviceGroup.Find(saved.Id).Name = "Renamed " + saved.Name;
                // DbInterception is global to the process. The interceptor is added only around
                // this save and removed in finally, so no other context's commands are affected
                // after this test.
                DbInterception.Add(interceptor);
                try
                {
                    // After the forced conflict, SaveChanges retries with the store's values and
                    // reports the one row changed.
                    Assert.Equal(1, context.SaveChanges());
                }
                finally
                {
                    DbInterception.Remove(interceptor);
                }
            }

            // Two UPDATEs mean one reported as having changed nothing, then the retry.
            Assert.Equal(2, interceptor.Updates);
            using (var context = new DatabaseContext())
                Assert.Equal("Renamed " + saved.Name, context.DeviceGroup.Find(saved.Id).Name);
        }

        [Fact]
        public void SaveChanges_RevertsInvalidEntriesAndThrowsValidationException()
        {
            var saved = SavedGroup();
            using (var context = new DatabaseContext())
            {
                // A new group with no name and an existing group whose name is cleared each give
                // one error on Name.
                var added = context.DeviceGroup.Add(new DeviceGroup());
                var modified = context.DeviceGroup.Find(saved.Id);
                modified.Name = null;

                var exception = Assert.Throws<ValidationException>(() => context.SaveChanges());

                Assert.Equal(new[] { "Name", "Name" }, exception.ValidationErrors.Select(e => e.PropertyName));
                // The invalid entries are undone rather than left pending: the added one is
                // detached, and the modified one returns to Unchanged with its old name. A second
                // SaveChanges therefore has nothing to write.
                Assert.Equal(EntityState.Detached, context.Entry(added).State);
                Assert.Equal(EntityState.Unchanged, context.Entry(modified).State);
                Assert.Equal(saved.Name, modified.Name);
                Assert.Equal(0, context.SaveChanges());
            }
        }

        [Fact]
        public void AddOrAttach_InsertsWithoutIdAndUpdatesWithId()
        {
            var group = new DeviceGroup { Name = Guid.NewGuid().ToString() };
            using (var context = new DatabaseContext())
            {
                // A group with Id 0 is inserted, and the generated Id is written back into the
                // same object.
                context.AddOrAttach(group);
                context.SaveChanges();
            }
            Assert.NotEqual(0, group.Id);

            using (var context = new DatabaseContext())
            {
                // An object with an existing Id is attached as changed, so its new Name overwrites
                // the stored row without a prior load.
                context.AddOrAttach(new DeviceGroup { Id = group.Id, Name = "Renamed " + group.Name });
                context.SaveChanges();
            }

            using (var context = new DatabaseContext())
                Assert.Equal("Renamed " + group.Name, context.DeviceGroup.Find(group.Id).Name);
        }

        [Fact]
        public void SecondRun_StartsWithoutMigratingAgain()
        {
            using (var context = new DatabaseContext())
            {
                // The count of applied migrations and SQLite's schema_version, which changes with
                // each schema change, are the baseline for the forced initialization.
                var history = context.Database.SqlQuery<int>("SELECT COUNT(*) FROM __MigrationHistory").Single();
                var schema = context.Database.SqlQuery<long>("PRAGMA schema_version").Single();

                // What a new process does first: the initializer runs against the existing file.
                context.Database.Initialize(true);

                // Unchanged counts show that the initializer neither applied a migration nor
                // altered the schema, and that the seed added no second default group.
                Assert.Equal(history, context.Database.SqlQuery<int>("SELECT COUNT(*) FROM __MigrationHistory").Single());
                Assert.Equal(schema, context.Database.SqlQuery<long>("PRAGMA schema_version").Single());
                Assert.Equal(1, context.DeviceGroup.Count(g => g.Name == "DefaultGroup"));
            }
        }
    }
}
