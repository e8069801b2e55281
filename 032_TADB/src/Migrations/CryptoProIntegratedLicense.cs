/*
 * Adds a hasIntegratedLicense flag to the cert table and removes the cert table's searchString
 * index, using EF Core migrations against the SQLite context. Up applies both schema changes and
 * Down undoes them in reverse order, so applying then reverting returns the table to its prior
 * shape. BuildTargetModel records the full entity model as it stands after this migration. EF Core
 * compares that model with later model changes when it builds the next migration, so it must agree
 * with what Up produces. In that model the Cert entity has no SearchString index and does have
 * HasIntegratedLicense.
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
    /// DbContext ties this migration to SqliteContext. The Migration id sets where it falls in the
    /// ordered migration list and is the key written to the migrations history table once Up has
    /// run.
    /// </summary>
    [DbContext(typeof(SqliteContext))]
    [Migration("20250930151200_CryptoProIntegratedLicense")]
    public class CryptoProIntegratedLicense : Migration
    {
        /// <summary>
        /// Drops the index before adding the column. The two steps touch different objects, so the
        /// order only has to mirror Down.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Leaves searchString as a plain column. Lookups on it no longer have an index, which
            // matches the Cert entity below.
            migrationBuilder.DropIndex(
                name: "IX_cert_searchString",
                table: "cert");

            // The column is non-nullable, so the default is needed to fill existing rows. For
            // example, a cert row that existed before Up reads hasIntegratedLicense = 0 (false)
            // afterwards.
            migrationBuilder.AddColumn<bool>(
                name: "hasIntegratedLicense",
                table: "cert",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Undoes Up in reverse: the new column goes first, then the dropped index is rebuilt. Any
        /// hasIntegratedLicense values are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "hasIntegratedLicense",
                table: "cert");

            // Recreated as a non-unique index on the single searchString column, the same shape Up
            // removed.
            migrationBuilder.CreateIndex(
                name: "IX_cert_searchString",
                table: "cert",
                column: "searchString");
        }

        /// <summary>
        /// Describes every entity, column, index and relationship as of this migration. Guid keys
        /// and DateTime values map to SQLite TEXT, and bool and numeric values map to INTEGER.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.8");

            // One settings row per organisation: the unique OrgId index below blocks a second row
            // for the same Org.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoImportSettings", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    // Max lengths are kept in the EF model for validation and future migrations.
                    // SQLite TEXT columns do not enforce them themselves.
                    b.Property<string>("DirectoryPath")
                        .IsRequired()
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("directoryPath");

                    // No HasColumnName here, so the column takes the property name
                    // "IsDirectoryBad", unlike the camelCase names elsewhere.
                    b.Property<bool>("IsDirectoryBad")
                        .HasColumnType("INTEGER");

                    // Marked as generated on add with a database default of true, so when EF
                    // leaves the value out of an INSERT the row gets 1.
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

                    // Unique, which makes the Org relationship below one-to-one at the database
                    // level.
                    b.HasIndex("OrgId")
                        .IsUnique();

                    b.ToTable("autoImportSettings", (string)null);
                });

            // Unique indexes on both CertId and OrgId mean each cert and each organisation appears
            // in at most one settings row.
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

                    // Database default false. It behaves like IsEnabled but starts as 0 when EF
                    // omits it.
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

            // No HasIndex calls remain for this entity, which matches the index dropped in Up.
            // Only the primary key on id is indexed.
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

                    // No default is set in the model; the default false lives only in the
                    // AddColumn call in Up.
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

                    // Not IsRequired, so this column is nullable, unlike the other string columns
                    // of this entity.
                    b.Property<string>("Password")
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("password");

                    b.Property<string>("SearchString")
                        .IsRequired()
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("searchString");

                    // A long stored as SQLite INTEGER.
                    b.Property<long>("Status")
                        .HasColumnType("INTEGER")
                        .HasColumnName("status");

                    // The property name and column name differ: Thumb is stored in the thumbprint
                    // column. Raw SQL must use the column name.
                    b.Property<string>("Thumb")
                        .IsRequired()
                        .HasMaxLength(40)
                        .HasColumnType("TEXT")
                        .HasColumnName("thumbprint");

                    b.HasKey("Id");

                    b.ToTable("cert", (string)null);
                });

            // Indexes on OsAbonentId and SearchString are non-unique, so several organisations may
            // share either value.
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

            // Holds token pairs with their expiry times. The unique OrgId index allows at most one
            // row per organisation.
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

                    // Database default false when EF omits the value on insert.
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

            // The only entity here with an int key. It is generated on add, so SQLite assigns the
            // id on insert instead of the caller supplying a Guid.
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

                    // Required, with no max length, and stored in the column named proto as TEXT.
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

            // Keyed by the string Key column rather than a Guid. Value is required TEXT with no
            // length limit.
            modelBuilder.Entity("TA.DB.Abstractions.Models.TempDataStorage", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("TEXT")
                        .HasColumnName("key");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    // The property is OneTimeAction but the column is oneTimeAccess. Queries
                    // written in SQL must use the column name.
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

            // Relationships are declared after all entities exist. Each one is required and
            // cascades on delete, so removing an Org also removes its AutoImportSettings row.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoImportSettings", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("AutoImportSettings")
                        .HasForeignKey("TA.DB.Abstractions.Models.AutoImportSettings", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            // Two required one-to-one links. A settings row is deleted when either its Cert or its
            // Org is deleted.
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

            // Cascade delete: removing an Org removes its OrgAuthInfo row.
            modelBuilder.Entity("TA.DB.Abstractions.Models.OrgAuthInfo", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("OrgAuthInfo")
                        .HasForeignKey("TA.DB.Abstractions.Models.OrgAuthInfo", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            // Inverse navigation of the Cert-to-AutoSignSettings link set up above.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.Cert", b =>
                {
                    b.Navigation("AutoSignSettings");
                });

            // Inverse navigations for the three one-to-one links that point to Org.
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
