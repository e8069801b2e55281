/*
 * Adds automatic signing storage to the SQLite schema. Up creates a cert table and an
 * autoSignSettings table that links one org row to one cert row, then indexes them. Down removes
 * both tables in the reverse order. The partial class's other half records the model snapshot that
 * this step targets.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TA.DB.Migrations
{
    /// <inheritdoc />
    public partial class appendAutoSign : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Created first because autoSignSettings declares a foreign key into this table's id
            // column. Guids and DateTimes are stored as TEXT, which is how SQLite keeps these
            // types.
            migrationBuilder.CreateTable(
                name: "cert",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    thumbprint = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    expDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ownerGivenName = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    ownerSurName = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    companyName = table.Column<string>(type: "TEXT", maxLength: 256, nullable: false),
                    companyInn = table.Column<string>(type: "TEXT", maxLength: 12, nullable: false),
                    body = table.Column<string>(type: "TEXT", maxLength: 1024, nullable: false),
                    password = table.Column<string>(type: "TEXT", maxLength: 512, nullable: true),
                    status = table.Column<long>(type: "INTEGER", nullable: false),
                    searchString = table.Column<string>(type: "TEXT", maxLength: 512, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_cert", x => x.id);
                });

            // Each row ties an org to a cert. The isEnabled column defaults to true, so a new row
            // is active unless it is switched off, and isCertBad defaults to false.
            migrationBuilder.CreateTable(
                name: "autoSignSettings",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    OrgId = table.Column<Guid>(type: "TEXT", nullable: false),
                    CertId = table.Column<Guid>(type: "TEXT", nullable: false),
                    isEnabled = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: true),
                    dateOfAdd = table.Column<DateTime>(type: "TEXT", nullable: false),
                    isCertBad = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_autoSignSettings", x => x.id);
                    // Deleting a cert also deletes the settings row that references it.
                    table.ForeignKey(
                        name: "FK_autoSignSettings_cert_CertId",
                        column: x => x.CertId,
                        principalTable: "cert",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an org also deletes its settings row, just as deleting a cert does.
                    table.ForeignKey(
                        name: "FK_autoSignSettings_org_OrgId",
                        column: x => x.OrgId,
                        principalTable: "org",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A plain, non-unique index, so several certs may share the same searchString value.
            migrationBuilder.CreateIndex(
                name: "IX_cert_searchString",
                table: "cert",
                column: "searchString");

            // Unique, so a cert can back at most one settings row. Inserting a second row with the
            // same CertId fails.
            migrationBuilder.CreateIndex(
                name: "IX_autoSignSettings_CertId",
                table: "autoSignSettings",
                column: "CertId",
                unique: true);

            // Unique, so each org has at most one auto-sign settings row.
            migrationBuilder.CreateIndex(
                name: "IX_autoSignSettings_OrgId",
                table: "autoSignSettings",
                column: "OrgId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped before cert because its rows hold foreign keys to cert. Dropping cert first
            // would leave those references dangling.
            migrationBuilder.DropTable(
                name: "autoSignSettings");

            migrationBuilder.DropTable(
                name: "cert");
        }
    }
}
