/*
 * Creates the local SQLite schema. It holds boxes, makes with their models, sensor configurations,
 * sensors linked to vehicles and configurations, raw sensor readings, users, and vehicles linked
 * to a box through LastBoxId. Every table has an autoincrementing integer Id key and required
 * CreatedAt and UpdatedAt columns. The values map to SQLite storage types: bools and ints become
 * INTEGER, doubles become REAL, and strings, Guids and DateTimes become TEXT. A table that another
 * table points to is created before it. Down drops the tables in an order where each dependent
 * table goes before the table it refers to.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace selmelia.Data.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Boxes has no foreign keys of its own. Vehicles refers to it, so it is created first.
            // BluetoothDeviceId is a Guid stored as TEXT and may be null, as may the serial
            // number, name, both phone numbers and the MAC address. IsAlarmActivated and
            // LastAccess are required.
            migrationBuilder.CreateTable(
                name: "Boxes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    BluetoothDeviceId = table.Column<Guid>(type: "TEXT", nullable: true),
                    SerialNumber = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    IsAlarmActivated = table.Column<bool>(type: "INTEGER", nullable: false),
                    PhoneNumber1 = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneNumber2 = table.Column<string>(type: "TEXT", nullable: true),
                    LastAccess = table.Column<DateTime>(type: "TEXT", nullable: false),
                    MacAddress = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Boxes", x => x.Id);
                });

            // Makes is created before Models, whose MakeId column points to it. Here it holds only
            // a nullable name besides the common columns.
            migrationBuilder.CreateTable(
                name: "Makes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Makes", x => x.Id);
                });

            // Created before Sensors, which refers to it. The type, the sensor id range, the
            // digital and measurement bounds, the value range, YellowRange and UnitConverterValue
            // are all required. Only CautionMin and CautionMax may be null in this table.
            migrationBuilder.CreateTable(
                name: "SensorConfigs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SensorType = table.Column<int>(type: "INTEGER", nullable: false),
                    SensorIdMin = table.Column<int>(type: "INTEGER", nullable: false),
                    SensorIdMax = table.Column<int>(type: "INTEGER", nullable: false),
                    MinDigital = table.Column<double>(type: "REAL", nullable: false),
                    MaxDigital = table.Column<double>(type: "REAL", nullable: false),
                    MinMeasurement = table.Column<double>(type: "REAL", nullable: false),
                    MaxMeasurement = table.Column<double>(type: "REAL", nullable: false),
                    MinValue = table.Column<double>(type: "REAL", nullable: false),
                    MaxValue = table.Column<double>(type: "REAL", nullable: false),
                    YellowRange = table.Column<double>(type: "REAL", nullable: false),
                    CautionMin = table.Column<double>(type: "REAL", nullable: true),
                    CautionMax = table.Column<double>(type: "REAL", nullable: true),
                    UnitConverterValue = table.Column<double>(type: "REAL", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SensorConfigs", x => x.Id);
                });

            // SensorValues stands alone. Its SensorId is a plain nullable integer with no foreign
            // key to Sensors, so readings are not tied to a sensor row by the database. RawValue,
            // SensorType and Time are required, while RawValue2 and RawValue3 may be null.
            migrationBuilder.CreateTable(
                name: "SensorValues",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SensorId = table.Column<int>(type: "INTEGER", nullable: true),
                    SensorType = table.Column<int>(type: "INTEGER", nullable: false),
                    RawValue = table.Column<int>(type: "INTEGER", nullable: false),
                    RawValue2 = table.Column<int>(type: "INTEGER", nullable: true),
                    RawValue3 = table.Column<int>(type: "INTEGER", nullable: true),
                    Time = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SensorValues", x => x.Id);
                });

            // Users holds the name, the mail and the API token as nullable text. No other table
            // refers to it.
            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    ApiToken = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Users", x => x.Id);
                });

            // Make and Model are free text here, not keys into Makes or Models. Stroke, Cylinder
            // and Combustion are required integers, and IsDemoEntry is a required bool stored as
            // INTEGER. ConstructionYear, LastBoxId, ApiId and DeletedAt may be null, so a vehicle
            // row can exist with no year, no box and no API id.
            migrationBuilder.CreateTable(
                name: "Vehicles",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Make = table.Column<string>(type: "TEXT", nullable: true),
                    Model = table.Column<string>(type: "TEXT", nullable: true),
                    Picture = table.Column<string>(type: "TEXT", nullable: true),
                    Stroke = table.Column<int>(type: "INTEGER", nullable: false),
                    Cylinder = table.Column<int>(type: "INTEGER", nullable: false),
                    Combustion = table.Column<int>(type: "INTEGER", nullable: false),
                    ConstructionYear = table.Column<int>(type: "INTEGER", nullable: true),
                    Capacity = table.Column<string>(type: "TEXT", nullable: true),
                    Power = table.Column<string>(type: "TEXT", nullable: true),
                    LastBoxId = table.Column<int>(type: "INTEGER", nullable: true),
                    IsDemoEntry = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ApiId = table.Column<int>(type: "INTEGER", nullable: true),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Vehicles", x => x.Id);
                    // LastBoxId is nullable, so a vehicle can have no box. When it is set, it
                    // refers to an Id in Boxes through this constraint.
                    table.ForeignKey(
                        name: "FK_Vehicles_Boxes_LastBoxId",
                        column: x => x.LastBoxId,
                        principalTable: "Boxes",
                        principalColumn: "Id");
                });

            // Created after Makes, because MakeId refers to that table.
            migrationBuilder.CreateTable(
                name: "Models",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    MakeId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Models", x => x.Id);
                    // MakeId is nullable, so a model may exist without a make.
                    table.ForeignKey(
                        name: "FK_Models_Makes_MakeId",
                        column: x => x.MakeId,
                        principalTable: "Makes",
                        principalColumn: "Id");
                });

            // Created last among the tables, because it refers to both SensorConfigs and Vehicles.
            // Unlike in SensorConfigs, CautionMin and CautionMax are required here.
            // SensorNamedByUser is the only nullable text column.
            migrationBuilder.CreateTable(
                name: "Sensors",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SensorId = table.Column<int>(type: "INTEGER", nullable: true),
                    SensorType = table.Column<int>(type: "INTEGER", nullable: false),
                    SensorConfigId = table.Column<int>(type: "INTEGER", nullable: true),
                    VehicleId = table.Column<int>(type: "INTEGER", nullable: true),
                    MinValue = table.Column<double>(type: "REAL", nullable: false),
                    MaxValue = table.Column<double>(type: "REAL", nullable: false),
                    YellowRange = table.Column<double>(type: "REAL", nullable: false),
                    CautionMin = table.Column<double>(type: "REAL", nullable: false),
                    CautionMax = table.Column<double>(type: "REAL", nullable: false),
                    SensorNamedByUser = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Sensors", x => x.Id);
                    // Both links are nullable, so a sensor may have no configuration or no
                    // vehicle.
                    table.ForeignKey(
                        name: "FK_Sensors_SensorConfigs_SensorConfigId",
                        column: x => x.SensorConfigId,
                        principalTable: "SensorConfigs",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Sensors_Vehicles_VehicleId",
                        column: x => x.VehicleId,
                        principalTable: "Vehicles",
                        principalColumn: "Id");
                });

            // Each foreign key column gets its own index, so lookups by make, configuration,
            // vehicle or box can use the index rather than scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_Models_MakeId",
                table: "Models",
                column: "MakeId");

            migrationBuilder.CreateIndex(
                name: "IX_Sensors_SensorConfigId",
                table: "Sensors",
                column: "SensorConfigId");

            migrationBuilder.CreateIndex(
                name: "IX_Sensors_VehicleId",
                table: "Sensors",
                column: "VehicleId");

            migrationBuilder.CreateIndex(
                name: "IX_Vehicles_LastBoxId",
                table: "Vehicles",
                column: "LastBoxId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dependent tables are dropped first: Models before Makes, Sensors before
            // SensorConfigs and Vehicles, and Vehicles before Boxes.
            migrationBuilder.DropTable(
                name: "Models");

            migrationBuilder.DropTable(
                name: "Sensors");

            migrationBuilder.DropTable(
                name: "SensorValues");

            migrationBuilder.DropTable(
                name: "Users");

            migrationBuilder.DropTable(
                name: "Makes");

            migrationBuilder.DropTable(
                name: "SensorConfigs");

            // Dropped only after Sensors, which refers to it, and before Boxes, which it refers
            // to.
            migrationBuilder.DropTable(
                name: "Vehicles");

            // Boxes goes last, once no table refers to it.
            migrationBuilder.DropTable(
                name: "Boxes");
        }
    }
}
