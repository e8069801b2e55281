/*
 * Removes the isTariffExpired flag from the autoSignSettings table of the SQLite database and
 * records the entity model as it stands afterwards. Entity Framework runs Up when the database is
 * migrated forward past this step and Down when it is rolled back below it, so the two have to
 * stay mirror images. BuildTargetModel does no database work. It describes every table, column,
 * index and relationship the context maps once Up has run, and EF compares against that
 * description rather than against the live entity classes. Editing a column here without a
 * matching change in Up or Down puts the recorded model and the real schema out of step.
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
    /// These attributes bind the migration to SqliteContext. The id string in the Migration
    /// attribute is what EF sorts migrations by, and it is written to the migrations history table
    /// once Up succeeds.
    /// </summary>
    [DbContext(typeof(SqliteContext))]
    [Migration("20260710153451_RemoveTariffExpiredFromAutoSign")]
    public class RemoveTariffExpiredFromAutoSign : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The flag's stored values are discarded here. From this point the AutoSignSettings
            // entity must not map an isTariffExpired column, or EF would query a column the
            // migrated table no longer has.
            migrationBuilder.DropColumn(
                name: "isTariffExpired",
                table: "autoSignSettings");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back restores the column but not the dropped values. A NOT NULL column can
            // only be added to a table that already has rows if it has a default, so every
            // existing row comes back with false (0).
            migrationBuilder.AddColumn<bool>(
                name: "isTariffExpired",
                table: "autoSignSettings",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.8");

            // Entities are named by string rather than by CLR type, so this description does not
            // change when the model classes are later edited. Guids and DateTimes are kept as TEXT
            // and bools as INTEGER 0/1, the SQLite storage the provider uses.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoImportSettings", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    // SQLite does not enforce the 512 length on TEXT columns; the limit lives only
                    // in the model.
                    b.Property<string>("DirectoryPath")
                        .IsRequired()
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("directoryPath");

                    // With no HasColumnName, this column keeps the property name IsDirectoryBad,
                    // unlike the camelCase column names around it.
                    b.Property<bool>("IsDirectoryBad")
                        .HasColumnType("INTEGER");

                    // EF leaves a column with a database default out of the INSERT when the entity
                    // holds the CLR default. For this bool that means a false value is not sent,
                    // and the database fills in true.
                    b.Property<bool>("IsEnabled")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("isEnabled")
                        .HasDefaultValue(true);

                    b.Property<Guid>("OrgId")
                        .HasColumnType("TEXT")
                        .HasColumnName("orgId");

                    b.HasKey("Id");

                    b.HasIndex("DirectoryPath");

                    // The unique index allows at most one autoImportSettings row per organisation,
                    // which backs the one-to-one relationship declared further down.
                    b.HasIndex("OrgId")
                        .IsUnique();

                    b.ToTable("autoImportSettings", (string)null);
                });

            // The column list here no longer has isTariffExpired, which matches the column that Up
            // drops.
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
                        .HasColumnName("isEnabled")
                        .HasDefaultValue(true);

                    // The default here is false, the same as the CLR default, so an omitted value
                    // and an explicit false both store 0.
                    b.Property<bool>("IsTokenExpired")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("isTokenExpired")
                        .HasDefaultValue(false);

                    b.Property<Guid>("OrgId")
                        .HasColumnType("TEXT")
                        .HasColumnName("orgId");

                    b.HasKey("Id");

                    // Two unique indexes mean that each certificate and each organisation can be
                    // linked to at most one autoSignSettings row.
                    b.HasIndex("CertId")
                        .IsUnique();

                    b.HasIndex("OrgId")
                        .IsUnique();

                    b.ToTable("autoSignSettings", (string)null);
                });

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

                    // Password is the only string column on cert that is not IsRequired, so it may
                    // be NULL.
                    b.Property<string>("Password")
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("password");

                    b.Property<string>("SearchString")
                        .IsRequired()
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("searchString");

                    // A long property maps to SQLite INTEGER. The column holds a number, not a
                    // name.
                    b.Property<long>("Status")
                        .HasColumnType("INTEGER")
                        .HasColumnName("status");

                    // The Thumb property is stored in a column named thumbprint, capped at 40
                    // characters in the model.
                    b.Property<string>("Thumb")
                        .IsRequired()
                        .HasMaxLength(40)
                        .HasColumnType("TEXT")
                        .HasColumnName("thumbprint");

                    b.HasKey("Id");

                    b.HasIndex("SearchString");

                    b.ToTable("cert", (string)null);
                });

            // Org is the principal entity for the four one-to-one relationships configured below.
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

                    // OsAbonentId has an index but, unlike the OrgId indexes elsewhere, it is not
                    // unique, so several org rows may share a value.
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

                    // The IsExpired flag sits next to the two expiry timestamps. The schema does
                    // not tie it to either of them.
                    b.Property<bool>("IsExpired")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("isExpired")
                        .HasDefaultValue(false);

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

            modelBuilder.Entity("TA.DB.Abstractions.Models.OrgStat", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid>("OrgId")
                        .HasColumnType("TEXT")
                        .HasColumnName("orgId");

                    // The default of 0 matches the CLR default for int, so new rows start at 0
                    // whether or not the value is sent.
                    b.Property<int>("SuccessCount")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("successCount")
                        .HasDefaultValue(0);

                    b.HasKey("Id");

                    b.HasIndex("OrgId")
                        .IsUnique();

                    b.ToTable("orgStat", (string)null);
                });

            modelBuilder.Entity("TA.DB.Abstractions.Models.ProxyParams", b =>
                {
                    // The only integer key in the model, and the only one that the database
                    // assigns on insert.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<string>("Address")
                        .IsRequired()
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT")
                        .HasColumnName("address");

                    // The ConnectionProtocolType property maps to a column named proto and has no
                    // length limit.
                    b.Property<string>("ConnectionProtocolType")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("proto");

                    b.Property<string>("Login")
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("login");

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

            modelBuilder.Entity("TA.DB.Abstractions.Models.TempDataStorage", b =>
                {
                    // This table is keyed by its string Key rather than by a generated id, so a
                    // second insert with an existing key violates the primary key.
                    b.Property<string>("Key")
                        .HasColumnType("TEXT")
                        .HasColumnName("key");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    // The property is OneTimeAction but its column is oneTimeAccess. Raw SQL has
                    // to use the column name.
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

            // A second Entity block for a type already described adds its relationships. All
            // tables are declared first so that both ends of each relationship exist when the
            // relationship is configured.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoImportSettings", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("AutoImportSettings")
                        .HasForeignKey("TA.DB.Abstractions.Models.AutoImportSettings", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.AutoSignSettings", b =>
                {
                    // OrgId and CertId are both required foreign keys with cascade delete.
                    // Deleting a certificate or an organisation therefore also removes the
                    // autoSignSettings row that points at it.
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

            modelBuilder.Entity("TA.DB.Abstractions.Models.OrgAuthInfo", b =>
                {
                    // Removing an org row cascades here and in the other dependent tables, so one
                    // delete clears its auth info, stats, import settings and sign settings.
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("OrgAuthInfo")
                        .HasForeignKey("TA.DB.Abstractions.Models.OrgAuthInfo", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            modelBuilder.Entity("TA.DB.Abstractions.Models.OrgStat", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("OrgStat")
                        .HasForeignKey("TA.DB.Abstractions.Models.OrgStat", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            // This gives Cert its inverse navigation to its single AutoSignSettings row, which the
            // WithOne call above names.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.Cert", b =>
                {
                    b.Navigation("AutoSignSettings");
                });

            // These inverse navigations let an Org load each of its four dependent rows. Each name
            // must match the WithOne argument used in the matching relationship above.
            modelBuilder.Entity("TA.DB.Abstractions.Models.Org", b =>
                {
                    b.Navigation("AutoImportSettings");

                    b.Navigation("AutoSignSettings");

                    b.Navigation("OrgAuthInfo");

                    b.Navigation("OrgStat");
                });
#pragma warning restore 612, 618
        }
    }
}
