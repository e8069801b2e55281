using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using TA.DB.Contexts;

#nullable disable

namespace TA.DB.Migrations
{
    /// <summary>
    /// Adds the columns the model has from the appendAutoSign designer on and no migration made:
    /// IsDirectoryBad (under the property's own name) and isTokenExpired. The old isRecursive and
    /// isCertBad columns keep their defaults; the later autoSignSettings rebuild drops isCertBad.
    /// </summary>
    [DbContext(typeof(SqliteContext))]
    [Migration("20240206101530_appendFolderAndTokenFlags")]
    public class appendFolderAndTokenFlags : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "IsDirectoryBad",
                table: "autoImportSettings",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "isTokenExpired",
                table: "autoSignSettings",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "isTokenExpired",
                table: "autoSignSettings");

            migrationBuilder.DropColumn(
                name: "IsDirectoryBad",
                table: "autoImportSettings");
        }
    }
}
