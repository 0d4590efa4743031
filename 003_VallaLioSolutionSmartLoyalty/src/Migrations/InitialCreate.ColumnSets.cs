/*
 * Builds the column definitions for database tables as anonymous objects, using Entity Framework
 * 6's migration ColumnBuilder, with one static helper per table shape. Each helper takes the
 * builder it is given and returns a new object in which each property is one column: the property
 * name is the column name, and the builder call sets the type and constraints. Every call passes
 * null for name, storeType and both defaults, so EF takes the column name from the property and
 * the store type from the CLR type, and inserts get no database-side default. The helpers share no
 * state and read nothing but their argument, so they can be called in any order and any number of
 * times.
 */
namespace VallaLio.Solution.SmartLoyalty.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class InitialCreate : VallaLio.Seed.NLayer.Data.EntityFramework.EfMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        
        /// <summary>
        /// Describes a table keyed by a Guid Id that is not an identity and has no default, so
        /// whoever inserts a row must supply the key.
        /// </summary>
        private static object AutoNumericColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // Only Id, Code, AuditCreationUserId, AuditModificationDateUTC and AutoNumeric pass
            // nullable: false and so become NOT NULL. The rest pass null, which leaves nullability
            // to the provider's default. AutoNumeric is capped at 50 characters. Strings with a
            // null maxLength, such as Code, get the provider's unbounded type, which on SQL Server
            // is nvarchar(max).
            return new {
                Id = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Code = c.String(nullable: false, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Description = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditCreationUserId = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Version = c.Int(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditCreationDate = c.DateTimeOffset(nullable: null, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditModificationDate = c.DateTimeOffset(nullable: null, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Observations = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditModificationDateUTC = c.DateTimeOffset(nullable: false, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AutoNumeric = c.String(nullable: false, maxLength: 50, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditDeleted = c.Int(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditDeletedUserId = c.Guid(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes a Guid-keyed code/description table whose audit columns are all present but
        /// mostly optional.
        /// </summary>
        private static object CodeDescriptionColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // Here Code is optional, unlike in AutoNumericColumns, and AuditModificationDate is
            // the only required column besides Id. A row can therefore omit its creation date and
            // user but must carry a modification timestamp. Precision 7 on the DateTimeOffset
            // columns stores fractions of a second down to 100 nanoseconds.
            return new {
                Id = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditCreationDate = c.DateTimeOffset(nullable: null, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Code = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Description = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditCreationUserId = c.Guid(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditModificationUserId = c.Guid(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditModificationDate = c.DateTimeOffset(nullable: false, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes the narrowest shape here, with just the key column.
        /// </summary>
        private static object IdColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // The single required Guid has no identity and no default, so every insert must
            // provide its value.
            return new {
                Id = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes a Guid-keyed transaction row with two required Guid columns named in the
        /// Entity_Id pattern, alongside its audit and status fields.
        /// </summary>
        private static object CustomerTransactionColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // Date is a plain DateTime with a null precision, so the provider picks its default
            // date-time type. The audit dates are DateTimeOffset(7) and keep an offset.
            // Customer_Id, SalesChannel_Id, IdAutNumberedList and ExecutedWebService are all NOT
            // NULL, so a row cannot be inserted without values for them. For example,
            // ExecutedWebService must be written explicitly as true or false, because no default
            // is declared.
            return new {
                Id = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Date = c.DateTime(nullable: false, precision: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditModificationDate = c.DateTimeOffset(nullable: false, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                IdAutNumberedList = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Customer_Id = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                SalesChannel_Id = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditCreationDate = c.DateTimeOffset(nullable: null, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Observations = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditDeletedDate = c.DateTimeOffset(nullable: null, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                ExecutedWebService = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes a table keyed by an int Id that is not an identity, paired with a required
        /// Guid.
        /// </summary>
        private static object IdentifierColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // Because identity is false, the database does not generate Id. Each row needs an
            // explicit int, for example 1, 2, 3, and inserting an Id that already exists fails
            // only if a key or unique constraint is placed on it.
            return new {
                Id = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Identifier = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes a table with an auto-incrementing int key and a validity window.
        /// </summary>
        private static object ValidityColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // With identity: true, the database assigns Id on insert, so inserts leave it out.
            // StartOfValidity is required but EndOfValidity may be null, so a row can have a start
            // and no end. Title has no length cap, while ShortName is capped at 100 characters.
            // Unlike most shapes here, AuditCreationDate is NOT NULL and AuditModificationDate is
            // optional.
            return new {
                Id = c.Int(nullable: false, identity: true, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Title = c.String(nullable: false, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                ShortName = c.String(nullable: false, maxLength: 100, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Description = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                StartOfValidity = c.DateTime(nullable: false, precision: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                EndOfValidity = c.DateTime(nullable: null, precision: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditCreationDate = c.DateTimeOffset(nullable: false, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditModificationDate = c.DateTimeOffset(nullable: null, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Observations = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes a lookup shape keyed by a caller-supplied int, with an optional int Table
        /// column and free-text Code and Description.
        /// </summary>
        private static object TableCodeColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // Only Id is required, so a row holding nothing but its key is valid. EF's SQL Server
            // generator wraps identifiers in brackets, so a reserved word such as Table can still
            // serve as a column name.
            return new {
                Id = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Table = c.Int(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Code = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Description = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes an int-keyed pair of required int bounds.
        /// </summary>
        private static object RangeColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // All three columns are NOT NULL with no defaults, so each insert supplies Id, Start
            // and End. These column definitions place no ordering rule between Start and End, so a
            // row with Start 10 and End 5 is accepted at this level.
            return new {
                Id = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Start = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                End = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes an auto-incrementing int table with a required Guid Code and a required
        /// boolean IsAutomatic.
        /// </summary>
        private static object AuthorizationColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // Id comes from the database, while Code is a Guid the caller must provide because it
            // has no default. AutorizationTypesListId is an optional int, so a row can exist
            // without one. AuditModificationDate is required here, but the creation user, Version
            // and AuditDeleted may all be null.
            return new {
                Id = c.Int(nullable: false, identity: true, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditModificationDate = c.DateTimeOffset(nullable: false, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                IsAutomatic = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Code = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditCreationUserId = c.Guid(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Version = c.Int(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AutorizationTypesListId = c.Int(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditDeleted = c.Int(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Observations = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes an auto-incrementing int table carrying an optional Guid Code and an optional
        /// Version number.
        /// </summary>
        private static object VersionedColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // Besides the database-generated Id, only the two audit columns are required, and both
            // are declared as int here rather than DateTimeOffset. Any value written to them must
            // therefore be an integer.
            return new {
                Id = c.Int(nullable: false, identity: true, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditCreationDate = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditModificationDate = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Code = c.Guid(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Version = c.Int(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Observations = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes the only shape here with no Id property: a form Guid, a column int and an int
        /// position.
        /// </summary>
        private static object FormColumnOrderColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // All three values are required, so each row ties one form to one column at one
            // position. For example, IdForm G, IdColumn 4 and Order 2 places column 4 second on
            // form G. Order is a reserved word in SQL, and the generator's bracket quoting keeps
            // it usable as a column name.
            return new {
                IdForm = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                IdColumn = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Order = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes the widest shape here: an auto-incrementing int product key, with names,
        /// positions, a date range, many required flags and a price cap.
        /// </summary>
        private static object ProductColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // Every boolean flag is NOT NULL with no default, so an insert must set each one
            // explicitly. Start_Date and End_Date are both required, whereas PositionGroup may be
            // null. MaximumPrice uses decimal(18,2): it holds up to 16 digits before the point and
            // 2 after, so 12.345 is stored with two decimals, as 12.35 under SQL Server rounding.
            return new {
                Id = c.Int(nullable: false, identity: true, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Name = c.String(nullable: false, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Code = c.String(nullable: false, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Position = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                PositionGroup = c.Int(nullable: null, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Start_Date = c.DateTime(nullable: false, precision: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                End_Date = c.DateTime(nullable: false, precision: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditCreationDate = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditModificationDate = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditDeleted = c.DateTimeOffset(nullable: null, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditDeletedDate = c.DateTimeOffset(nullable: null, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Observations = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Durable = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Irreducible = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Newspaper = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AddUnitsNewspaper = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                NotDispensable = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                ProductOut = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                RetainProductInModalTransaction = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AutCodePayWeighted = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                External = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                MaximumPrice = c.Decimal(nullable: false, precision: 18, scale: 2, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                NoEditOnPlus = c.Boolean(nullable: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes an auto-incrementing table that pairs a required int Table code with a
        /// required Guid Identifier.
        /// </summary>
        private static object TableIdentifierColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // CreationDate and UpdateDate are optional plain DateTime columns, kept beside the
            // optional DateTimeOffset(7) audit pair. Only Id, Table and Identifier must be present
            // on insert, and Id is generated by the database.
            return new {
                Id = c.Int(nullable: false, identity: true, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Table = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Identifier = c.Guid(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                CreationDate = c.DateTime(nullable: null, precision: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                UpdateDate = c.DateTime(nullable: null, precision: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditCreationDate = c.DateTimeOffset(nullable: null, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditModificationDate = c.DateTimeOffset(nullable: null, precision: 7, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Observations = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes an auto-incrementing table holding a decimal X and an int Y.
        /// </summary>
        private static object PointColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // X is decimal(18,2) and Y is a whole number, so a value such as 3.75 fits X but
            // cannot be stored in Y without losing its fraction. Both columns are NOT NULL.
            return new {
                Id = c.Int(nullable: false, identity: true, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                X = c.Decimal(nullable: false, precision: 18, scale: 2, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Y = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes an auto-incrementing table of three required int values.
        /// </summary>
        private static object NumberedCodeColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // AuditDeletedUserId is a required int here, while the other shapes use an optional
            // Guid under that name. Rows must therefore supply an integer for it, such as 0, even
            // when nothing has been deleted.
            return new {
                Id = c.Int(nullable: false, identity: true, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                AuditDeletedUserId = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Code = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Num = c.Int(nullable: false, identity: false, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
        
        /// <summary>
        /// Describes the smallest auto-incrementing shape: a bounded Title and an optional
        /// Description.
        /// </summary>
        private static object TitleColumns(System.Data.Entity.Migrations.Builders.ColumnBuilder c)
        {
            // Title is required and capped at 100 characters, so a longer value is rejected by the
            // database on insert. Description is unbounded and may be null.
            return new {
                Id = c.Int(nullable: false, identity: true, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Title = c.String(nullable: false, maxLength: 100, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
                Description = c.String(nullable: null, maxLength: null, fixedLength: null, unicode: null, defaultValue: null, defaultValueSql: null, name: null, storeType: null),
            };
        }
    }
}
