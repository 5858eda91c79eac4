/*
 * Replaces the LPR part of the schema, and the designer half of this partial class gives the
 * migration its Id and reads its Target model from resources. Up removes the old LPR tables and
 * the WindowSetup link, then recreates LPRChannel, LPRAccessList and LPREvent with new shapes. It
 * also adds AlarmChannel, two join tables and a LayoutComposition link. Down restores the earlier
 * shape. Because both directions drop tables rather than alter them, rows in the recreated LPR
 * tables are not carried across in either direction.
 */
namespace ValvoTec.Persistence.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class v1160Beta : DbMigration {
        /// <summary>
        /// Foreign keys go first, then their indexes, because a table or column can't be dropped
        /// while a constraint still refers to it.
        /// </summary>
        public override void Up() {
            this.DropForeignKey("dbo.WindowSetup", "LPRChannel_Id", "dbo.Channel");
            this.DropForeignKey("dbo.LPRChannel", "AccessListId", "dbo.LPRAccessList");
            this.DropForeignKey("dbo.LPRChannel", "ChannelId", "dbo.Channel");
            this.DropForeignKey("dbo.LPREvent", "ChannelId", "dbo.Channel");
            this.DropIndex("dbo.WindowSetup", new string[] {
                        "LPRChannel_Id"});
            this.DropIndex("dbo.LPRChannel", new string[] {
                        "ChannelId"});
            this.DropIndex("dbo.LPRChannel", new string[] {
                        "AccessListId"});
            this.DropIndex("dbo.LPREvent", new string[] {
                        "ChannelId"});
            // The first argument of Boolean is nullable, so false makes this a NOT NULL column.
            // The same convention holds for every c.X(false) below.
            this.AddColumn("dbo.SystemSettings", "IsLPRFeatureEnabled", c => c.Boolean(false));
            this.DropColumn("dbo.WindowSetup", "IsLPRChannelOpened");
            this.DropColumn("dbo.WindowSetup", "LPRChannel_Id");
            // LPRAccessList can go before LPRChannel only because the AccessListId foreign key was
            // already dropped above.
            this.DropTable("dbo.LPRAccessList");
            this.DropTable("dbo.LPRChannel");
            this.DropTable("dbo.LPREvent");
            // Id has no identity here: it is both the primary key and a cascading foreign key to
            // Channel. An LPRChannel row therefore reuses its Channel's Id, and it is deleted
            // together with that Channel. BlacklistId and WhitelistId are nullable and have no
            // cascade, so deleting an access list that a channel still references is refused by
            // the database.
            this.CreateTable("dbo.LPRChannel", c => new
            {
                Id = c.Long(false),
                IsOnlyMatchingEventsAreRaised = c.Boolean(false),
                LastProcessedFileDateTime = c.DateTime(false),
                LastProcessedLPREventTime = c.DateTime(false),
                IsLastProcessedFileSyncedToClients = c.Boolean(false),
                BlacklistId = c.Long(),
                WhitelistId = c.Long(),
            }).PrimaryKey(t => t.Id).ForeignKey("dbo.LPRAccessList", t => t.BlacklistId).ForeignKey("dbo.Channel", t => t.Id, cascadeDelete: true).ForeignKey("dbo.LPRAccessList", t => t.WhitelistId).Index(t => t.Id).Index(t => t.BlacklistId).Index(t => t.WhitelistId);
            // DeviceId is nullable and its foreign key has no cascade, so an alarm channel may
            // exist without a device.
            this.CreateTable("dbo.AlarmChannel", c => new
            {
                Id = c.Long(false, identity: true),
                DeviceId = c.Long(),
                AlarmId = c.Int(false),
                IsOutput = c.Boolean(false),
            }).PrimaryKey(t => t.Id).ForeignKey("dbo.Device", t => t.DeviceId).Index(t => t.DeviceId);
            // Same columns as the table dropped above, but it starts empty.
            this.CreateTable("dbo.LPRAccessList", c => new
            {
                Id = c.Long(false, identity: true),
                Name = c.String(maxLength: 4000),
                IsDefault = c.Int(false),
                ListType = c.String(),
            }).PrimaryKey(t => t.Id);
            // ChannelId points at Channel, not LPRChannel, and cascades. Deleting a Channel
            // therefore removes its events even if it never had an LPRChannel row.
            this.CreateTable("dbo.LPREvent", c => new
            {
                Id = c.Long(false, identity: true),
                ChannelId = c.Long(false),
                EventTime = c.String(maxLength: 4000),
                EventType = c.String(maxLength: 4000),
                PlateMatchTime = c.DateTime(false),
                PlateNumber = c.String(maxLength: 4000),
                ImportStatus = c.Int(false),
                IsClosed = c.Boolean(false),
                ImageFileCount = c.Int(false),
                IsSentToClients = c.Boolean(false),
                IsDropped = c.Boolean(false),
                AlarmStatus = c.Int(false),
                EventDirection = c.Int(false),
                VehicleType = c.Int(false),
                VehicleColor = c.Int(false),
                PlateConfidence = c.Int(false),
                LaneNumber = c.Int(false),
            }).PrimaryKey(t => t.Id).ForeignKey("dbo.Channel", t => t.ChannelId, cascadeDelete: true).Index(t => t.ChannelId);
            // The composite key allows each (LPRChannel, AlarmChannel) pair only once. Cascades on
            // both sides remove link rows when either end is deleted.
            this.CreateTable("dbo.LPRChannelAlarmChannel", c => new
            {
                LPRChannel_Id = c.Long(false),
                AlarmChannel_Id = c.Long(false),
            }).PrimaryKey(t => new { t.LPRChannel_Id, t.AlarmChannel_Id })
            .ForeignKey("dbo.LPRChannel", t => t.LPRChannel_Id, cascadeDelete: true)
            .ForeignKey("dbo.AlarmChannel", t => t.AlarmChannel_Id, cascadeDelete: true)
            .Index(t => t.LPRChannel_Id).Index(t => t.AlarmChannel_Id);
            // Replaces the single LPRChannel_Id column dropped from WindowSetup, so one window
            // setup can now be linked to many LPR channels.
            this.CreateTable("dbo.LPRChannelWindowSetup", c => new
            {
                LPRChannel_Id = c.Long(false),
                WindowSetup_Id = c.Long(false),
            }).PrimaryKey(t => new { t.LPRChannel_Id, t.WindowSetup_Id }).ForeignKey("dbo.LPRChannel", t => t.LPRChannel_Id, cascadeDelete: true).ForeignKey("dbo.WindowSetup", t => t.WindowSetup_Id, cascadeDelete: true).Index(t => t.LPRChannel_Id).Index(t => t.WindowSetup_Id);
            // The column is nullable, so existing LayoutComposition rows stay valid when it is
            // added.
            this.AddColumn("dbo.LayoutComposition", "LPRChannel_Id", c => c.Long());
            this.CreateIndex("dbo.LayoutComposition", "LPRChannel_Id");
            // Cascade delete removes a LayoutComposition row when its LPRChannel is deleted.
            // Through the LPRChannel-to-Channel cascade, deleting a Channel reaches these rows
            // too.
            this.AddForeignKey("dbo.LayoutComposition", "LPRChannel_Id", "dbo.LPRChannel", "Id", cascadeDelete: true);
        }
        
        /// <summary>
        /// Mirrors Up in reverse: every constraint this migration created is dropped before its
        /// indexes, its columns and its tables.
        /// </summary>
        public override void Down() {
            this.DropForeignKey("dbo.LPREvent", "ChannelId", "dbo.Channel");
            this.DropForeignKey("dbo.LPRChannelWindowSetup", "WindowSetup_Id", "dbo.WindowSetup");
            this.DropForeignKey("dbo.LPRChannelWindowSetup", "LPRChannel_Id", "dbo.LPRChannel");
            this.DropForeignKey("dbo.LPRChannel", "WhitelistId", "dbo.LPRAccessList");
            this.DropForeignKey("dbo.LayoutComposition", "LPRChannel_Id", "dbo.LPRChannel");
            this.DropForeignKey("dbo.LPRChannel", "Id", "dbo.Channel");
            this.DropForeignKey("dbo.LPRChannel", "BlacklistId", "dbo.LPRAccessList");
            this.DropForeignKey("dbo.LPRChannelAlarmChannel", "AlarmChannel_Id", "dbo.AlarmChannel");
            this.DropForeignKey("dbo.LPRChannelAlarmChannel", "LPRChannel_Id", "dbo.LPRChannel");
            this.DropForeignKey("dbo.AlarmChannel", "DeviceId", "dbo.Device");
            this.DropIndex("dbo.LPRChannelWindowSetup", new string[] {
                        "WindowSetup_Id"});
            this.DropIndex("dbo.LPRChannelWindowSetup", new string[] {
                        "LPRChannel_Id"});
            this.DropIndex("dbo.LPRChannelAlarmChannel", new string[] {
                        "AlarmChannel_Id"});
            this.DropIndex("dbo.LPRChannelAlarmChannel", new string[] {
                        "LPRChannel_Id"});
            this.DropIndex("dbo.LPREvent", new string[] {
                        "ChannelId"});
            this.DropIndex("dbo.LayoutComposition", new string[] {
                        "LPRChannel_Id"});
            this.DropIndex("dbo.AlarmChannel", new string[] {
                        "DeviceId"});
            this.DropIndex("dbo.LPRChannel", new string[] {
                        "WhitelistId"});
            this.DropIndex("dbo.LPRChannel", new string[] {
                        "BlacklistId"});
            this.DropIndex("dbo.LPRChannel", new string[] {
                        "Id"});
            // This column must go before the LPRChannel table, since its foreign key already
            // pointed there, and the key itself was dropped above.
            this.DropColumn("dbo.LayoutComposition", "LPRChannel_Id");
            this.DropTable("dbo.LPRChannelWindowSetup");
            this.DropTable("dbo.LPRChannelAlarmChannel");
            this.DropTable("dbo.LPREvent");
            this.DropTable("dbo.LPRAccessList");
            this.DropTable("dbo.AlarmChannel");
            this.DropTable("dbo.LPRChannel");
            // The old tables are recreated without their foreign keys. Indexes and keys are added
            // at the end, once every referenced table exists again.
            this.CreateTable("dbo.LPREvent", c => new
            {
                Id = c.Long(false, identity: true),
                ChannelId = c.Long(false),
                EventTime = c.String(maxLength: 4000),
                EventType = c.String(maxLength: 4000),
                PlateMatchTime = c.DateTime(false),
                PlateNumber = c.String(maxLength: 4000),
                IsClosed = c.Boolean(false),
                IsSentToClients = c.Boolean(false),
                ImportStatus = c.Int(false),
                IsDropped = c.Boolean(false),
                IsLPRHardwareBased = c.Boolean(false),
            }).PrimaryKey(t => t.Id);
            // In the old shape Id is an identity column, and the link to Channel is a separate
            // ChannelId column.
            this.CreateTable("dbo.LPRChannel", c => new
            {
                Id = c.Long(false, identity: true),
                IsOnlyMatchingEventsAreRaised = c.Boolean(false),
                ChannelId = c.Long(false),
                LastProcessedFileDateTime = c.DateTime(false),
                IsLastProcessedFileSyncedToClients = c.Boolean(false),
                AccessListId = c.Long(),
            }).PrimaryKey(t => t.Id);
            this.CreateTable("dbo.LPRAccessList", c => new
            {
                Id = c.Long(false, identity: true),
                Name = c.String(maxLength: 4000),
                IsDefault = c.Int(false),
                ListType = c.String(),
            }).PrimaryKey(t => t.Id);
            // A nullable column, so existing WindowSetup rows need no value.
            this.AddColumn("dbo.WindowSetup", "LPRChannel_Id", c => c.Long());
            this.AddColumn("dbo.WindowSetup", "IsLPRChannelOpened", c => c.Boolean(false));
            this.DropColumn("dbo.SystemSettings", "IsLPRFeatureEnabled");
            this.CreateIndex("dbo.LPREvent", "ChannelId");
            this.CreateIndex("dbo.LPRChannel", "AccessListId");
            // The unique index allows at most one LPRChannel per Channel.
            this.CreateIndex("dbo.LPRChannel", "ChannelId", unique: true);
            this.CreateIndex("dbo.WindowSetup", "LPRChannel_Id");
            // Both LPREvent and LPRChannel cascade from Channel again, as they did before Up ran.
            this.AddForeignKey("dbo.LPREvent", "ChannelId", "dbo.Channel", "Id", cascadeDelete: true);
            this.AddForeignKey("dbo.LPRChannel", "ChannelId", "dbo.Channel", "Id", cascadeDelete: true);
            this.AddForeignKey("dbo.LPRChannel", "AccessListId", "dbo.LPRAccessList", "Id", cascadeDelete: true);
            // This key targets dbo.Channel, not dbo.LPRChannel, matching the key that Up drops at
            // its start, and it has no cascade.
            this.AddForeignKey("dbo.WindowSetup", "LPRChannel_Id", "dbo.Channel", "Id");
        }
    }
}
