/*
 * Adds a non-null boolean column, isTariffExpired, to the autoSignSettings table of the SQLite
 * database, defaulting to false, and drops it again on rollback. EF Core runs Up when the
 * migration is applied and Down when it is reverted, so the two methods mirror each other exactly.
 * BuildTargetModel records the whole entity model as it stands once this migration is in place:
 * six entity types with their columns, keys and indexes, then the one-to-one relationships between
 * them. The property added in Up has to match its entry in that model, or the schema and the
 * recorded model drift apart.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TA.DB.Contexts;

#nullable disable

namespace TA.DB.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to SqliteContext, so only that context applies
    /// it. The Migration attribute's id starts with a timestamp, and that prefix fixes its place
    /// among the other migrations when they are sorted.
    /// </summary>
    [DbContext(typeof(SqliteContext))]
    [Migration("20251226130718_TariffExpiredFlag")]
    public class TariffExpiredFlag : Migration
    {
        /// <summary>
        /// The new column is non-nullable, so rows that already exist need a value. defaultValue
        /// false fills every existing autoSignSettings row with 0, and inserts that omit the column
        /// get 0 as well.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is typed INTEGER because the bool property is mapped to INTEGER here, as
            // the other flag columns in this model are, with false and true stored as 0 and 1.
            migrationBuilder.AddColumn<bool>(
                name: "isTariffExpired",
                table: "autoSignSettings",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Dropping the column discards every stored flag value. Applying Up again brings the
        /// column back with false in all rows, not with the values it held before.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "isTariffExpired",
                table: "autoSignSettings");
        }

        /// <summary>
        /// Entities are named by string, not by CLR type, so this snapshot describes the schema
        /// even if the model classes change later. Relationships are declared in a second pass,
        /// after all entities exist.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // The ProductVersion annotation records the EF Core tooling version that produced this
            // model.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.8");

            // The unique OrgId index allows at most one auto-import row per org. DirectoryPath has
            // a non-unique index, so two orgs may point at the same directory.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoImportSettings", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    b.Property<string>("DirectoryPath")
                        .IsRequired()
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("directoryPath");

                    // There is no HasColumnName here, so the column takes the property name
                    // IsDirectoryBad, unlike its camelCase siblings.
                    b.Property<bool>("IsDirectoryBad")
                        .HasColumnType("INTEGER");

                    // The database default of true is used whenever an insert leaves this column
                    // out.
                    b.Property<bool>("IsEnabled")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(true)
                        .HasColumnName("isEnabled");

                    b.Property<Guid>("OrgId")
                        .HasColumnType("TEXT")
                        .HasColumnName("orgId");

                    b.HasKey("Id");

                    b.HasIndex("DirectoryPath");

                    b.HasIndex("OrgId")
                        .IsUnique();

                    b.ToTable("autoImportSettings", (string)null);
                });

            // CertId and OrgId both carry unique indexes, so each certificate and each org appears
            // in at most one auto-sign settings row.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.AutoSignSettings", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid>("CertId")
                        .HasColumnType("TEXT")
                        .HasColumnName("certId");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    b.Property<bool>("IsEnabled")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(true)
                        .HasColumnName("isEnabled");

                    // This is the property the migration adds. Its type, default and column name
                    // must stay identical to the AddColumn call in Up. Because false is both the
                    // CLR default and the database default, a new row ends up false whether or not
                    // EF sends the value.
                    b.Property<bool>("IsTariffExpired")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("isTariffExpired");

                    b.Property<bool>("IsTokenExpired")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("isTokenExpired");

                    b.Property<Guid>("OrgId")
                        .HasColumnType("TEXT")
                        .HasColumnName("orgId");

                    b.HasKey("Id");

                    b.HasIndex("CertId")
                        .IsUnique();

                    b.HasIndex("OrgId")
                        .IsUnique();

                    b.ToTable("autoSignSettings", (string)null);
                });

            // The Cert table has a primary key and no secondary index. Its link to
            // AutoSignSettings is enforced by the unique CertId index on that table.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.Cert", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("Body")
                        .IsRequired()
                        .HasMaxLength(1024)
                        .HasColumnType("TEXT")
                        .HasColumnName("body");

                    b.Property<string>("CompanyInn")
                        .IsRequired()
                        .HasMaxLength(12)
                        .HasColumnType("TEXT")
                        .HasColumnName("companyInn");

                    b.Property<string>("CompanyName")
                        .IsRequired()
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("companyName");

                    // The ExpireDate property maps to a column with a different name, expDate. Raw
                    // SQL must use expDate.
                    b.Property<DateTime>("ExpireDate")
                        .HasColumnType("TEXT")
                        .HasColumnName("expDate");

                    b.Property<bool>("HasIntegratedLicense")
                        .HasColumnType("INTEGER")
                        .HasColumnName("hasIntegratedLicense");

                    b.Property<string>("OwnerGivenName")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("TEXT")
                        .HasColumnName("ownerGivenName");

                    b.Property<string>("OwnerSurName")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("TEXT")
                        .HasColumnName("ownerSurName");

                    b.Property<string>("Password")
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("password");

                    b.Property<string>("SearchString")
                        .IsRequired()
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("searchString");

                    // Status is a long stored as an INTEGER column with no default value.
                    b.Property<long>("Status")
                        .HasColumnType("INTEGER")
                        .HasColumnName("status");

                    // The Thumb property is stored in the column thumbprint, capped at 40
                    // characters.
                    b.Property<string>("Thumb")
                        .IsRequired()
                        .HasMaxLength(40)
                        .HasColumnType("TEXT")
                        .HasColumnName("thumbprint");

                    b.HasKey("Id");

                    b.ToTable("cert", (string)null);
                });

            // Org's indexes on OsAbonentId and SearchString are non-unique, so duplicate values
            // are allowed in both.
            modelBuilder.Entity("TA.DB.Abstractions.Models.Org", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    b.Property<string>("Inn")
                        .IsRequired()
                        .HasMaxLength(12)
                        .HasColumnType("TEXT")
                        .HasColumnName("inn");

                    b.Property<Guid>("OsAbonentId")
                        .HasColumnType("TEXT")
                        .HasColumnName("osAbonentId");

                    b.Property<string>("SearchString")
                        .IsRequired()
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("searchString");

                    b.Property<string>("ShortName")
                        .IsRequired()
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("shortName");

                    b.HasKey("Id");

                    b.HasIndex("OsAbonentId");

                    b.HasIndex("SearchString");

                    b.ToTable("org", (string)null);
                });

            // The unique OrgId index keeps one auth record per org. Both token columns allow up to
            // 2048 characters.
            modelBuilder.Entity("TA.DB.Abstractions.Models.OrgAuthInfo", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<string>("AccessToken")
                        .IsRequired()
                        .HasMaxLength(2048)
                        .HasColumnType("TEXT")
                        .HasColumnName("accessToken");

                    b.Property<DateTime>("AccessTokenExpTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("accessTokenExpTime");

                    // isExpired defaults to false, the same pattern as the token and tariff flags
                    // on autoSignSettings.
                    b.Property<bool>("IsExpired")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasDefaultValue(false)
                        .HasColumnName("isExpired");

                    b.Property<Guid>("OrgId")
                        .HasColumnType("TEXT")
                        .HasColumnName("orgId");

                    b.Property<string>("RefreshToken")
                        .IsRequired()
                        .HasMaxLength(2048)
                        .HasColumnType("TEXT")
                        .HasColumnName("refreshToken");

                    b.Property<DateTime>("RefreshTokenExpTime")
                        .HasColumnType("TEXT")
                        .HasColumnName("refreshTokenExpTime");

                    b.HasKey("Id");

                    b.HasIndex("OrgId")
                        .IsUnique();

                    b.ToTable("orgAuthInfo", (string)null);
                });

            // ProxyParams is the only entity here with an int key marked ValueGeneratedOnAdd, so
            // the database assigns the id on insert. It has no relationship to any other entity.
            modelBuilder.Entity("TA.DB.Abstractions.Models.ProxyParams", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<string>("Address")
                        .IsRequired()
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT")
                        .HasColumnName("address");

                    // ConnectionProtocolType is stored as TEXT in the column proto, with no length
                    // limit.
                    b.Property<string>("ConnectionProtocolType")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("proto");

                    b.Property<string>("Login")
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("login");

                    // The proxy password is limited to 32 characters, while Cert's password allows
                    // 512.
                    b.Property<string>("Password")
                        .HasMaxLength(32)
                        .HasColumnType("TEXT")
                        .HasColumnName("password");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER")
                        .HasColumnName("port");

                    b.HasKey("Id");

                    b.ToTable("proxyParams", (string)null);
                });

            // TempDataStorage is keyed by its string Key. It also has an explicit index on that
            // same column in addition to the primary key.
            modelBuilder.Entity("TA.DB.Abstractions.Models.TempDataStorage", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("TEXT")
                        .HasColumnName("key");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    // The OneTimeAction property maps to a column named oneTimeAccess.
                    b.Property<bool>("OneTimeAction")
                        .HasColumnType("INTEGER")
                        .HasColumnName("oneTimeAccess");

                    b.Property<string>("Value")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("value");

                    b.HasKey("Key");

                    b.HasIndex("Key");

                    b.ToTable("tempDataStorage", (string)null);
                });

            // This second declaration of AutoImportSettings adds only its relationship. The
            // required foreign key OrgId means a row cannot exist without its Org, and the cascade
            // deletes the row together with its Org.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoImportSettings", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("AutoImportSettings")
                        .HasForeignKey("TA.DB.Abstractions.Models.AutoImportSettings", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            // AutoSignSettings depends on two principals. Deleting either its Cert or its Org
            // cascades and removes the settings row.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.AutoSignSettings", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.AutoSign.Cert", "Cert")
                        .WithOne("AutoSignSettings")
                        .HasForeignKey("TA.DB.Abstractions.Models.AutoSign.AutoSignSettings", "CertId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("AutoSignSettings")
                        .HasForeignKey("TA.DB.Abstractions.Models.AutoSign.AutoSignSettings", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Cert");

                    b.Navigation("Org");
                });

            // OrgAuthInfo is a required one-to-one dependent of Org, removed by cascade when the
            // org is deleted.
            modelBuilder.Entity("TA.DB.Abstractions.Models.OrgAuthInfo", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("OrgAuthInfo")
                        .HasForeignKey("TA.DB.Abstractions.Models.OrgAuthInfo", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            // This declares the inverse navigation from Cert to its single AutoSignSettings row,
            // matching the WithOne call above.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.Cert", b =>
                {
                    b.Navigation("AutoSignSettings");
                });

            // Org is the principal of three one-to-one dependents. Because all three use cascade,
            // deleting an org removes its import settings, sign settings and auth info together.
            modelBuilder.Entity("TA.DB.Abstractions.Models.Org", b =>
                {
                    b.Navigation("AutoImportSettings");

                    b.Navigation("AutoSignSettings");

                    b.Navigation("OrgAuthInfo");
                });
#pragma warning restore 612, 618
        }
    }
}
