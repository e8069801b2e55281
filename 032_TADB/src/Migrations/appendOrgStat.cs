/*
 * Adds an orgStat table that keeps one success counter per org row, tied to org by a cascading
 * foreign key and a unique index; Down drops it again.
 */
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TA.DB.Migrations
{
    /// <inheritdoc />
    public partial class appendOrgStat : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The Guid keys are stored as TEXT and the counter as INTEGER, and the default of 0
            // makes a row inserted without successCount start at zero.
            migrationBuilder.CreateTable(
                name: "orgStat",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "TEXT", nullable: false),
                    orgId = table.Column<Guid>(type: "TEXT", nullable: false),
                    successCount = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_orgStat", x => x.id);
                    // With Cascade, deleting an org row also deletes its orgStat row.
                    table.ForeignKey(
                        name: "FK_orgStat_org_orgId",
                        column: x => x.orgId,
                        principalTable: "org",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Because this index is unique, an org can have at most one orgStat row, and a second
            // insert with the same orgId fails.
            migrationBuilder.CreateIndex(
                name: "IX_orgStat_orgId",
                table: "orgStat",
                column: "orgId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its index and foreign key, so no separate DropIndex
            // step is needed.
            migrationBuilder.DropTable(
                name: "orgStat");
        }
    }
}
