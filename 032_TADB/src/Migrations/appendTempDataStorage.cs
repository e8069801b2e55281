/*
 * Adds a tempDataStorage table to the SQLite schema. It holds a string key as primary key, a text
 * value, a boolean flag and a timestamp, plus an index on key. EF Core runs Up when migrating
 * forward and Down when reverting, and Down removes only this table. BuildTargetModel describes
 * the whole model as it stands after this step: every entity, column mapping, index and one-to-one
 * relationship. EF compares later model changes against it. Across the model, Guid and DateTime
 * values are stored as TEXT and bool values as INTEGER.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using TA.DB.Contexts;

namespace TA.DB.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SqliteContext))]
    [Migration("20240703142940_appendTempDataStorage")]
    public class appendTempDataStorage : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // All four columns are NOT NULL and none has a length limit, so key and value are
            // unbounded TEXT. The bool flag is stored as INTEGER and the DateTime as TEXT, the
            // same SQLite mapping used for the other tables in the model.
            migrationBuilder.CreateTable(
                name: "tempDataStorage",
                columns: table => new
                    {
                        key = table.Column<string>(type: "TEXT", nullable: false),
                        value = table.Column<string>(type: "TEXT", nullable: false),
                        oneTimeAccess = table.Column<bool>(type: "INTEGER", nullable: false),
                        dateOfAdd = table.Column<DateTime>(type: "TEXT", nullable: false)
                    },
                constraints: table =>
                {
                    // Making key the primary key allows one row per key, so inserting a second row
                    // with an existing key fails on the constraint instead of adding a duplicate.
                    table.PrimaryKey("PK_tempDataStorage", x => x.key);
                });

            // Creates a non-unique index named IX_tempDataStorage_key on the key column. The
            // TempDataStorage entity in BuildTargetModel declares the same index, so the schema
            // and the model description agree.
            migrationBuilder.CreateIndex(
                name: "IX_tempDataStorage_key",
                table: "tempDataStorage",
                column: "key");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only tempDataStorage is dropped, so reverting this step leaves the other tables and
            // their rows in place, but every stored key/value row is lost.
            migrationBuilder.DropTable(
                name: "tempDataStorage");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.8");
                
            // Entities are identified by type-name strings rather than CLR types, so this
            // description of the model holds even if the entity classes change later.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoImportSettings", b =>
                {
                    // Guid keys are stored as TEXT, so comparisons and ordering on id follow
                    // string rules in SQLite.
                    b.Property<Guid>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    // DirectoryPath is required and capped at 512 characters. It is indexed below
                    // without uniqueness, so several rows may point at the same directory.
                    b.Property<string>("DirectoryPath")
                        .IsRequired()
                        .HasMaxLength(512)
                        .HasColumnType("TEXT")
                        .HasColumnName("directoryPath");

                    // No HasColumnName is given here, so by convention the column takes the
                    // property name IsDirectoryBad, unlike the camel-cased columns around it.
                    b.Property<bool>("IsDirectoryBad")
                        .HasColumnType("INTEGER");

                    // ValueGeneratedOnAdd with HasDefaultValue(true) makes the database supply
                    // true for an inserted row whose statement does not set isEnabled.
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

                    // The unique OrgId index allows at most one AutoImportSettings row per org,
                    // which backs the one-to-one relationship configured further down.
                    b.HasIndex("OrgId")
                        .IsUnique();

                    // The null second argument selects the schema overload of ToTable and leaves
                    // the table without a schema, as SQLite has none.
                    b.ToTable("autoImportSettings", (string)null);
                });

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

                // isTokenExpired defaults to false in the database when an insert leaves it unset,
                // the opposite default from isEnabled just above.
                b.Property<bool>("IsTokenExpired")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER")
                    .HasColumnName("isTokenExpired")
                    .HasDefaultValue(false);

                b.Property<Guid>("OrgId")
                    .HasColumnType("TEXT")
                    .HasColumnName("orgId");

                b.HasKey("Id");

                // CertId and OrgId are both unique, so each certificate and each org can be tied
                // to at most one AutoSignSettings row.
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

                // CompanyInn is capped at 12 characters, the same limit as the Inn column on org.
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

                // The property ExpireDate maps to the column expDate, so the property name cannot
                // be used when querying the table directly.
                b.Property<DateTime>("ExpireDate")
                    .HasColumnType("TEXT")
                    .HasColumnName("expDate");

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

                // Password has no IsRequired, so it is a nullable column, while the other text
                // fields of cert are mandatory.
                b.Property<string>("Password")
                    .HasMaxLength(512)
                    .HasColumnType("TEXT")
                    .HasColumnName("password");

                b.Property<string>("SearchString")
                    .IsRequired()
                    .HasMaxLength(512)
                    .HasColumnType("TEXT")
                    .HasColumnName("searchString");

                // Status is a long stored as INTEGER.
                b.Property<long>("Status")
                    .HasColumnType("INTEGER")
                    .HasColumnName("status");

                // The property Thumb maps to the column thumbprint and is limited to 40
                // characters.
                b.Property<string>("Thumb")
                    .IsRequired()
                    .HasMaxLength(40)
                    .HasColumnType("TEXT")
                    .HasColumnName("thumbprint");

                b.HasKey("Id");

                b.ToTable("cert", (string)null);
            });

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

                    // OsAbonentId gets a non-unique index below, so several orgs may share the
                    // same value.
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

                    // Both org indexes are non-unique. The SearchString index supports lookups on
                    // that column without forbidding repeats.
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

                    // isExpired defaults to false in the database when an insert does not set it.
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

                    // The unique OrgId index keeps one OrgAuthInfo row per org, which matches the
                    // one-to-one relationship configured later.
                    b.HasIndex("OrgId")
                        .IsUnique();

                    b.ToTable("orgAuthInfo", (string)null);
                });

            modelBuilder.Entity("TA.DB.Abstractions.Models.ProxyParams", b =>
                {
                    // Unlike the Guid keys elsewhere, this id is an int marked
                    // ValueGeneratedOnAdd, so the database assigns it on insert.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("id");

                    b.Property<string>("Address")
                        .IsRequired()
                        .HasMaxLength(1000)
                        .HasColumnType("TEXT")
                        .HasColumnName("address");

                    // The protocol type is stored as TEXT in the column proto with no length
                    // limit.
                    b.Property<string>("ConnectionProtocolType")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("proto");

                    b.Property<string>("Login")
                        .HasMaxLength(256)
                        .HasColumnType("TEXT")
                        .HasColumnName("login");

                    // Login and Password are optional. Password is limited to 32 characters and
                    // Login to 256.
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
                // Describes the entity behind the table that Up creates, so the model and the
                // created schema match column for column.
                modelBuilder.Entity("TA.DB.Abstractions.Models.TempDataStorage", b =>
                {
                    // Key is not marked IsRequired here, but being the primary key makes it
                    // non-null, which matches nullable: false in Up.
                    b.Property<string>("Key")
                        .HasColumnType("TEXT")
                        .HasColumnName("key");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    // The property OneTimeAction maps to the column oneTimeAccess. Renaming either
                    // side changes what a later migration would compute.
                    b.Property<bool>("OneTimeAction")
                        .HasColumnType("INTEGER")
                        .HasColumnName("oneTimeAccess");

                    // Value is required but has no maximum length, matching the unbounded TEXT
                    // column created in Up.
                    b.Property<string>("Value")
                        .IsRequired()
                        .HasColumnType("TEXT")
                        .HasColumnName("value");

                    b.HasKey("Key");

                    // The index on Key corresponds to IX_tempDataStorage_key created in Up.
                    b.HasIndex("Key");

                    b.ToTable("tempDataStorage", (string)null);
                });


            // Relationships are configured in a second pass after every entity has been declared.
            // Calling Entity again for a name already configured adds to that entity rather than
            // creating a new one.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoImportSettings", b =>
                {
                    // A required one-to-one from AutoImportSettings to Org through OrgId. Deleting
                    // an org cascades and deletes its auto-import settings.
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("AutoImportSettings")
                        .HasForeignKey("TA.DB.Abstractions.Models.AutoImportSettings", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            // AutoSignSettings depends on two principals. Deleting either its certificate or its
            // org removes the settings row.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.AutoSignSettings", b =>
                {     
                    // Cert and AutoSignSettings are linked one-to-one through the unique CertId
                    // column, with cascade delete from the certificate side.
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

            // OrgAuthInfo is a required one-to-one dependent of Org, so deleting an org also
            // deletes its stored tokens.
            modelBuilder.Entity("TA.DB.Abstractions.Models.OrgAuthInfo", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("OrgAuthInfo")
                        .HasForeignKey("TA.DB.Abstractions.Models.OrgAuthInfo", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            // Declares only the inverse navigation on Cert for the relationship set up from the
            // AutoSignSettings side.
            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.Cert", b =>
            {
                b.Navigation("AutoSignSettings");
            });

            // Declares the three inverse navigations on Org. Each one pairs with a WithOne call
            // above, and each points at a dependent that is removed when the org is deleted.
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
