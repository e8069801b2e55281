#nullable disable

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TA.DB.Contexts;

#nullable disable

namespace TA.DB.Migrations
{
    [DbContext(typeof(SqliteContext))]
    [Migration("20240206101529_appendAutoSign")]
    partial class appendAutoSign
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "7.0.15");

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

                    b.Property<bool>("IsDirectoryBad")
                        .HasColumnType("INTEGER");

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

                    b.HasIndex("OrgId")
                        .IsUnique();

                    b.ToTable("autoImportSettings", (string)null);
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
                        .HasMaxLength(64)
                        .HasColumnType("TEXT")
                        .HasColumnName("password");

                    b.Property<long>("Status")
                        .HasColumnType("INTEGER")
                        .HasColumnName("status");

                    b.Property<string>("Thumb")
                        .IsRequired()
                        .HasMaxLength(40)
                        .HasColumnType("TEXT")
                        .HasColumnName("thumbprint");

                    b.HasKey("Id");

                    b.ToTable("cert", (string)null);
                });

            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.Settings", b =>
                {
                    b.Property<Guid>("Id")
                        .HasColumnType("TEXT")
                        .HasColumnName("id");

                    b.Property<Guid>("CertId")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("DateOfAdd")
                        .HasColumnType("TEXT")
                        .HasColumnName("dateOfAdd");

                    b.Property<bool>("IsEnabled")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER")
                        .HasColumnName("isEnabled")
                        .HasDefaultValue(true);

                    b.Property<Guid>("OrgId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("CertId")
                        .IsUnique();

                    b.HasIndex("OrgId")
                        .IsUnique();

                    b.ToTable("autoSignSettings", (string)null);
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

            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoImportSettings", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("AutoImportSettings")
                        .HasForeignKey("TA.DB.Abstractions.Models.AutoImportSettings", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.Settings", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.AutoSign.Cert", "Cert")
                        .WithOne("AutoSignSettings")
                        .HasForeignKey("TA.DB.Abstractions.Models.AutoSign.Settings", "CertId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("AutoSignSettings")
                        .HasForeignKey("TA.DB.Abstractions.Models.AutoSign.Settings", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Cert");

                    b.Navigation("Org");
                });

            modelBuilder.Entity("TA.DB.Abstractions.Models.OrgAuthInfo", b =>
                {
                    b.HasOne("TA.DB.Abstractions.Models.Org", "Org")
                        .WithOne("OrgAuthInfo")
                        .HasForeignKey("TA.DB.Abstractions.Models.OrgAuthInfo", "OrgId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Org");
                });

            modelBuilder.Entity("TA.DB.Abstractions.Models.AutoSign.Cert", b =>
                {
                    b.Navigation("AutoSignSettings");
                });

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
