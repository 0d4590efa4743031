/*
 * Builds, and can tear down, an Entity Framework code-first schema for companies with their
 * institutions and users, accounts and account movements, products with categories and units, a
 * country-state-city hierarchy, and an audit trail. Up declares each table through CreateTable,
 * giving its columns, primary key, foreign keys (some cascading) and indexes, several of which are
 * named with an EXT_ prefix. Each audited table gets its own link table into EntityAuditEntity,
 * which in turn belongs to an EntityAudit header row. Down undoes Up in three passes, so both
 * methods have to list the same objects. The class is partial and implements IMigrationMetadata,
 * which Entity Framework reads to identify the migration.
 */
namespace VallaLio.Solution.LoyaltyApplication.Migrations
{
    using System;
    using VallaLio.Seed.NLayer.Data.EntityFramework;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class InitialCreate : EfMigration, IMigrationMetadata
    {
        /// <summary>
        /// Creates the whole first schema in one step. The order is not fixed by dependencies:
        /// Product is declared before Company and Unit, which it references.
        /// </summary>
        public override void Up()
        {
            // Each Category row pairs an AncestorId with a DescendantId, and both point back into
            // Category. Neither self-reference cascades. A category named as ancestor or
            // descendant by any other row can't be deleted until that row goes.
            CreateTable(
                "dbo.Category",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        AncestorId = c.Int(nullable: false),
                        DescendantId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Category", t => t.AncestorId)
                .ForeignKey("dbo.Category", t => t.DescendantId)
                .Indexes(t => t.AncestorId, t => t.DescendantId);
            
            // Audit header. Action holds at most one character. Timestamp keeps its offset, with
            // seven fractional digits (100-nanosecond steps). AuthenticationId has no foreign key,
            // so an audit row neither blocks nor follows the deletion of whatever that id names.
            CreateTable(
                "dbo.EntityAudit",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Timestamp = c.DateTimeOffset(nullable: false, precision: 7),
                        Action = c.String(nullable: false, maxLength: 1),
                        ClassName = c.String(nullable: false, maxLength: 200),
                        OriginalObject = c.String(),
                        NewObject = c.String(),
                        AuthenticationId = c.Int(nullable: false),
                        Author = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Ties one audit to the ids of the entities it touched. EntityId has no foreign key,
            // so it can name a row of any table. The key (EntityAuditId, EntityId) allows each
            // entity only once per audit. Deleting an EntityAudit deletes its rows here.
            CreateTable(
                "dbo.EntityAuditEntity",
                c => new
                    {
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.EntityAudit", t => t.EntityAuditId, cascadeDelete: true)
                .Indexes(t => t.EntityAuditId);
            
            // Deleting a Category, Company or Unit deletes its products through the cascades. Down
            // drops the CategoryId and CompanyId indexes by column and the Title index by the name
            // EXT_Index_Product_Title. Renaming that index means changing both methods.
            CreateTable(
                "dbo.Product",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Alias = c.String(),
                        Title = c.String(nullable: false, maxLength: 150),
                        Description = c.String(maxLength: 500),
                        Logo = c.Binary(),
                        CategoryId = c.Int(nullable: false),
                        CompanyId = c.Int(nullable: false),
                        UnitId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Category", t => t.CategoryId, cascadeDelete: true)
                .ForeignKey("dbo.Company", t => t.CompanyId, cascadeDelete: true)
                .ForeignKey("dbo.Unit", t => t.UnitId, cascadeDelete: true)
                .Indexes(t => t.CategoryId, t => t.CompanyId, t => t.Title, unique: true, name: "EXT_Index_Product_Title")
                .Indexes(t => t.UnitId);
            
            // The key is (Id, CompanyId) even though Id alone is an identity. A second unique
            // index holds the same pair as (CompanyId, Id), the order in which Account and
            // CompanyUser list their composite foreign keys. FullName is unique across all
            // companies, not per company: two companies can't each have an institution of the same
            // name. Deleting a Company deletes its institutions.
            CreateTable(
                "dbo.Institution",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Alias = c.String(),
                        FullName = c.String(nullable: false, maxLength: 150),
                        Logo = c.Binary(),
                        CompanyId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Id, t.CompanyId })
                .ForeignKey("dbo.Company", t => t.CompanyId, cascadeDelete: true)
                .Indexes(t => t.FullName, unique: true, name: "EXT_Index_Institution_FullName")
                .Indexes(t => new { t.CompanyId, t.Id }, unique: true, name: "EXT_Index_Institution_CompanyId_Id");
            
            // FullName is unique across the table, so inserting a second company with an existing
            // name fails. Product, Institution, CompanyUser and Company_EntityAuditEntity cascade
            // a Company delete, but Account does not. A company that still has accounts can't be
            // deleted.
            CreateTable(
                "dbo.Company",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Alias = c.String(),
                        FullName = c.String(nullable: false, maxLength: 150),
                        Logo = c.Binary(),
                    })
                .PrimaryKey(t => t.Id)
                .Indexes(t => t.FullName, unique: true, name: "EXT_Index_Company_FullName");
            
            // Each movement points at up to three accounts. AccountId is required; AccountFromId
            // and AccountToId are optional. None of these cascades, so an Account used by a
            // movement in any of the three roles can't be deleted. Type and Status are plain ints
            // with named, non-unique indexes, and Down drops those indexes by the same names.
            // Generated, Due and CreatedDate are separate required timestamps, and nothing here
            // orders them.
            CreateTable(
                "dbo.AccountMovement",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Type = c.Int(nullable: false),
                        Status = c.Int(nullable: false),
                        Generated = c.DateTimeOffset(nullable: false, precision: 7),
                        Due = c.DateTimeOffset(nullable: false, precision: 7),
                        Description = c.String(),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        AccountId = c.Int(nullable: false),
                        AccountFromId = c.Int(),
                        AccountToId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Account", t => t.AccountId)
                .ForeignKey("dbo.Account", t => t.AccountFromId)
                .ForeignKey("dbo.Account", t => t.AccountToId)
                .Indexes(t => t.Type, name: "EXT_Index_AccountMovement_Type")
                .Indexes(t => t.Status, name: "EXT_Index_AccountMovement_Status");
            
            // Balance, Credit and Debit are independent required ints. The schema enforces no
            // relation among them, so keeping them consistent rests on the code that writes them.
            // Both composite foreign keys reuse CompanyId, so the account's institution and its
            // user must belong to the account's own company. None of Account's foreign keys
            // cascades. AccountStatusId and AccountTypeId are optional, and CardId is required
            // with at most 36 characters.
            CreateTable(
                "dbo.Account",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        CardId = c.String(nullable: false, maxLength: 36),
                        Balance = c.Int(nullable: false),
                        Credit = c.Int(nullable: false),
                        Debit = c.Int(nullable: false),
                        CompanyId = c.Int(nullable: false),
                        InstitutionId = c.Int(nullable: false),
                        CompanyUserId = c.Int(nullable: false),
                        AccountStatusId = c.Int(),
                        AccountTypeId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Company", t => t.CompanyId)
                .ForeignKey("dbo.Institution", t => new { t.CompanyId, t.InstitutionId })
                .ForeignKey("dbo.CompanyUser", t => new { t.CompanyId, t.CompanyUserId })
                .ForeignKey("dbo.AccountStatus", t => t.AccountStatusId)
                .ForeignKey("dbo.AccountType", t => t.AccountTypeId)
                .Indexes(t => t.CompanyId)
                .Indexes(t => new { t.CompanyId, t.InstitutionId })
                .Indexes(t => new { t.CompanyId, t.CompanyUserId })
                .Indexes(t => t.AccountStatusId)
                .Indexes(t => t.AccountTypeId);
            
            // Sign-in fields are stored inline as Authentication_* columns instead of a link to a
            // row in Authentication. Authentication_Id here is a plain required int, not an
            // identity. The key is (Id, CompanyId), and the unique (CompanyId, Id) index matches
            // the company-first order used by the self-reference and by
            // CompanyUser_EntityAuditEntity.
            CreateTable(
                "dbo.CompanyUser",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Alias = c.String(),
                        Photo = c.Binary(),
                        Sex = c.Int(nullable: false),
                        InstitutionId = c.Int(),
                        CompanyUserStatusId = c.Int(),
                        CompanyUserRoleId = c.Int(nullable: false),
                        CompanyId = c.Int(nullable: false),
                        CompanyUserRelatedId = c.Int(),
                        Authentication_Id = c.Int(nullable: false),
                        Authentication_CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Authentication_FirstName = c.String(nullable: false, maxLength: 50),
                        Authentication_LastName = c.String(nullable: false, maxLength: 50),
                        Authentication_Birthdate = c.DateTime(nullable: false),
                        Authentication_NationalRegistrationId = c.Long(nullable: false),
                        Authentication_CountryId = c.Int(nullable: false),
                        Authentication_Email_Address = c.String(nullable: false, maxLength: 50),
                        Authentication_Password = c.String(),
                        Authentication_MobilePhone_Number = c.String(nullable: false, maxLength: 50),
                        Authentication_Username = c.String(nullable: false, maxLength: 50),
                    })
                .PrimaryKey(t => new { t.Id, t.CompanyId })
                .ForeignKey("dbo.Company", t => t.CompanyId, cascadeDelete: true)
                .ForeignKey("dbo.Institution", t => new { t.CompanyId, t.InstitutionId })
                .ForeignKey("dbo.CompanyUserRole", t => t.CompanyUserRoleId)
                .ForeignKey("dbo.CompanyUserStatus", t => t.CompanyUserStatusId)
                .ForeignKey("dbo.CompanyUser", t => new { t.CompanyId, t.CompanyUserRelatedId })
                .ForeignKey("dbo.Country", t => t.Authentication_CountryId)
                .Indexes(t => new { t.CompanyId, t.Authentication_MobilePhone_Number }, unique: true, name: "EXT_Index_CompanyUser_MobilePhoneNumber")
                .Indexes(t => new { t.CompanyId, t.Authentication_Username }, unique: true, name: "EXT_Index_CompanyUser_Authentication_Username")
                .Indexes(t => new { t.CompanyId, t.InstitutionId })
                .Indexes(t => t.Authentication_CountryId)
                .Indexes(t => new { t.CompanyId, t.CompanyUserRelatedId })
                .Indexes(t => new { t.CompanyId, t.Id }, unique: true, name: "EXT_Index_CompanyUser_CompanyId_Id")
                .Indexes(t => t.CompanyUserRoleId)
                .Indexes(t => t.CompanyUserStatusId);
            
            // Pairs a credit movement with a debit movement and an Amount. Both ids are required.
            // Neither foreign key cascades, so neither movement can be deleted while a row here
            // names it. Nothing keeps the same pair from appearing twice.
            CreateTable(
                "dbo.AccountMovementExpiration",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        AccountMovementCreditId = c.Int(nullable: false),
                        AccountMovementDebitId = c.Int(nullable: false),
                        Amount = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.AccountMovement", t => t.AccountMovementCreditId)
                .ForeignKey("dbo.AccountMovement", t => t.AccountMovementDebitId)
                .Indexes(t => t.AccountMovementCreditId)
                .Indexes(t => t.AccountMovementDebitId);
            
            // Each confirmation names one origin movement. Several may name the same movement,
            // since only Id is unique. There is no cascade, so a movement can't be deleted while
            // confirmations of it remain.
            CreateTable(
                "dbo.AccountMovementConfirmation",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        AccountMovementOriginId = c.Int(nullable: false),
                        Generated = c.DateTimeOffset(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.AccountMovement", t => t.AccountMovementOriginId)
                .Indexes(t => t.AccountMovementOriginId);
            
            // Both columns point into AccountMovement, but only AccountMovementReferenceId
            // cascades. Deleting that movement removes the row here. The movement in
            // AccountMovementId can't be deleted while the row exists. Only the cascading column
            // gets an index.
            CreateTable(
                "dbo.AccountMovementReference",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        AccountMovementId = c.Int(nullable: false),
                        AccountMovementReferenceId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.AccountMovement", t => t.AccountMovementReferenceId, cascadeDelete: true)
                .ForeignKey("dbo.AccountMovement", t => t.AccountMovementId)
                .Indexes(t => t.AccountMovementReferenceId);
            
            // This and the link tables after it share one shape: an owner key plus (EntityAuditId,
            // EntityId), all of which form the primary key. Deleting the owner cascades to its
            // links. The foreign key to EntityAuditEntity does not cascade, so an audit entry
            // still linked from any of these tables can't be deleted. Neither can its EntityAudit,
            // whose cascade would reach that entry.
            CreateTable(
                "dbo.Product_EntityAuditEntity",
                c => new
                    {
                        ProductId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.ProductId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.Product", t => t.ProductId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.ProductId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // Deleting an Account cascades to its rows here, but none of Account's own foreign
            // keys cascades, so deleting a company, institution, user, status or type never
            // reaches this table. AccountMovement references Account without cascade in all three
            // of its account columns. That means an account with any movement can't be deleted,
            // and its audit links here stay until every such movement is gone.
            CreateTable(
                "dbo.Account_EntityAuditEntity",
                c => new
                    {
                        AccountId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.AccountId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.Account", t => t.AccountId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.AccountId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // Rows here go when their AccountMovement is deleted. That delete is blocked while the
            // movement is named by an AccountMovementExpiration as credit or debit, by an
            // AccountMovementConfirmation, or as AccountMovementId of an AccountMovementReference.
            // Being named as AccountMovementReferenceId does not block it, because that reference
            // row cascades away with the movement.
            CreateTable(
                "dbo.AccountMovement_EntityAuditEntity",
                c => new
                    {
                        AccountMovementId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.AccountMovementId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.AccountMovement", t => t.AccountMovementId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.AccountMovementId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // Nothing cascades into AccountMovementExpiration, so its rows here are removed only
            // by deleting the expiration row itself. That delete has to come before either of its
            // two movements can be deleted.
            CreateTable(
                "dbo.AccountMovementExpiration_EntityAuditEntity",
                c => new
                    {
                        AccountMovementExpirationId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.AccountMovementExpirationId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.AccountMovementExpiration", t => t.AccountMovementExpirationId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.AccountMovementExpirationId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // As with expirations, no cascade reaches AccountMovementConfirmation. Its audit links
            // leave only with an explicit delete of the confirmation, and that delete must come
            // before the origin movement can be deleted.
            CreateTable(
                "dbo.AccountMovementConfirmation_EntityAuditEntity",
                c => new
                    {
                        AccountMovementConfirmationId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.AccountMovementConfirmationId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.AccountMovementConfirmation", t => t.AccountMovementConfirmationId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.AccountMovementConfirmationId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // This link table sits at the end of a two-step cascade. Example: deleting movement 7
            // where reference row 3 has AccountMovementReferenceId = 7 deletes row 3, and then row
            // 3's links here. If row 3 instead had AccountMovementId = 7, the movement delete
            // would fail and nothing would be removed.
            CreateTable(
                "dbo.AccountMovementReference_EntityAuditEntity",
                c => new
                    {
                        AccountMovementReferenceId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.AccountMovementReferenceId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.AccountMovementReference", t => t.AccountMovementReferenceId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.AccountMovementReferenceId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // Unlike the other link tables, this one does not cascade from its owner. An
            // Institution with audit links can't be deleted, and neither can a Company whose
            // cascade reaches such an Institution. The foreign key and index use
            // (InstitutionCompanyId, InstitutionId), company first, while the primary key lists
            // the same columns in that order too.
            CreateTable(
                "dbo.Institution_EntityAuditEntity",
                c => new
                    {
                        InstitutionCompanyId = c.Int(nullable: false),
                        InstitutionId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.InstitutionCompanyId, t.InstitutionId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.Institution", t => new { t.InstitutionCompanyId, t.InstitutionId })
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => new { t.InstitutionCompanyId, t.InstitutionId })
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // A Company delete reaches this table directly. It also reaches the Product,
            // Institution and CompanyUser rows, and through them their link tables. The delete
            // runs as one statement, so any blocked branch makes the whole delete fail and leaves
            // these rows in place. An Account of the company or an Institution_EntityAuditEntity
            // row of one of its institutions is enough to block it.
            CreateTable(
                "dbo.Company_EntityAuditEntity",
                c => new
                    {
                        CompanyId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.CompanyId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.Company", t => t.CompanyId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.CompanyId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // A Category delete removes its rows here. Through Product's cascading CategoryId, it
            // also removes every product in the category together with that product's
            // Product_EntityAuditEntity rows.
            CreateTable(
                "dbo.Category_EntityAuditEntity",
                c => new
                    {
                        CategoryId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.CategoryId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.Category", t => t.CategoryId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.CategoryId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // Rows here follow their Country. The same Country delete reaches
            // State_EntityAuditEntity through State, City_EntityAuditEntity through State and then
            // City, and Authentication_EntityAuditEntity through Authentication, so four link
            // tables can lose rows in a single delete.
            CreateTable(
                "dbo.Country_EntityAuditEntity",
                c => new
                    {
                        CountryId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.CountryId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.Country", t => t.CountryId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.CountryId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // These rows go when their State is deleted, either directly or as part of a Country
            // delete that cascades into State.
            CreateTable(
                "dbo.State_EntityAuditEntity",
                c => new
                    {
                        StateId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.StateId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.State", t => t.StateId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.StateId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // City sits two cascade steps below Country, so rows here go when the city, its state
            // or its country is deleted. Example: deleting a country with two states of three
            // cities each removes the links of six cities here, along with the links of the two
            // states and of the country.
            CreateTable(
                "dbo.City_EntityAuditEntity",
                c => new
                    {
                        CityId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.CityId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.City", t => t.CityId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.CityId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // The primary key lists CompanyUserId before CompanyUserCompanyId. The foreign key and
            // its index use the company-first order (CompanyUserCompanyId, CompanyUserId). Down
            // drops that index by the same company-first column list, so the two must stay in
            // step.
            CreateTable(
                "dbo.CompanyUser_EntityAuditEntity",
                c => new
                    {
                        CompanyUserId = c.Int(nullable: false),
                        CompanyUserCompanyId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.CompanyUserId, t.CompanyUserCompanyId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.CompanyUser", t => new { t.CompanyUserCompanyId, t.CompanyUserId }, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => new { t.CompanyUserCompanyId, t.CompanyUserId })
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // CompanyUser.CompanyUserRoleId is required and does not cascade, so a role held by
            // any user can't be deleted. Only the delete of an unused role reaches its rows here.
            CreateTable(
                "dbo.CompanyUserRole_EntityAuditEntity",
                c => new
                    {
                        CompanyUserRoleId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.CompanyUserRoleId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.CompanyUserRole", t => t.CompanyUserRoleId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.CompanyUserRoleId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // CompanyUser.CompanyUserStatusId is optional. A status blocked by its users becomes
            // deletable once those users point to another status or hold null, and its delete then
            // removes these rows.
            CreateTable(
                "dbo.CompanyUserStatus_EntityAuditEntity",
                c => new
                    {
                        CompanyUserStatusId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.CompanyUserStatusId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.CompanyUserStatus", t => t.CompanyUserStatusId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.CompanyUserStatusId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // The owner here is the standalone Authentication table, not the Authentication_Id
            // column inlined in CompanyUser, so deleting a CompanyUser leaves these rows alone.
            // They go with their Authentication row, including when a Country delete cascades
            // through Authentication.
            CreateTable(
                "dbo.Authentication_EntityAuditEntity",
                c => new
                    {
                        AuthenticationId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.AuthenticationId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.Authentication", t => t.AuthenticationId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.AuthenticationId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // Account.AccountStatusId is optional and does not cascade. A status becomes deletable
            // once no account refers to it, and these links then go with it.
            CreateTable(
                "dbo.AccountStatus_EntityAuditEntity",
                c => new
                    {
                        AccountStatusId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.AccountStatusId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.AccountStatus", t => t.AccountStatusId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.AccountStatusId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // The same rule applies as for statuses: an account type can be deleted, taking its
            // links here with it, only while no Account names it in AccountTypeId.
            CreateTable(
                "dbo.AccountType_EntityAuditEntity",
                c => new
                    {
                        AccountTypeId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.AccountTypeId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.AccountType", t => t.AccountTypeId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.AccountTypeId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // Rows here go with their Unit. The same delete reaches Product_EntityAuditEntity
            // through each product of the unit, but it stops there: the EntityAuditEntity rows
            // those links named remain.
            CreateTable(
                "dbo.Unit_EntityAuditEntity",
                c => new
                    {
                        UnitId = c.Int(nullable: false),
                        EntityAuditId = c.Int(nullable: false),
                        EntityId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.UnitId, t.EntityAuditId, t.EntityId })
                .ForeignKey("dbo.Unit", t => t.UnitId, cascadeDelete: true)
                .ForeignKey("dbo.EntityAuditEntity", t => new { t.EntityAuditId, t.EntityId })
                .Indexes(t => t.UnitId)
                .Indexes(t => new { t.EntityAuditId, t.EntityId });
            
            // A standalone sign-in table with its own identity Id, separate from the columns
            // inlined into CompanyUser. It has no unique index on Username or mobile number,
            // unlike CompanyUser. Deleting a Country deletes its Authentication rows and, by
            // cascade, their Authentication_EntityAuditEntity links.
            CreateTable(
                "dbo.Authentication",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        FirstName = c.String(nullable: false, maxLength: 50),
                        LastName = c.String(nullable: false, maxLength: 50),
                        Birthdate = c.DateTime(nullable: false),
                        NationalRegistrationId = c.Long(nullable: false),
                        CountryId = c.Int(nullable: false),
                        Email_Address = c.String(nullable: false, maxLength: 50),
                        Password = c.String(),
                        MobilePhone_Number = c.String(nullable: false, maxLength: 50),
                        Username = c.String(nullable: false, maxLength: 50),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Country", t => t.CountryId, cascadeDelete: true)
                .Indexes(t => t.CountryId);
            
            // AccountStatus, AccountType, CompanyUserRole and CompanyUserStatus share this shape,
            // with optional Alias and Logo. Deleting one that an Account or CompanyUser still
            // references fails, because those references don't cascade.
            CreateTable(
                "dbo.AccountStatus",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Alias = c.String(),
                        Logo = c.Binary(),
                    })
                .PrimaryKey(t => t.Id);
            
            // No index is declared on Alias, so two account types may share one. Because
            // Account.AccountTypeId is optional, accounts can be inserted before any type exists.
            CreateTable(
                "dbo.AccountType",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Alias = c.String(),
                        Logo = c.Binary(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Deleting a Unit deletes every Product that uses it, along with those products' audit
            // links.
            CreateTable(
                "dbo.Unit",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Description = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Name is non-Unicode, so characters outside the column collation's code page are not
            // kept as given. Localized seed names must fit that code page. Deleting a Country
            // cascades to its states, their cities, its Authentication rows and their audit links.
            // It fails while a CompanyUser names the country in Authentication_CountryId.
            CreateTable(
                "dbo.Country",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Name = c.String(nullable: false, unicode: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // CompanyUser.CompanyUserRoleId is required, so at least one role row must exist
            // before any CompanyUser can be inserted.
            CreateTable(
                "dbo.CompanyUserRole",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Alias = c.String(),
                        Logo = c.Binary(),
                    })
                .PrimaryKey(t => t.Id);
            
            // CompanyUserStatusId is optional on CompanyUser, so unlike roles, statuses may be
            // inserted after the users and assigned later.
            CreateTable(
                "dbo.CompanyUserStatus",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        Alias = c.String(),
                        Logo = c.Binary(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Name is non-Unicode, like Country.Name. Deleting a State deletes its cities and
            // their audit links.
            CreateTable(
                "dbo.State",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, unicode: false),
                        CountryId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Country", t => t.CountryId, cascadeDelete: true)
                .Indexes(t => t.CountryId);
            
            // Name is non-Unicode, and City has no CreatedDate, unlike most tables here.
            CreateTable(
                "dbo.City",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, unicode: false),
                        StateId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.State", t => t.StateId, cascadeDelete: true)
                .Indexes(t => t.StateId);
            
        }
        
        /// <summary>
        /// Runs in three phases: foreign keys, then indexes, then tables. No table is dropped while
        /// a constraint still refers to it. Anything added to Up needs its matching drop here, in
        /// the matching phase.
        /// </summary>
        public override void Down()
        {
            // Within this pass the drops can come in any order, because removing one constraint
            // never depends on another. What matters is that all of them come before the table
            // drops. Each call names the dependent table, the column or columns, and the principal
            // table, and the constraint's default name is rebuilt from these.
            DropForeignKey("dbo.State", "CountryId", "dbo.Country");
            // Removes City's cascading reference to State. State's only other incoming key, from
            // its audit link table, goes a few drops further on.
            DropForeignKey("dbo.City", "StateId", "dbo.State");
            // This is the inline sign-in column's reference to Country, the key that made a
            // Country delete fail while a CompanyUser still named the country.
            DropForeignKey("dbo.CompanyUser", "Authentication_CountryId", "dbo.Country");
            // Composite keys are passed as a column array in the same order as in Up's ForeignKey
            // call, (EntityAuditId, EntityId). The rebuilt constraint name depends on that order.
            DropForeignKey("dbo.Country_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            // Drops the cascading owner key of the country link table. Each link table below loses
            // the same pair: its key into EntityAuditEntity and its key to its owner.
            DropForeignKey("dbo.Country_EntityAuditEntity", "CountryId", "dbo.Country");
            DropForeignKey("dbo.State_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            DropForeignKey("dbo.State_EntityAuditEntity", "StateId", "dbo.State");
            // Authentication's cascading key to Country. After this drop no foreign key into
            // Country remains: State's, CompanyUser's and the link table's are already gone.
            DropForeignKey("dbo.Authentication", "CountryId", "dbo.Country");
            DropForeignKey("dbo.Authentication_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            // AuthenticationId here refers to the standalone table's identity Id. This was the
            // cascading key from Authentication into its link rows.
            DropForeignKey("dbo.Authentication_EntityAuditEntity", "AuthenticationId", "dbo.Authentication");
            DropForeignKey("dbo.CompanyUserStatus_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            DropForeignKey("dbo.CompanyUserStatus_EntityAuditEntity", "CompanyUserStatusId", "dbo.CompanyUserStatus");
            DropForeignKey("dbo.CompanyUserRole_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            DropForeignKey("dbo.CompanyUserRole_EntityAuditEntity", "CompanyUserRoleId", "dbo.CompanyUserRole");
            DropForeignKey("dbo.CompanyUser_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            // The columns go company first, (CompanyUserCompanyId, CompanyUserId), as in Up's
            // ForeignKey and not in the primary key's order. Listing them the other way would
            // rebuild a name that no constraint has.
            DropForeignKey("dbo.CompanyUser_EntityAuditEntity", new[] { "CompanyUserCompanyId", "CompanyUserId" }, "dbo.CompanyUser");
            DropForeignKey("dbo.Unit_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            // Unit's link table loses its owner key. Unit is still referenced by Product until
            // Product's UnitId key is dropped further down.
            DropForeignKey("dbo.Unit_EntityAuditEntity", "UnitId", "dbo.Unit");
            DropForeignKey("dbo.AccountType_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            DropForeignKey("dbo.AccountType_EntityAuditEntity", "AccountTypeId", "dbo.AccountType");
            DropForeignKey("dbo.AccountStatus_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            DropForeignKey("dbo.AccountStatus_EntityAuditEntity", "AccountStatusId", "dbo.AccountStatus");
            DropForeignKey("dbo.City_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            // With City's own key to State already dropped, this removes the last key into City.
            DropForeignKey("dbo.City_EntityAuditEntity", "CityId", "dbo.City");
            DropForeignKey("dbo.Category_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            // After this drop, Category is still referenced by Product and by its own two
            // self-references. Those keys are dropped near the end of the pass.
            DropForeignKey("dbo.Category_EntityAuditEntity", "CategoryId", "dbo.Category");
            DropForeignKey("dbo.Company_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            DropForeignKey("dbo.Company_EntityAuditEntity", "CompanyId", "dbo.Company");
            DropForeignKey("dbo.Institution_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            // This is the one link table whose owner key did not cascade. Its columns are given
            // company first, as in Up.
            DropForeignKey("dbo.Institution_EntityAuditEntity", new[] { "InstitutionCompanyId", "InstitutionId" }, "dbo.Institution");
            DropForeignKey("dbo.AccountMovementReference_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            // Together with the drop above it, this removes the last incoming key of
            // AccountMovementReference. That table's own two keys into AccountMovement go a few
            // drops later.
            DropForeignKey("dbo.AccountMovementReference_EntityAuditEntity", "AccountMovementReferenceId", "dbo.AccountMovementReference");
            DropForeignKey("dbo.AccountMovementConfirmation_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            DropForeignKey("dbo.AccountMovementConfirmation_EntityAuditEntity", "AccountMovementConfirmationId", "dbo.AccountMovementConfirmation");
            DropForeignKey("dbo.AccountMovementExpiration_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            DropForeignKey("dbo.AccountMovementExpiration_EntityAuditEntity", "AccountMovementExpirationId", "dbo.AccountMovementExpiration");
            DropForeignKey("dbo.AccountMovement_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            // AccountMovement's cascading key into its link rows. The movement is still referenced
            // by the reference, confirmation and expiration tables until their keys are dropped
            // below.
            DropForeignKey("dbo.AccountMovement_EntityAuditEntity", "AccountMovementId", "dbo.AccountMovement");
            DropForeignKey("dbo.Account_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            DropForeignKey("dbo.Account_EntityAuditEntity", "AccountId", "dbo.Account");
            DropForeignKey("dbo.Product_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" }, "dbo.EntityAuditEntity");
            // Product's link key. Product's three outgoing keys, to Unit, Company and Category,
            // are dropped later in this pass.
            DropForeignKey("dbo.Product_EntityAuditEntity", "ProductId", "dbo.Product");
            // AccountMovementReference has two keys into the same table, so each is found by its
            // column name. This is the non-cascading one.
            DropForeignKey("dbo.AccountMovementReference", "AccountMovementId", "dbo.AccountMovement");
            // The cascading key. Dropping it ends the two-step cascade from a movement through its
            // reference rows.
            DropForeignKey("dbo.AccountMovementReference", "AccountMovementReferenceId", "dbo.AccountMovement");
            // The confirmation's only foreign key. After this drop, confirmations no longer keep a
            // movement from being deleted.
            DropForeignKey("dbo.AccountMovementConfirmation", "AccountMovementOriginId", "dbo.AccountMovement");
            // The debit side of the expiration pairing.
            DropForeignKey("dbo.AccountMovementExpiration", "AccountMovementDebitId", "dbo.AccountMovement");
            // The credit side. With both gone, AccountMovementExpiration keeps only its primary
            // key until the table itself is dropped.
            DropForeignKey("dbo.AccountMovementExpiration", "AccountMovementCreditId", "dbo.AccountMovement");
            // AccountMovement has three keys into Account, and like the reference table's pair,
            // each is found by its own column. This is the optional destination.
            DropForeignKey("dbo.AccountMovement", "AccountToId", "dbo.Account");
            // The optional source account.
            DropForeignKey("dbo.AccountMovement", "AccountFromId", "dbo.Account");
            // CompanyUser's self-reference, given as (CompanyId, CompanyUserRelatedId) in the same
            // company-first order as in Up.
            DropForeignKey("dbo.CompanyUser", new[] { "CompanyId", "CompanyUserRelatedId" }, "dbo.CompanyUser");
            // The required AccountId key. After it, Account has no incoming key left, because its
            // link table's key was dropped earlier.
            DropForeignKey("dbo.AccountMovement", "AccountId", "dbo.Account");
            DropForeignKey("dbo.Account", "AccountTypeId", "dbo.AccountType");
            // Account's composite key into CompanyUser shares CompanyId with its key into
            // Institution, which is why both arrays begin with CompanyId.
            DropForeignKey("dbo.Account", new[] { "CompanyId", "CompanyUserId" }, "dbo.CompanyUser");
            // The optional status key of CompanyUser.
            DropForeignKey("dbo.CompanyUser", "CompanyUserStatusId", "dbo.CompanyUserStatus");
            // The required role key, the one that kept used roles from being deleted.
            DropForeignKey("dbo.CompanyUser", "CompanyUserRoleId", "dbo.CompanyUserRole");
            // Account and CompanyUser both reference Institution with the same column array
            // (CompanyId, InstitutionId). Only the dependent table in each call tells the two
            // constraints apart.
            DropForeignKey("dbo.Account", new[] { "CompanyId", "InstitutionId" }, "dbo.Institution");
            // After this drop no key into Institution remains: the link table's owner key and
            // Account's key are already gone.
            DropForeignKey("dbo.CompanyUser", new[] { "CompanyId", "InstitutionId" }, "dbo.Institution");
            DropForeignKey("dbo.Account", "AccountStatusId", "dbo.AccountStatus");
            // Account's plain key to Company, the one that made a company with accounts
            // undeletable.
            DropForeignKey("dbo.Account", "CompanyId", "dbo.Company");
            // CompanyUser's cascading key to Company.
            DropForeignKey("dbo.CompanyUser", "CompanyId", "dbo.Company");
            // Institution's cascading key to Company.
            DropForeignKey("dbo.Institution", "CompanyId", "dbo.Company");
            // Product's cascading key to Unit. After it, no key into Unit remains.
            DropForeignKey("dbo.Product", "UnitId", "dbo.Unit");
            // With Product's key dropped, nothing refers to Company anymore.
            // Company_EntityAuditEntity's owner key was dropped earlier.
            DropForeignKey("dbo.Product", "CompanyId", "dbo.Company");
            // Product's cascading key to Category. Only Category's two self-references remain
            // pointing at it.
            DropForeignKey("dbo.Product", "CategoryId", "dbo.Category");
            // Category's two self-references point to the same table, so each is found by its
            // column, as with AccountMovement's keys.
            DropForeignKey("dbo.Category", "DescendantId", "dbo.Category");
            DropForeignKey("dbo.Category", "AncestorId", "dbo.Category");
            // The last drop of this pass: EntityAuditEntity's cascading key to EntityAudit. Every
            // link table's key into EntityAuditEntity is already gone, so no foreign key remains
            // in the schema.
            DropForeignKey("dbo.EntityAuditEntity", "EntityAuditId", "dbo.EntityAudit");
            // An index given as a column array is found by the default name built from those
            // columns. Indexes named in Up are dropped by their EXT_ names instead, so a renamed
            // index must be renamed here as well.
            DropIndex("dbo.City", new[] { "StateId" });
            // As with the foreign keys, dropping one index never depends on another, so the order
            // within this pass is free.
            DropIndex("dbo.State", new[] { "CountryId" });
            // Composite index arrays must repeat Up's column order so that they rebuild the same
            // default name.
            DropIndex("dbo.CompanyUser_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.CompanyUser_EntityAuditEntity", new[] { "CompanyUserCompanyId", "CompanyUserId" });
            DropIndex("dbo.City_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.City_EntityAuditEntity", new[] { "CityId" });
            DropIndex("dbo.State_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.State_EntityAuditEntity", new[] { "StateId" });
            DropIndex("dbo.Country_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.Country_EntityAuditEntity", new[] { "CountryId" });
            DropIndex("dbo.Category_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.Category_EntityAuditEntity", new[] { "CategoryId" });
            DropIndex("dbo.Company_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.Company_EntityAuditEntity", new[] { "CompanyId" });
            DropIndex("dbo.Institution_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            // The Institution link table's owner index, given company first as declared in Up.
            DropIndex("dbo.Institution_EntityAuditEntity", new[] { "InstitutionCompanyId", "InstitutionId" });
            DropIndex("dbo.AccountMovementReference_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.AccountMovementReference_EntityAuditEntity", new[] { "AccountMovementReferenceId" });
            DropIndex("dbo.AccountMovementConfirmation_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.AccountMovementConfirmation_EntityAuditEntity", new[] { "AccountMovementConfirmationId" });
            DropIndex("dbo.AccountMovementExpiration_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.AccountMovementExpiration_EntityAuditEntity", new[] { "AccountMovementExpirationId" });
            DropIndex("dbo.AccountMovement_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.AccountMovement_EntityAuditEntity", new[] { "AccountMovementId" });
            DropIndex("dbo.Account_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.Account_EntityAuditEntity", new[] { "AccountId" });
            // The pair of index drops repeats for each link table: the (EntityAuditId, EntityId)
            // index and the owner-column index.
            DropIndex("dbo.Product_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.Product_EntityAuditEntity", new[] { "ProductId" });
            // Up gave AccountMovementReference only this index, so there is none on
            // AccountMovementId to drop.
            DropIndex("dbo.AccountMovementReference", new[] { "AccountMovementReferenceId" });
            // The only non-key index of AccountMovementConfirmation.
            DropIndex("dbo.AccountMovementConfirmation", new[] { "AccountMovementOriginId" });
            DropIndex("dbo.AccountMovementExpiration", new[] { "AccountMovementDebitId" });
            // The expiration table's credit and debit indexes are dropped one by one, just as Up
            // declared them one by one.
            DropIndex("dbo.AccountMovementExpiration", new[] { "AccountMovementCreditId" });
            DropIndex("dbo.CompanyUser", new[] { "CompanyUserStatusId" });
            DropIndex("dbo.CompanyUser", new[] { "CompanyUserRoleId" });
            // The unique (CompanyId, Id) index that the company-first composite keys into
            // CompanyUser line up with, dropped by its EXT_ name.
            DropIndex("dbo.CompanyUser", "EXT_Index_CompanyUser_CompanyId_Id");
            // Default-named index on the self-reference columns, company first.
            DropIndex("dbo.CompanyUser", new[] { "CompanyId", "CompanyUserRelatedId" });
            DropIndex("dbo.CompanyUser", new[] { "Authentication_CountryId" });
            DropIndex("dbo.CompanyUser", new[] { "CompanyId", "InstitutionId" });
            // The per-company username rule goes with this index. From here until the table is
            // dropped, two users of one company may share a username.
            DropIndex("dbo.CompanyUser", "EXT_Index_CompanyUser_Authentication_Username");
            // The same applies to the per-company mobile number rule.
            DropIndex("dbo.CompanyUser", "EXT_Index_CompanyUser_MobilePhoneNumber");
            DropIndex("dbo.Account", new[] { "AccountTypeId" });
            DropIndex("dbo.Account", new[] { "AccountStatusId" });
            DropIndex("dbo.Account", new[] { "CompanyId", "CompanyUserId" });
            DropIndex("dbo.Account", new[] { "CompanyId", "InstitutionId" });
            // Account's own CompanyId index, separate from the two composite indexes that also
            // begin with CompanyId.
            DropIndex("dbo.Account", new[] { "CompanyId" });
            // AccountMovement's two named indexes. Up gave its three account columns no index, so
            // none is dropped for them.
            DropIndex("dbo.AccountMovement", "EXT_Index_AccountMovement_Status");
            DropIndex("dbo.AccountMovement", "EXT_Index_AccountMovement_Type");
            // With this index gone, company names are no longer kept unique.
            DropIndex("dbo.Company", "EXT_Index_Company_FullName");
            // The (CompanyId, Id) index that the composite keys into Institution line up with.
            DropIndex("dbo.Institution", "EXT_Index_Institution_CompanyId_Id");
            // Ends the table-wide uniqueness of institution names.
            DropIndex("dbo.Institution", "EXT_Index_Institution_FullName");
            DropIndex("dbo.Product", new[] { "UnitId" });
            // Dropped by its EXT_ name. This index kept product titles unique across the whole
            // table.
            DropIndex("dbo.Product", "EXT_Index_Product_Title");
            DropIndex("dbo.Product", new[] { "CompanyId" });
            DropIndex("dbo.Product", new[] { "CategoryId" });
            DropIndex("dbo.Unit_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.Unit_EntityAuditEntity", new[] { "UnitId" });
            DropIndex("dbo.AccountType_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.AccountType_EntityAuditEntity", new[] { "AccountTypeId" });
            DropIndex("dbo.AccountStatus_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.AccountStatus_EntityAuditEntity", new[] { "AccountStatusId" });
            DropIndex("dbo.Authentication_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.Authentication_EntityAuditEntity", new[] { "AuthenticationId" });
            // The standalone Authentication table's only index apart from its primary key.
            DropIndex("dbo.Authentication", new[] { "CountryId" });
            DropIndex("dbo.CompanyUserStatus_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.CompanyUserStatus_EntityAuditEntity", new[] { "CompanyUserStatusId" });
            DropIndex("dbo.CompanyUserRole_EntityAuditEntity", new[] { "EntityAuditId", "EntityId" });
            DropIndex("dbo.CompanyUserRole_EntityAuditEntity", new[] { "CompanyUserRoleId" });
            // Category's two self-reference indexes are the last of this pass.
            DropIndex("dbo.Category", new[] { "DescendantId" });
            DropIndex("dbo.Category", new[] { "AncestorId" });
            // By this point every foreign key is gone, so the table order here no longer depends
            // on references between them.
            DropTable("dbo.City");
            // Each DropTable removes the table together with its rows, its primary key and any
            // constraint still on it, so Down has no separate primary-key drops.
            DropTable("dbo.State");
            DropTable("dbo.CompanyUserStatus");
            DropTable("dbo.CompanyUserRole");
            // Country goes after State and City, whose rows referred to it.
            DropTable("dbo.Country");
            DropTable("dbo.Unit");
            DropTable("dbo.AccountType");
            DropTable("dbo.AccountStatus");
            // The standalone sign-in table. CompanyUser's inline Authentication_* columns go only
            // when CompanyUser is dropped.
            DropTable("dbo.Authentication");
            // The link tables go next, each taking its composite primary key with it.
            DropTable("dbo.Unit_EntityAuditEntity");
            DropTable("dbo.AccountType_EntityAuditEntity");
            DropTable("dbo.AccountStatus_EntityAuditEntity");
            DropTable("dbo.Authentication_EntityAuditEntity");
            DropTable("dbo.CompanyUserStatus_EntityAuditEntity");
            DropTable("dbo.CompanyUserRole_EntityAuditEntity");
            // Its primary key listed CompanyUserId first, unlike its foreign key. Nothing in Down
            // has to repeat that order, because the key goes with the table.
            DropTable("dbo.CompanyUser_EntityAuditEntity");
            DropTable("dbo.City_EntityAuditEntity");
            DropTable("dbo.State_EntityAuditEntity");
            DropTable("dbo.Country_EntityAuditEntity");
            DropTable("dbo.Category_EntityAuditEntity");
            DropTable("dbo.Company_EntityAuditEntity");
            DropTable("dbo.Institution_EntityAuditEntity");
            DropTable("dbo.AccountMovementReference_EntityAuditEntity");
            DropTable("dbo.AccountMovementConfirmation_EntityAuditEntity");
            DropTable("dbo.AccountMovementExpiration_EntityAuditEntity");
            DropTable("dbo.AccountMovement_EntityAuditEntity");
            DropTable("dbo.Account_EntityAuditEntity");
            DropTable("dbo.Product_EntityAuditEntity");
            // The three tables that pointed into AccountMovement go before AccountMovement itself.
            DropTable("dbo.AccountMovementReference");
            DropTable("dbo.AccountMovementConfirmation");
            DropTable("dbo.AccountMovementExpiration");
            // Drops the users together with their inline sign-in data.
            DropTable("dbo.CompanyUser");
            // Account's Balance, Credit and Debit values go with the table.
            DropTable("dbo.Account");
            DropTable("dbo.AccountMovement");
            DropTable("dbo.Company");
            DropTable("dbo.Institution");
            DropTable("dbo.Product");
            // EntityAuditEntity goes just before the EntityAudit header it referenced.
            DropTable("dbo.EntityAuditEntity");
            DropTable("dbo.EntityAudit");
            // Category is the last table. Once it is gone, every table, key and index that Up
            // created has been removed.
            DropTable("dbo.Category");
        }
    }
}
