namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Diagnostics.CodeAnalysis;
    using System.Data.Entity.Infrastructure.Annotations;

    public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
    {
        private sealed partial class ColumnSetFactory
        {
            internal ColumnTuple5<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedDateAndIntColumns(ColumnBuilder c)
            {
                return new ColumnTuple5<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    c.Long(nullable: false, identity: true),
                    c.Long(nullable: false),
                    c.DateTime(nullable: false),
                    c.DateTime(nullable: false),
                    c.Int(nullable: false));
            }

            internal ColumnTuple7<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedCounterColumns(ColumnBuilder c)
            {
                return new ColumnTuple7<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    c.Long(nullable: false, identity: true),
                    c.Int(nullable: false),
                    c.Int(nullable: false),
                    c.Int(nullable: false),
                    c.Int(nullable: false),
                    c.Boolean(nullable: false),
                    c.Long());
            }

            internal ColumnTuple7Second<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedLongIntFlagColumns(ColumnBuilder c)
            {
                return new ColumnTuple7Second<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    c.Long(nullable: false, identity: true),
                    c.Long(nullable: false),
                    c.Long(nullable: false),
                    c.Int(nullable: false),
                    c.Boolean(nullable: false),
                    c.Int(nullable: false),
                    c.Int(nullable: false));
            }

            internal ColumnTuple6<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildStringAndNumericColumns(ColumnBuilder c)
            {
                var @is = c.Long(nullable: false, identity: true);
                return new ColumnTuple6<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    @is,
                    c.String(maxLength: 4000),
                    c.Int(nullable: false),
                    c.Int(nullable: false),
                    c.Boolean(nullable: false),
                    c.Long());
            }

            internal ColumnTuple3<ColumnModel, ColumnModel, ColumnModel> BuildKeyedStringFlagColumns(ColumnBuilder c)
            {
                var @is = c.Long(nullable: false, identity: true);
                return new ColumnTuple3<ColumnModel, ColumnModel, ColumnModel>(
                    @is,
                    c.String(maxLength: 4000),
                    c.Boolean(nullable: false));
            }

            internal ColumnTuple7Third<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedDoubleColumns(ColumnBuilder c)
            {
                return new ColumnTuple7Third<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    c.Long(nullable: false, identity: true),
                    c.Boolean(nullable: false),
                    c.Double(nullable: false),
                    c.Double(nullable: false),
                    c.Double(nullable: false),
                    c.Double(nullable: false),
                    c.Long(nullable: false));
            }

            internal ColumnTuple7Fourth<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedBinaryColumns(ColumnBuilder c)
            {
                var @is = c.Long(nullable: false, identity: true);
                return new ColumnTuple7Fourth<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    @is,
                    c.String(nullable: false, maxLength: 4000),
                    c.String(maxLength: 4000),
                    c.Binary(nullable: false, maxLength: 4000),
                    c.Binary(nullable: false, maxLength: 4000),
                    c.Int(nullable: false),
                    c.Long(nullable: false));
            }

            internal ColumnTuple4<ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedLongColumns(ColumnBuilder c)
            {
                return new ColumnTuple4<ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    c.Long(nullable: false, identity: true),
                    c.Int(nullable: false),
                    c.Long(nullable: false),
                    c.Long(nullable: false));
            }

            internal ColumnTuple4Second<ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedIntLongColumns(ColumnBuilder c)
            {
                return new ColumnTuple4Second<ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    c.Long(nullable: false, identity: true),
                    c.Int(nullable: false),
                    c.Long(nullable: false),
                    c.Long(nullable: false));
            }

            internal ColumnTuple4Third<ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedStringIntColumns(ColumnBuilder c)
            {
                var @is = c.Long(nullable: false, identity: true);
                return new ColumnTuple4Third<ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    @is,
                    c.String(nullable: false, maxLength: 4000),
                    c.String(maxLength: 4000),
                    c.Int(nullable: false));
            }

            internal ColumnTuple4Fourth<ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedIntLongPairColumns(ColumnBuilder c)
            {
                return new ColumnTuple4Fourth<ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    c.Long(nullable: false, identity: true),
                    c.Int(nullable: false),
                    c.Long(nullable: false),
                    c.Long(nullable: false));
            }

            internal ColumnTuple4Fifth<ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedLongIntPairColumns(ColumnBuilder c)
            {
                return new ColumnTuple4Fifth<ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    c.Long(nullable: false, identity: true),
                    c.Int(nullable: false),
                    c.Long(nullable: false),
                    c.Long(nullable: false));
            }

            internal ColumnTuple3Second<ColumnModel, ColumnModel, ColumnModel> BuildLongPairFlagColumns(ColumnBuilder c)
            {
                return new ColumnTuple3Second<ColumnModel, ColumnModel, ColumnModel>(
                    c.Long(nullable: false),
                    c.Long(nullable: false),
                    c.Boolean(nullable: false));
            }

            internal ColumnTuple4Sixth<ColumnModel, ColumnModel, ColumnModel, ColumnModel> BuildKeyedStringLongColumns(ColumnBuilder c)
            {
                var @is = c.Long(nullable: false, identity: true);
                return new ColumnTuple4Sixth<ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
                    @is,
                    c.String(maxLength: 4000),
                    c.Long(nullable: false),
                    c.Long(nullable: false));
            }
        }
    }
}
