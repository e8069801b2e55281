/*
 * Builds the initial SQLite schema. Up creates an org table, two tables that each hang off one
 * org, an unrelated proxyParams table, and the indexes over them; Down removes all four tables. Up
 * creates org before the tables whose foreign keys point at it, and Down drops those dependent
 * tables before org. Guids and dates are stored as TEXT and booleans as INTEGER, the column types
 * SQLite offers.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TA.DB.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Parent table for the two per-org tables below; the Guid key has no autoincrement or
            // default, so the database does not generate it.
            migrationBuilder.CreateTable(
                name: "org",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    osAbonentId = table.Column<Guid>(type: "TEXT", nullable: false),
                    inn = table.Column<string>(type: "TEXT", maxLength: 12, nullable: false),
                    shortName = table.Column<string>(type: "TEXT", maxLength: 256, nullable: false),
                    searchString = table.Column<string>(type: "TEXT", maxLength: 512, nullable: false),
                    dateOfAdd = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table => { table.PrimaryKey("PK_org", x => x.id); });

            // Standalone table with no foreign keys; the Sqlite:Autoincrement annotation makes the
            // integer key AUTOINCREMENT, so SQLite assigns ids itself and does not reuse one freed
            // by a deleted row.
            migrationBuilder.CreateTable(
                name: "proxyParams",
                columns: table => new
                {
                    id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    proto = table.Column<string>(type: "TEXT", nullable: false),
                    address = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: false),
                    port = table.Column<int>(type: "INTEGER", nullable: false),
                    login = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    password = table.Column<string>(type: "TEXT", maxLength: 32, nullable: true)
                },
                constraints: table => { table.PrimaryKey("PK_proxyParams", x => x.id); });

            // When an insert omits isEnabled or isRecursive, SQLite fills in true (stored as 1),
            // so a new setting starts enabled and recursive.
            migrationBuilder.CreateTable(
                name: "autoImportSettings",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    orgId = table.Column<Guid>(type: "TEXT", nullable: false),
                    isEnabled = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: true),
                    isRecursive = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: true),
                    directoryPath = table.Column<string>(type: "TEXT", maxLength: 512, nullable: false),
                    dateOfAdd = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_autoImportSettings", x => x.id);
                    // Cascade means deleting an org row also deletes the settings row that
                    // references it.
                    table.ForeignKey(
                        name: "FK_autoImportSettings_org_orgId",
                        column: x => x.orgId,
                        principalTable: "org",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds a token pair for one org with their expiry times; isExpired defaults to false
            // (0) when an insert omits it.
            migrationBuilder.CreateTable(
                name: "orgAuthInfo",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    orgId = table.Column<Guid>(type: "TEXT", nullable: false),
                    accessToken = table.Column<string>(type: "TEXT", maxLength: 2048, nullable: false),
                    refreshToken = table.Column<string>(type: "TEXT", maxLength: 2048, nullable: false),
                    accessTokenExpTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    refreshTokenExpTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    isExpired = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_orgAuthInfo", x => x.id);
                    // Same cascade rule as for the settings table: removing an org removes its
                    // token row.
                    table.ForeignKey(
                        name: "FK_orgAuthInfo_org_orgId",
                        column: x => x.orgId,
                        principalTable: "org",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Non-unique, so two settings rows may name the same directory; it speeds lookups by
            // path.
            migrationBuilder.CreateIndex(
                name: "IX_autoImportSettings_directoryPath",
                table: "autoImportSettings",
                column: "directoryPath");

            // Unique on orgId, so each org has at most one auto-import settings row; a second
            // insert for the same org is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_autoImportSettings_orgId",
                table: "autoImportSettings",
                column: "orgId",
                unique: true);

            // Plain index for queries that filter on the org search column; duplicate values are
            // allowed.
            migrationBuilder.CreateIndex(
                name: "IX_org_searchString",
                table: "org",
                column: "searchString");

            // Indexed but not unique, so several org rows may share one osAbonentId value.
            migrationBuilder.CreateIndex(
                name: "IX_org_osAbonentId",
                table: "org",
                column: "osAbonentId");

            // As with settings, the unique orgId index allows at most one token row per org.
            migrationBuilder.CreateIndex(
                name: "IX_orgAuthInfo_orgId",
                table: "orgAuthInfo",
                column: "orgId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Both per-org tables go first because their foreign keys reference org, so they must
            // be gone before org is dropped.
            migrationBuilder.DropTable(
                name: "autoImportSettings");

            migrationBuilder.DropTable(
                name: "orgAuthInfo");

            // proxyParams has no links to other tables, so its place in this order does not
            // matter.
            migrationBuilder.DropTable(
                name: "proxyParams");

            // Dropped last, once no remaining table references it.
            migrationBuilder.DropTable(
                name: "org");
        }
    }
}
