/*
 * Creates the whole SQLite schema of the exam database in Up and removes it in Down. Tables come
 * in dependency order: each principal table, such as InternetPackages, Exams or ExamModules, is
 * created before the tables whose foreign keys point at it. Down drops them in the reverse order.
 * Most keys are autoincrement integers, a few tables take application-supplied Guid keys, and
 * several share their key with a parent row to form one-to-one links. Up also seeds the single
 * station-wide checklist row and ends by indexing every foreign key column, some uniquely.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ExamManagement.Ef.Migration.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Header rows of certificate packages, matching the CertificatePackage entity. The
            // certificate bytes live in Certificates, which is created further down because it
            // references this table. PackageDateTime is a DateTime, which the SQLite provider
            // stores as TEXT.
            migrationBuilder.CreateTable(
                name: "CertificatePackages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RegionCode = table.Column<int>(type: "INTEGER", nullable: false),
                    PackageDateTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Md5 = table.Column<string>(type: "TEXT", nullable: true),
                    FileName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The Autoincrement annotation on Id makes SQLite hand out ever-increasing
                    // keys and never reuse one after a deletion. This holds for every table whose
                    // Id carries the annotation.
                    table.PrimaryKey("PK_CertificatePackages", x => x.Id);
                });

            // One-column table keyed by a Guid stored as TEXT. The Id has no Autoincrement
            // annotation, so the application must supply the value, and inserting the same Guid
            // twice fails on the primary key.
            migrationBuilder.CreateTable(
                name: "ComputerUniqueHash",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ComputerUniqueHash", x => x.Id);
                });

            // Dbo2Keys is principal to Dbo2PrintRequests and Dbo2Numbers below. Its
            // ComputerUniqueHash is a plain text column with no foreign key to the
            // ComputerUniqueHash table, which is keyed by a Guid, so the schema does not tie the
            // two together.
            migrationBuilder.CreateTable(
                name: "Dbo2Keys",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FileName = table.Column<string>(type: "TEXT", nullable: true),
                    UploadDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsStandardWaveType = table.Column<bool>(type: "INTEGER", nullable: false),
                    RegionCode = table.Column<int>(type: "INTEGER", nullable: false),
                    StationCode = table.Column<int>(type: "INTEGER", nullable: false),
                    ComputerUniqueHash = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Dbo2PrintRequests.Dbo2KeyId and Dbo2Numbers.Dbo2KeyId both reference this
                    // key.
                    table.PrimaryKey("PK_Dbo2Keys", x => x.Id);
                });

            // Equipment entries with an autoincrement Id. EquipmentType holds the enum's integer,
            // from 0 for Printer to 7 for PrintSnmpScanner. Volume is the only nullable number
            // here and is stored as REAL; ChangeDate is required.
            migrationBuilder.CreateTable(
                name: "Equipments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EquipmentType = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    SysName = table.Column<string>(type: "TEXT", nullable: true),
                    Manufacture = table.Column<string>(type: "TEXT", nullable: true),
                    Model = table.Column<string>(type: "TEXT", nullable: true),
                    Volume = table.Column<double>(type: "REAL", nullable: true),
                    ChangeDate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Equipments", x => x.Id);
                });

            // Files is principal to SymmetricKeys: deleting a file row cascades to its symmetric
            // keys and, through them, to KeyAuditoriums and KeyExchanges. Data is a nullable BLOB
            // kept beside the file name, creation date and Md5 text.
            migrationBuilder.CreateTable(
                name: "Files",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Data = table.Column<byte[]>(type: "BLOB", nullable: true),
                    FileName = table.Column<string>(type: "TEXT", nullable: true),
                    CreateDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Md5 = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // SymmetricKeys.FileId references this key.
                    table.PrimaryKey("PK_Files", x => x.Id);
                });

            // Root of the exam hierarchy. Exams reference it, ExamModules reference Exams, and
            // most per-module tables reference ExamModules, each link with cascade delete.
            // SubjectType and BlankSetType hold enum integers, IsReserve is stored as 0 or 1, and
            // ExamDate and LoadDate are kept as TEXT.
            migrationBuilder.CreateTable(
                name: "InternetPackages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RegionCode = table.Column<int>(type: "INTEGER", nullable: false),
                    SubjectCode = table.Column<int>(type: "INTEGER", nullable: false),
                    SubjectName = table.Column<string>(type: "TEXT", nullable: true),
                    SubjectType = table.Column<int>(type: "INTEGER", nullable: false),
                    BlankSetType = table.Column<int>(type: "INTEGER", nullable: false),
                    ExamDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    PackageHash = table.Column<string>(type: "TEXT", nullable: true),
                    PackageCount = table.Column<int>(type: "INTEGER", nullable: false),
                    KimCount = table.Column<int>(type: "INTEGER", nullable: false),
                    IsReserve = table.Column<bool>(type: "INTEGER", nullable: false),
                    FileName = table.Column<string>(type: "TEXT", nullable: true),
                    LoadDate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Exams.InternetPackageId references this key.
                    table.PrimaryKey("PK_InternetPackages", x => x.Id);
                });

            // RegisterType and SoftwareType are declared with the column type "int" rather than
            // INTEGER. SQLite gives any declared type containing INT integer affinity, so they are
            // stored like the other integer columns.
            migrationBuilder.CreateTable(
                name: "KegeRegisteredSoftware",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RegisterType = table.Column<int>(type: "int", nullable: false),
                    SoftwareType = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KegeRegisteredSoftware", x => x.Id);
                });

            // Holds a single nullable Path column besides the key; no other table references it.
            migrationBuilder.CreateTable(
                name: "KegeWorkingDirectory",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Path = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KegeWorkingDirectory", x => x.Id);
                });

            // KimPrintRequests is principal to KimPrints. Its ExamModuleId has no foreign key, so
            // the database neither checks that the module exists nor removes these rows when the
            // module is deleted. CompleteDate is nullable while RequestDate is required.
            migrationBuilder.CreateTable(
                name: "KimPrintRequests",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    SetsCount = table.Column<int>(type: "INTEGER", nullable: false),
                    RequestDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsMain = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsCompleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CompleteDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KimPrintRequests", x => x.Id);
                });

            // Passports rows are referenced by ExamModules.PassportId without cascade, and a
            // unique index on that column lets each passport belong to at most one module. Result,
            // TechSpecks and Software are nullable text.
            migrationBuilder.CreateTable(
                name: "Passports",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Result = table.Column<string>(type: "TEXT", nullable: true),
                    TechSpecks = table.Column<string>(type: "TEXT", nullable: true),
                    Software = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Passports", x => x.Id);
                });

            // Holds the station's RegionCode, the StationRegion enum as an integer, with MsuCode,
            // Code and ComputerNumber, all required. No foreign key touches this table.
            migrationBuilder.CreateTable(
                name: "Stations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RegionCode = table.Column<int>(type: "INTEGER", nullable: false),
                    MsuCode = table.Column<int>(type: "INTEGER", nullable: false),
                    Code = table.Column<int>(type: "INTEGER", nullable: false),
                    ComputerNumber = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Stations", x => x.Id);
                });

            // TestPrints carries an ExamModuleId with no foreign key, so these rows stay when a
            // module is deleted. PrinterName, PageCount and Success are stored for each print.
            migrationBuilder.CreateTable(
                name: "TestPrints",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    PrintDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    PrinterName = table.Column<string>(type: "TEXT", nullable: true),
                    PageCount = table.Column<int>(type: "INTEGER", nullable: false),
                    Success = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TestPrints", x => x.Id);
                });

            // ScannerDisplayName and ScannerName are the only required text columns here, so an
            // insert without them fails. Data is a nullable BLOB described by ContentType, and
            // QrDetected and BarcodeDetected are stored as 0 or 1.
            migrationBuilder.CreateTable(
                name: "TestScans",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ScannerDisplayName = table.Column<string>(type: "TEXT", nullable: false),
                    ScannerName = table.Column<string>(type: "TEXT", nullable: false),
                    QrDetected = table.Column<bool>(type: "INTEGER", nullable: false),
                    BarcodeDetected = table.Column<bool>(type: "INTEGER", nullable: false),
                    ScanDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ContentType = table.Column<string>(type: "TEXT", nullable: true),
                    Data = table.Column<byte[]>(type: "BLOB", nullable: true),
                    Success = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TestScans", x => x.Id);
                });

            // Backs the TokenFile entity. The Id is autoincrement, and
            // TokenFileService.SaveTokenAsync deletes the old row before inserting, so the
            // remaining row's Id grows with each save. Starting from an empty table, three saves
            // leave one row with Id 3, not 1.
            migrationBuilder.CreateTable(
                name: "Tokens",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RegionCode = table.Column<int>(type: "INTEGER", nullable: false),
                    StationCode = table.Column<int>(type: "INTEGER", nullable: false),
                    FileName = table.Column<string>(type: "TEXT", nullable: true),
                    Data = table.Column<byte[]>(type: "BLOB", nullable: true)
                },
                constraints: table =>
                {
                    // Only the Id is keyed, so the schema itself allows several rows. A single row
                    // is kept only because SaveTokenAsync deletes the others before it inserts.
                    table.PrimaryKey("PK_Tokens", x => x.Id);
                });

            // Each row holds one certificate's bytes in Data and points at its package through
            // CertificatePackageId. That is why this table is created only after
            // CertificatePackages exists.
            migrationBuilder.CreateTable(
                name: "Certificates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CertificatePackageId = table.Column<int>(type: "INTEGER", nullable: false),
                    Data = table.Column<byte[]>(type: "BLOB", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Certificates", x => x.Id);
                    // Cascade: deleting a CertificatePackages row removes all its certificates in
                    // the same statement, so removing a package needs only the header row to be
                    // deleted.
                    table.ForeignKey(
                        name: "FK_Certificates_CertificatePackages_CertificatePackageId",
                        column: x => x.CertificatePackageId,
                        principalTable: "CertificatePackages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Depends on Dbo2Keys with cascade delete, and is itself optionally referenced by
            // Dbo2Numbers.PrintRequestId. BlankKind and Status hold integers; ConfirmDate is
            // nullable while CreateDate is required.
            migrationBuilder.CreateTable(
                name: "Dbo2PrintRequests",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Dbo2KeyId = table.Column<int>(type: "INTEGER", nullable: false),
                    BlankKind = table.Column<int>(type: "INTEGER", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ConfirmDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Dbo2PrintRequests", x => x.Id);
                    // Cascade: deleting a Dbo2Keys row removes its print requests.
                    table.ForeignKey(
                        name: "FK_Dbo2PrintRequests_Dbo2Keys_Dbo2KeyId",
                        column: x => x.Dbo2KeyId,
                        principalTable: "Dbo2Keys",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SymmetricKeys link to Files by a cascading FileId, but their ExamModuleId has no
            // foreign key. Deleting an exam module therefore leaves its symmetric keys in place,
            // while deleting the file removes them.
            migrationBuilder.CreateTable(
                name: "SymmetricKeys",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    FileId = table.Column<int>(type: "INTEGER", nullable: false),
                    LoadDate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SymmetricKeys", x => x.Id);
                    // Start of a cascade chain: deleting a Files row deletes its SymmetricKeys,
                    // and each of those deletes its KeyAuditoriums and KeyExchanges rows, which
                    // are created later with their own cascading keys.
                    table.ForeignKey(
                        name: "FK_SymmetricKeys_Files_FileId",
                        column: x => x.FileId,
                        principalTable: "Files",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Exams sit between InternetPackages and ExamModules. They carry their own SubjectCode
            // and ExamDate, and the schema does not require these to match the package's columns
            // of the same names.
            migrationBuilder.CreateTable(
                name: "Exams",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InternetPackageId = table.Column<int>(type: "INTEGER", nullable: false),
                    SubjectCode = table.Column<int>(type: "INTEGER", nullable: false),
                    ExamDate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Exams", x => x.Id);
                    // Cascade from the package: deleting one InternetPackages row deletes its
                    // Exams, then their ExamModules, then the auditoriums, checklists, journals,
                    // protocols, KegeKims, VoiceKims and every row below them, down to the scan
                    // and voice files. For example, a package with one exam and two modules loses
                    // both modules and all their scans in one delete.
                    table.ForeignKey(
                        name: "FK_Exams_InternetPackages_InternetPackageId",
                        column: x => x.InternetPackageId,
                        principalTable: "InternetPackages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row ties one ProgrammingLanguage integer, declared as "int" and so of integer
            // affinity, to a KegeRegisteredSoftware row. A program can have several languages
            // here, and all of them go when the program is deleted.
            migrationBuilder.CreateTable(
                name: "KegeProgrammingLanguages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProgrammingLanguage = table.Column<int>(type: "int", nullable: false),
                    SoftwareId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KegeProgrammingLanguages", x => x.Id);
                    // Cascade: removing a registered program removes its language rows.
                    table.ForeignKey(
                        name: "FK_KegeProgrammingLanguages_KegeRegisteredSoftware_SoftwareId",
                        column: x => x.SoftwareId,
                        principalTable: "KegeRegisteredSoftware",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // KimPrints rows belong to a KimPrintRequests row through PrintKimRequestId and go
            // with it on delete. Order, Status and PrintDate are required, PageCount and
            // ChangeStatusDate are nullable, and BreakAfterPrint is a required flag stored as 0 or
            // 1.
            migrationBuilder.CreateTable(
                name: "KimPrints",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PrintKimRequestId = table.Column<int>(type: "INTEGER", nullable: false),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    KimNumber = table.Column<string>(type: "TEXT", nullable: true),
                    BrName = table.Column<string>(type: "TEXT", nullable: true),
                    BrNumber = table.Column<string>(type: "TEXT", nullable: true),
                    PageCount = table.Column<int>(type: "INTEGER", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    PrinterName = table.Column<string>(type: "TEXT", nullable: true),
                    PrintDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ChangeStatusDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    BreakAfterPrint = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KimPrints", x => x.Id);
                    // Cascade: deleting a print request removes all its KimPrints rows.
                    table.ForeignKey(
                        name: "FK_KimPrints_KimPrintRequests_PrintKimRequestId",
                        column: x => x.PrintKimRequestId,
                        principalTable: "KimPrintRequests",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each Dbo2Numbers row belongs to a Dbo2Keys row and may also point at one
            // Dbo2PrintRequests row. PrintRequestId is nullable, so a number can exist without a
            // request.
            migrationBuilder.CreateTable(
                name: "Dbo2Numbers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Dbo2KeyId = table.Column<int>(type: "INTEGER", nullable: false),
                    Number = table.Column<string>(type: "TEXT", nullable: true),
                    BlankKind = table.Column<int>(type: "INTEGER", nullable: false),
                    PrintRequestId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Dbo2Numbers", x => x.Id);
                    // Required link with cascade: deleting the Dbo2Keys row deletes its numbers,
                    // just as it deletes its print requests.
                    table.ForeignKey(
                        name: "FK_Dbo2Numbers_Dbo2Keys_Dbo2KeyId",
                        column: x => x.Dbo2KeyId,
                        principalTable: "Dbo2Keys",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // No onDelete is given, so this key takes the migration default of no action.
                    // With foreign key enforcement on, deleting a Dbo2PrintRequests row that
                    // numbers still reference is rejected. Those numbers must first be deleted or
                    // have their PrintRequestId cleared.
                    table.ForeignKey(
                        name: "FK_Dbo2Numbers_Dbo2PrintRequests_PrintRequestId",
                        column: x => x.PrintRequestId,
                        principalTable: "Dbo2PrintRequests",
                        principalColumn: "Id");
                });

            // Each row gives, for one symmetric key, an auditorium Code with its SubjectCode and
            // ParticipantCount, all required; the rows go with their SymmetricKeys row.
            migrationBuilder.CreateTable(
                name: "KeyAuditoriums",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SymmetricKeyId = table.Column<int>(type: "INTEGER", nullable: false),
                    Code = table.Column<int>(type: "INTEGER", nullable: false),
                    SubjectCode = table.Column<int>(type: "INTEGER", nullable: false),
                    ParticipantCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KeyAuditoriums", x => x.Id);
                    // Cascade: removing a symmetric key removes its auditorium rows.
                    table.ForeignKey(
                        name: "FK_KeyAuditoriums_SymmetricKeys_SymmetricKeyId",
                        column: x => x.SymmetricKeyId,
                        principalTable: "SymmetricKeys",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // These rows also hang off SymmetricKeys with cascade. Each holds an AuditoriumCode, a
            // ParticipantCount and an optional Data BLOB.
            migrationBuilder.CreateTable(
                name: "KeyExchanges",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SymmetricKeyId = table.Column<int>(type: "INTEGER", nullable: false),
                    AuditoriumCode = table.Column<int>(type: "INTEGER", nullable: false),
                    ParticipantCount = table.Column<int>(type: "INTEGER", nullable: false),
                    Data = table.Column<byte[]>(type: "BLOB", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KeyExchanges", x => x.Id);
                    // Cascade: removing a symmetric key removes its key exchange rows.
                    table.ForeignKey(
                        name: "FK_KeyExchanges_SymmetricKeys_SymmetricKeyId",
                        column: x => x.SymmetricKeyId,
                        principalTable: "SymmetricKeys",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ExamModules is the hub that most per-module tables reference. ModuleType and
            // ExamState hold enum integers, so a PrintAndScan module in Preparation is stored as
            // ModuleType 1 and ExamState 1. Renumbering either enum would change the meaning of
            // stored rows. KeyAcitvateDate, ScanningStartDate and PassportId are nullable.
            migrationBuilder.CreateTable(
                name: "ExamModules",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamId = table.Column<int>(type: "INTEGER", nullable: false),
                    ModuleType = table.Column<int>(type: "INTEGER", nullable: false),
                    ExamState = table.Column<int>(type: "INTEGER", nullable: false),
                    IsReserve = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsOvz = table.Column<bool>(type: "INTEGER", nullable: false),
                    KeyAcitvateDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ScanningStartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    PassportId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // ExamModules.Id is referenced by about a dozen tables, including KegeTechKims
                    // and VoiceTechKims, which use it as their own key.
                    table.PrimaryKey("PK_ExamModules", x => x.Id);
                    // Required link with cascade: a module cannot outlive its exam.
                    table.ForeignKey(
                        name: "FK_ExamModules_Exams_ExamId",
                        column: x => x.ExamId,
                        principalTable: "Exams",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Optional link without cascade. PassportId may be null, and a passport still
                    // referenced by a module cannot be deleted while foreign keys are enforced.
                    // Deleting the module leaves the passport row in place.
                    table.ForeignKey(
                        name: "FK_ExamModules_Passports_PassportId",
                        column: x => x.PassportId,
                        principalTable: "Passports",
                        principalColumn: "Id");
                });

            // Each auditorium belongs to one module through ExamModuleId and is deleted with it.
            // Code is nullable, so an auditorium row can be stored without a code.
            migrationBuilder.CreateTable(
                name: "Auditoriums",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    Code = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Auditoriums", x => x.Id);
                    // Cascade: deleting a module deletes its auditoriums and, through
                    // ScanAuditoriumExams, all the scan data recorded for them.
                    table.ForeignKey(
                        name: "FK_Auditoriums_ExamModules_ExamModuleId",
                        column: x => x.ExamModuleId,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One row per checklist item. ExamModuleId is nullable so that the station-wide item
            // seeded below has no module. ChecklistItemType stores the enum integer, and Completed
            // is 0 or 1.
            migrationBuilder.CreateTable(
                name: "Checklists",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: true),
                    ChecklistItemType = table.Column<int>(type: "INTEGER", nullable: false),
                    Completed = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Checklists", x => x.Id);
                    // Cascade reaches only rows that have a module: deleting a module removes its
                    // items, while the seeded row with a null ExamModuleId is untouched.
                    table.ForeignKey(
                        name: "FK_Checklists_ExamModules_ExamModuleId",
                        column: x => x.ExamModuleId,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each journal row records a CreateDate and an IsDeleted flag for one module. The flag
            // can mark a journal deleted while its row stays; the row itself goes only when the
            // module is deleted.
            migrationBuilder.CreateTable(
                name: "ExamJournals",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExamJournals", x => x.Id);
                    // Cascade from the module, like the other per-module tables.
                    table.ForeignKey(
                        name: "FK_ExamJournals_ExamModules_ExamModuleId",
                        column: x => x.ExamModuleId,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Protocols store their own ModuleType next to ExamModuleId, plus the EndExamReason
            // integer. Like journals, they carry an IsDeleted flag in addition to the cascade from
            // the module.
            migrationBuilder.CreateTable(
                name: "ExamProtocols",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    ModuleType = table.Column<int>(type: "INTEGER", nullable: false),
                    EndExamReason = table.Column<int>(type: "INTEGER", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExamProtocols", x => x.Id);
                    // Cascade: deleting a module removes its protocols whatever their IsDeleted
                    // flag.
                    table.ForeignKey(
                        name: "FK_ExamProtocols_ExamModules_ExamModuleId",
                        column: x => x.ExamModuleId,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // KegeKims use a Guid key stored as TEXT with no Autoincrement, so the application
            // assigns the Ids; KegeTasks reference them later. The start, finish and save columns
            // are nullable, while VariantNumber, IsFinished and CreateDateTime are required.
            migrationBuilder.CreateTable(
                name: "KegeKims",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    BrNumber = table.Column<string>(type: "TEXT", nullable: true),
                    KimNumber = table.Column<string>(type: "TEXT", nullable: true),
                    VariantNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    AgreementDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsFinished = table.Column<bool>(type: "INTEGER", nullable: false),
                    StartExamDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    FinishExamDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    SaveDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    SaveFileName = table.Column<string>(type: "TEXT", nullable: true),
                    SaveFileSize = table.Column<int>(type: "INTEGER", nullable: true),
                    CreateDateTime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KegeKims", x => x.Id);
                    // Cascade: deleting a module removes its KegeKims, then their KegeTasks,
                    // KegeAnswers and KegeAnswerStructures.
                    table.ForeignKey(
                        name: "FK_KegeKims_ExamModules_ExamModuleId",
                        column: x => x.ExamModuleId,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // No key of its own: Id is both the primary key and the foreign key to ExamModules.Id.
            // There is at most one row per module, and its Id equals the module's, so module 7
            // gives row 7. The row is deleted with the module.
            migrationBuilder.CreateTable(
                name: "KegeTechKims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    QualityDisplay = table.Column<string>(type: "TEXT", nullable: true),
                    SaveAnswers = table.Column<string>(type: "TEXT", nullable: true),
                    SaveAttachments = table.Column<string>(type: "TEXT", nullable: true),
                    UpdateDateTime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KegeTechKims", x => x.Id);
                    table.ForeignKey(
                        name: "FK_KegeTechKims_ExamModules_Id",
                        column: x => x.Id,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Playback rows per module require a FileName; FirstPlaybackTime, LastPlaybackTime and
            // StopPlaybackTime are nullable.
            migrationBuilder.CreateTable(
                name: "Playbacks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    FileName = table.Column<string>(type: "TEXT", nullable: false),
                    FirstPlaybackTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LastPlaybackTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    StopPlaybackTime = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Playbacks", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Playbacks_ExamModules_ExamModuleId",
                        column: x => x.ExamModuleId,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Print journal rows per module carry FileName, AuditoriumCode and PrintedSetCount,
            // plus two text columns, ComputerUniqueHash and ComputerUniqueValue, neither of which
            // is a foreign key.
            migrationBuilder.CreateTable(
                name: "PrintJournals",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    FileName = table.Column<string>(type: "TEXT", nullable: true),
                    AuditoriumCode = table.Column<int>(type: "INTEGER", nullable: false),
                    PrintedSetCount = table.Column<int>(type: "INTEGER", nullable: false),
                    ComputerUniqueHash = table.Column<string>(type: "TEXT", nullable: true),
                    ComputerUniqueValue = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrintJournals", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PrintJournals_ExamModules_ExamModuleId",
                        column: x => x.ExamModuleId,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Token certificate rows go with their module on delete. ContainerName, RegNumber,
            // SerialNumber and Thumbprint are all nullable text.
            migrationBuilder.CreateTable(
                name: "TokenCertificates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    ContainerName = table.Column<string>(type: "TEXT", nullable: true),
                    RegNumber = table.Column<string>(type: "TEXT", nullable: true),
                    SerialNumber = table.Column<string>(type: "TEXT", nullable: true),
                    Thumbprint = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TokenCertificates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TokenCertificates_ExamModules_ExamModuleId",
                        column: x => x.ExamModuleId,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // VoiceKims are principal to VoiceRecords. SpeakerVolume and BackgroundMelodyVolume
            // are float columns stored as REAL. The begin, end and save times are nullable, while
            // CreateDateTime is required.
            migrationBuilder.CreateTable(
                name: "VoiceKims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ExamModuleId = table.Column<int>(type: "INTEGER", nullable: false),
                    BrNumber = table.Column<string>(type: "TEXT", nullable: true),
                    KimNumber = table.Column<string>(type: "TEXT", nullable: true),
                    VariantNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    SpeakerVolume = table.Column<float>(type: "REAL", nullable: false),
                    BackgroundMelodyVolume = table.Column<float>(type: "REAL", nullable: false),
                    BackgroundMelodyFileName = table.Column<string>(type: "TEXT", nullable: true),
                    AudioInDeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    CreateDateTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    BeginExamDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndExamDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    SaveDateTime = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VoiceKims", x => x.Id);
                    // Cascade: deleting a module removes its VoiceKims, their VoiceRecords and
                    // those records' VoiceFiles.
                    table.ForeignKey(
                        name: "FK_VoiceKims_ExamModules_ExamModuleId",
                        column: x => x.ExamModuleId,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same shared-key layout as KegeTechKims: Id is the ExamModules Id, so each module has
            // at most one row, and it is deleted with the module. Every text column is nullable,
            // and only UpdateDateTime is required.
            migrationBuilder.CreateTable(
                name: "VoiceTechKims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    QualityDisplay = table.Column<string>(type: "TEXT", nullable: true),
                    QualityMelody = table.Column<string>(type: "TEXT", nullable: true),
                    QualitySpeak = table.Column<string>(type: "TEXT", nullable: true),
                    Noise = table.Column<string>(type: "TEXT", nullable: true),
                    Interop = table.Column<string>(type: "TEXT", nullable: true),
                    Volume = table.Column<string>(type: "TEXT", nullable: true),
                    BackgroundMelody = table.Column<string>(type: "TEXT", nullable: true),
                    UpdateDateTime = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VoiceTechKims", x => x.Id);
                    table.ForeignKey(
                        name: "FK_VoiceTechKims_ExamModules_Id",
                        column: x => x.Id,
                        principalTable: "ExamModules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Hangs off Auditoriums and is principal to ScanAuditoriumExamLog, ScanSessions,
            // ScanStatisticItems and TestScannings. AllowedBlankTypes is a long stored in an
            // INTEGER column, and the many count columns are nullable ints. IsDeleted marks a row
            // without removing it, and ExportTime is nullable.
            migrationBuilder.CreateTable(
                name: "ScanAuditoriumExams",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AuditoriumId = table.Column<int>(type: "INTEGER", nullable: false),
                    AllowedBlankTypes = table.Column<long>(type: "INTEGER", nullable: false),
                    OutOfKey = table.Column<bool>(type: "INTEGER", nullable: false),
                    ParticipantCount = table.Column<int>(type: "INTEGER", nullable: true),
                    PrintedSetCount = table.Column<int>(type: "INTEGER", nullable: true),
                    KimCount = table.Column<int>(type: "INTEGER", nullable: true),
                    RejectKimCount = table.Column<int>(type: "INTEGER", nullable: true),
                    DraftCount = table.Column<int>(type: "INTEGER", nullable: true),
                    Reg = table.Column<int>(type: "INTEGER", nullable: true),
                    A1 = table.Column<int>(type: "INTEGER", nullable: true),
                    A2Sh1 = table.Column<int>(type: "INTEGER", nullable: true),
                    A2Sh2 = table.Column<int>(type: "INTEGER", nullable: true),
                    Additional = table.Column<int>(type: "INTEGER", nullable: true),
                    Absence = table.Column<int>(type: "INTEGER", nullable: true),
                    Aborted = table.Column<int>(type: "INTEGER", nullable: true),
                    Deleted = table.Column<int>(type: "INTEGER", nullable: true),
                    SavedWorkCount = table.Column<int>(type: "INTEGER", nullable: true),
                    BrailleKimCount = table.Column<int>(type: "INTEGER", nullable: true),
                    IgnoreNotifications = table.Column<bool>(type: "INTEGER", nullable: false),
                    MissingRequiredForms = table.Column<string>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    ExportTime = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScanAuditoriumExams", x => x.Id);
                    // Cascade: a ScanAuditoriumExams row goes with its auditorium and takes its
                    // sessions, scans, statistics, log rows and test scanning with it.
                    table.ForeignKey(
                        name: "FK_ScanAuditoriumExams_Auditoriums_AuditoriumId",
                        column: x => x.AuditoriumId,
                        principalTable: "Auditoriums",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // KegeTasks use application-assigned Guid keys and belong to a KegeKims row. They are
            // principal to KegeAnswers and to the one-to-one KegeAnswerStructures.
            migrationBuilder.CreateTable(
                name: "KegeTasks",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Number = table.Column<int>(type: "INTEGER", nullable: false),
                    Label = table.Column<string>(type: "TEXT", nullable: true),
                    PdfPageNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    KegeKimId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KegeTasks", x => x.Id);
                    table.ForeignKey(
                        name: "FK_KegeTasks_KegeKims_KegeKimId",
                        column: x => x.KegeKimId,
                        principalTable: "KegeKims",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // VoiceRecords use Guid keys while their parent VoiceKims has integer keys, so
            // VoiceKimId is an INTEGER column. VoiceFiles below reference these records.
            migrationBuilder.CreateTable(
                name: "VoiceRecords",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    VoiceKimId = table.Column<int>(type: "INTEGER", nullable: false),
                    TaskNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    RecordType = table.Column<int>(type: "INTEGER", nullable: false),
                    PhotoNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    StartTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VoiceRecords", x => x.Id);
                    // Cascade: deleting a voice KIM row removes its records and, through them,
                    // their files.
                    table.ForeignKey(
                        name: "FK_VoiceRecords_VoiceKims_VoiceKimId",
                        column: x => x.VoiceKimId,
                        principalTable: "VoiceKims",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Repeats the count columns of ScanAuditoriumExams for one ScanAuditoriumExamId,
            // adding ActionType, ChangeDate and a required Editor. ActionType declares maxLength
            // 1, but SQLite does not enforce lengths on TEXT, so only the model keeps it to one
            // character.
            migrationBuilder.CreateTable(
                name: "ScanAuditoriumExamLog",
                columns: table => new
                {
                    LogId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ScanAuditoriumExamId = table.Column<int>(type: "INTEGER", nullable: false),
                    OutOfKey = table.Column<bool>(type: "INTEGER", nullable: false),
                    ParticipantCount = table.Column<int>(type: "INTEGER", nullable: true),
                    PrintedSetCount = table.Column<int>(type: "INTEGER", nullable: true),
                    KimCount = table.Column<int>(type: "INTEGER", nullable: true),
                    RejectKimCount = table.Column<int>(type: "INTEGER", nullable: true),
                    DraftCount = table.Column<int>(type: "INTEGER", nullable: true),
                    Reg = table.Column<int>(type: "INTEGER", nullable: true),
                    A1 = table.Column<int>(type: "INTEGER", nullable: true),
                    A2Sh1 = table.Column<int>(type: "INTEGER", nullable: true),
                    A2Sh2 = table.Column<int>(type: "INTEGER", nullable: true),
                    Additional = table.Column<int>(type: "INTEGER", nullable: true),
                    Absence = table.Column<int>(type: "INTEGER", nullable: true),
                    Aborted = table.Column<int>(type: "INTEGER", nullable: true),
                    Deleted = table.Column<int>(type: "INTEGER", nullable: true),
                    SavedWorkCount = table.Column<int>(type: "INTEGER", nullable: true),
                    BrailleKimCount = table.Column<int>(type: "INTEGER", nullable: true),
                    ActionType = table.Column<string>(type: "TEXT", maxLength: 1, nullable: false),
                    ChangeDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Editor = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The key column is LogId rather than Id. It is autoincrement, so log entries
                    // never reuse a number.
                    table.PrimaryKey("PK_ScanAuditoriumExamLog", x => x.LogId);
                    table.ForeignKey(
                        name: "FK_ScanAuditoriumExamLog_ScanAuditoriumExams_ScanAuditoriumExamId",
                        column: x => x.ScanAuditoriumExamId,
                        principalTable: "ScanAuditoriumExams",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each session belongs to a ScanAuditoriumExams row through a column named
            // AuditoriumExamId. It holds the scanner name, vendor and model, a required Start and
            // a nullable End.
            migrationBuilder.CreateTable(
                name: "ScanSessions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AuditoriumExamId = table.Column<int>(type: "INTEGER", nullable: false),
                    ScannerName = table.Column<string>(type: "TEXT", nullable: true),
                    ScannerVendor = table.Column<string>(type: "TEXT", nullable: true),
                    ScannerModel = table.Column<string>(type: "TEXT", nullable: true),
                    Start = table.Column<DateTime>(type: "TEXT", nullable: false),
                    End = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScanSessions", x => x.Id);
                    // Cascade: deleting an auditorium exam removes its sessions and, through them,
                    // every scan and scan file.
                    table.ForeignKey(
                        name: "FK_ScanSessions_ScanAuditoriumExams_AuditoriumExamId",
                        column: x => x.AuditoriumExamId,
                        principalTable: "ScanAuditoriumExams",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Stores an ActualCount per StatType for one ScanAuditoriumExams row. The index
            // created later on both columns is not unique, so the schema allows two rows with the
            // same StatType.
            migrationBuilder.CreateTable(
                name: "ScanStatisticItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ScanAuditoriumExamId = table.Column<int>(type: "INTEGER", nullable: false),
                    StatType = table.Column<int>(type: "INTEGER", nullable: false),
                    ActualCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScanStatisticItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ScanStatisticItems_ScanAuditoriumExams_ScanAuditoriumExamId",
                        column: x => x.ScanAuditoriumExamId,
                        principalTable: "ScanAuditoriumExams",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Test scanning rows reference ScanAuditoriumExams with cascade. A unique index
            // created later limits each auditorium exam to one row, so a second insert for the
            // same ScanAuditoriumExamId fails.
            migrationBuilder.CreateTable(
                name: "TestScannings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ScanAuditoriumExamId = table.Column<int>(type: "INTEGER", nullable: false),
                    Completed = table.Column<bool>(type: "INTEGER", nullable: false),
                    ScannerName = table.Column<string>(type: "TEXT", nullable: true),
                    ScannerVendor = table.Column<string>(type: "TEXT", nullable: true),
                    ScannerModel = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TestScannings", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TestScannings_ScanAuditoriumExams_ScanAuditoriumExamId",
                        column: x => x.ScanAuditoriumExamId,
                        principalTable: "ScanAuditoriumExams",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Answers are addressed by Row and Column with a nullable Value, keyed by a Guid and
            // deleted with their KegeTasks row.
            migrationBuilder.CreateTable(
                name: "KegeAnswers",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Row = table.Column<int>(type: "INTEGER", nullable: false),
                    Column = table.Column<int>(type: "INTEGER", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    KegeTaskId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KegeAnswers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_KegeAnswers_KegeTasks_KegeTaskId",
                        column: x => x.KegeTaskId,
                        principalTable: "KegeTasks",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Shared-key one-to-one: Id is both the key and the foreign key to KegeTasks.Id, so
            // each task has at most one answer structure. AnswerType, Length, ValidationAnswerType
            // and the table answer width and height are all required.
            migrationBuilder.CreateTable(
                name: "KegeAnswerStructures",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    AnswerType = table.Column<int>(type: "INTEGER", nullable: false),
                    Length = table.Column<int>(type: "INTEGER", nullable: false),
                    ValidationAnswerType = table.Column<int>(type: "INTEGER", nullable: false),
                    TableAnswWidth = table.Column<int>(type: "INTEGER", nullable: false),
                    TableAnswHeight = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KegeAnswerStructures", x => x.Id);
                    table.ForeignKey(
                        name: "FK_KegeAnswerStructures_KegeTasks_Id",
                        column: x => x.Id,
                        principalTable: "KegeTasks",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row holds required Data and ContentType for one VoiceRecords row. The unique
            // index on VoiceRecordId and ContentType created below allows only one file per
            // content type per record.
            migrationBuilder.CreateTable(
                name: "VoiceFiles",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    VoiceRecordId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Data = table.Column<byte[]>(type: "BLOB", nullable: false),
                    ContentType = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VoiceFiles", x => x.Id);
                    table.ForeignKey(
                        name: "FK_VoiceFiles_VoiceRecords_VoiceRecordId",
                        column: x => x.VoiceRecordId,
                        principalTable: "VoiceRecords",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Scans use Guid keys and belong to a ScanSessions row. BlankType is a long in an
            // INTEGER column, and Order, Rotation, PageNo, PageCount and TimeOfProcessing are
            // required. IsDeleted marks a scan without removing it, and EanChangeDate is the only
            // nullable date.
            migrationBuilder.CreateTable(
                name: "Scans",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ScanSessionId = table.Column<int>(type: "INTEGER", nullable: false),
                    QrCode = table.Column<string>(type: "TEXT", nullable: true),
                    Ean13 = table.Column<string>(type: "TEXT", nullable: true),
                    NextBlankEan13 = table.Column<string>(type: "TEXT", nullable: true),
                    SubjectCode = table.Column<int>(type: "INTEGER", nullable: false),
                    BlankType = table.Column<long>(type: "INTEGER", nullable: false),
                    BlankSubType = table.Column<int>(type: "INTEGER", nullable: false),
                    BadFormatType = table.Column<int>(type: "INTEGER", nullable: false),
                    Comment = table.Column<string>(type: "TEXT", nullable: true),
                    NotFoundNextBlank = table.Column<bool>(type: "INTEGER", nullable: false),
                    NotFoundPreviousBlank = table.Column<bool>(type: "INTEGER", nullable: false),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    Rotation = table.Column<int>(type: "INTEGER", nullable: false),
                    PageNo = table.Column<int>(type: "INTEGER", nullable: false),
                    PageCount = table.Column<int>(type: "INTEGER", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    ScanTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    TimeOfProcessing = table.Column<int>(type: "INTEGER", nullable: false),
                    EanChangeDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Scans", x => x.Id);
                    // Cascade: deleting a session removes its scans and their files.
                    table.ForeignKey(
                        name: "FK_Scans_ScanSessions_ScanSessionId",
                        column: x => x.ScanSessionId,
                        principalTable: "ScanSessions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Shared-key table: Id equals the Scans Id, so a scan has at most one row here. Data
            // is required, and the row is deleted with its scan.
            migrationBuilder.CreateTable(
                name: "OriginalScanFiles",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Data = table.Column<byte[]>(type: "BLOB", nullable: false),
                    ContentType = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OriginalScanFiles", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OriginalScanFiles_Scans_Id",
                        column: x => x.Id,
                        principalTable: "Scans",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same one-to-one layout as OriginalScanFiles, adding nullable RecognitionJson and
            // RecognitionCompletedTime. A scan can therefore have one row in each of the two
            // tables, and both are removed with it.
            migrationBuilder.CreateTable(
                name: "ScanFiles",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Data = table.Column<byte[]>(type: "BLOB", nullable: false),
                    ContentType = table.Column<string>(type: "TEXT", nullable: true),
                    RecognitionJson = table.Column<string>(type: "TEXT", nullable: true),
                    RecognitionCompletedTime = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScanFiles", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ScanFiles_Scans_Id",
                        column: x => x.Id,
                        principalTable: "Scans",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Seeds the station-wide checklist item: Id 1, ChecklistItemType 1
            // (SysDateTimeChecked), not completed and with no module. Because the Id is given
            // explicitly, SQLite's autoincrement counter moves to 1, so the next checklist row
            // inserted by the application gets Id 2.
            migrationBuilder.InsertData(
                table: "Checklists",
                columns: new[] { "Id", "ChecklistItemType", "Completed", "ExamModuleId" },
                values: new object[] { 1, 1, false, null });

            // From here every foreign key column gets an index. The index lets a parent's children
            // be found, and cascade deletes run, without scanning the whole child table. Most of
            // these indexes are plain, non-unique ones.
            migrationBuilder.CreateIndex(
                name: "IX_Auditoriums_ExamModuleId",
                table: "Auditoriums",
                column: "ExamModuleId");

            migrationBuilder.CreateIndex(
                name: "IX_Certificates_CertificatePackageId",
                table: "Certificates",
                column: "CertificatePackageId");

            migrationBuilder.CreateIndex(
                name: "IX_Checklists_ExamModuleId",
                table: "Checklists",
                column: "ExamModuleId");

            // Dbo2Numbers gets one index per foreign key, on Dbo2KeyId here and on PrintRequestId
            // next, so both links can be followed without a table scan.
            migrationBuilder.CreateIndex(
                name: "IX_Dbo2Numbers_Dbo2KeyId",
                table: "Dbo2Numbers",
                column: "Dbo2KeyId");

            migrationBuilder.CreateIndex(
                name: "IX_Dbo2Numbers_PrintRequestId",
                table: "Dbo2Numbers",
                column: "PrintRequestId");

            migrationBuilder.CreateIndex(
                name: "IX_Dbo2PrintRequests_Dbo2KeyId",
                table: "Dbo2PrintRequests",
                column: "Dbo2KeyId");

            migrationBuilder.CreateIndex(
                name: "IX_ExamJournals_ExamModuleId",
                table: "ExamJournals",
                column: "ExamModuleId");

            // Indexes modules by ExamId for finding an exam's modules and for the cascade from
            // Exams.
            migrationBuilder.CreateIndex(
                name: "IX_ExamModules_ExamId",
                table: "ExamModules",
                column: "ExamId");

            // Unique on PassportId, so no two modules may share a passport. SQLite treats NULLs in
            // a unique index as distinct, so any number of modules can have no passport.
            migrationBuilder.CreateIndex(
                name: "IX_ExamModules_PassportId",
                table: "ExamModules",
                column: "PassportId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ExamProtocols_ExamModuleId",
                table: "ExamProtocols",
                column: "ExamModuleId");

            // Indexes exams by InternetPackageId, the first step of the cascade from a package.
            migrationBuilder.CreateIndex(
                name: "IX_Exams_InternetPackageId",
                table: "Exams",
                column: "InternetPackageId");

            migrationBuilder.CreateIndex(
                name: "IX_KegeAnswers_KegeTaskId",
                table: "KegeAnswers",
                column: "KegeTaskId");

            migrationBuilder.CreateIndex(
                name: "IX_KegeKims_ExamModuleId",
                table: "KegeKims",
                column: "ExamModuleId");

            migrationBuilder.CreateIndex(
                name: "IX_KegeProgrammingLanguages_SoftwareId",
                table: "KegeProgrammingLanguages",
                column: "SoftwareId");

            migrationBuilder.CreateIndex(
                name: "IX_KegeTasks_KegeKimId",
                table: "KegeTasks",
                column: "KegeKimId");

            migrationBuilder.CreateIndex(
                name: "IX_KeyAuditoriums_SymmetricKeyId",
                table: "KeyAuditoriums",
                column: "SymmetricKeyId");

            migrationBuilder.CreateIndex(
                name: "IX_KeyExchanges_SymmetricKeyId",
                table: "KeyExchanges",
                column: "SymmetricKeyId");

            migrationBuilder.CreateIndex(
                name: "IX_KimPrints_PrintKimRequestId",
                table: "KimPrints",
                column: "PrintKimRequestId");

            migrationBuilder.CreateIndex(
                name: "IX_Playbacks_ExamModuleId",
                table: "Playbacks",
                column: "ExamModuleId");

            migrationBuilder.CreateIndex(
                name: "IX_PrintJournals_ExamModuleId",
                table: "PrintJournals",
                column: "ExamModuleId");

            migrationBuilder.CreateIndex(
                name: "IX_ScanAuditoriumExamLog_ScanAuditoriumExamId",
                table: "ScanAuditoriumExamLog",
                column: "ScanAuditoriumExamId");

            // Indexes ScanAuditoriumExams by AuditoriumId for the cascade from Auditoriums.
            migrationBuilder.CreateIndex(
                name: "IX_ScanAuditoriumExams_AuditoriumId",
                table: "ScanAuditoriumExams",
                column: "AuditoriumId");

            migrationBuilder.CreateIndex(
                name: "IX_Scans_ScanSessionId",
                table: "Scans",
                column: "ScanSessionId");

            // Indexed on AuditoriumExamId, the session table's foreign key column.
            migrationBuilder.CreateIndex(
                name: "IX_ScanSessions_AuditoriumExamId",
                table: "ScanSessions",
                column: "AuditoriumExamId");

            // Composite index with ScanAuditoriumExamId first. It serves both the foreign key and
            // lookups by exam and StatType together, and because it is not unique, duplicate
            // StatType rows per exam are allowed.
            migrationBuilder.CreateIndex(
                name: "IX_ScanStatisticItems_ScanAuditoriumExamId_StatType",
                table: "ScanStatisticItems",
                columns: new[] { "ScanAuditoriumExamId", "StatType" });

            migrationBuilder.CreateIndex(
                name: "IX_SymmetricKeys_FileId",
                table: "SymmetricKeys",
                column: "FileId");

            // Unique: at most one TestScannings row per ScanAuditoriumExams row, which makes that
            // relation one-to-one.
            migrationBuilder.CreateIndex(
                name: "IX_TestScannings_ScanAuditoriumExamId",
                table: "TestScannings",
                column: "ScanAuditoriumExamId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_TokenCertificates_ExamModuleId",
                table: "TokenCertificates",
                column: "ExamModuleId");

            // Unique over both columns. A voice record may have files of different content types,
            // but a second file with the same ContentType for the same record is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_VoiceFiles_VoiceRecordId_ContentType",
                table: "VoiceFiles",
                columns: new[] { "VoiceRecordId", "ContentType" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_VoiceKims_ExamModuleId",
                table: "VoiceKims",
                column: "ExamModuleId");

            // Last index; at this point every table exists and the one checklist row is seeded.
            migrationBuilder.CreateIndex(
                name: "IX_VoiceRecords_VoiceKimId",
                table: "VoiceRecords",
                column: "VoiceKimId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops every table, and its data, in reverse dependency order. Leaf tables such
            // as Certificates, Dbo2Numbers and the scan files go first, their parents later, and
            // InternetPackages last. No table is dropped while another still references it.
            migrationBuilder.DropTable(
                name: "Certificates");

            // Dropping Checklists also removes the seeded station-wide row; running Up again
            // re-creates it.
            migrationBuilder.DropTable(
                name: "Checklists");

            // ComputerUniqueHash has no links, so its place in the order does not matter; dropping
            // it discards the stored Guid.
            migrationBuilder.DropTable(
                name: "ComputerUniqueHash");

            // Dbo2Numbers goes before both Dbo2PrintRequests and Dbo2Keys, because it references
            // each of them.
            migrationBuilder.DropTable(
                name: "Dbo2Numbers");

            migrationBuilder.DropTable(
                name: "Equipments");

            migrationBuilder.DropTable(
                name: "ExamJournals");

            migrationBuilder.DropTable(
                name: "ExamProtocols");

            migrationBuilder.DropTable(
                name: "KegeAnswers");

            migrationBuilder.DropTable(
                name: "KegeAnswerStructures");

            migrationBuilder.DropTable(
                name: "KegeProgrammingLanguages");

            migrationBuilder.DropTable(
                name: "KegeTechKims");

            migrationBuilder.DropTable(
                name: "KegeWorkingDirectory");

            migrationBuilder.DropTable(
                name: "KeyAuditoriums");

            migrationBuilder.DropTable(
                name: "KeyExchanges");

            migrationBuilder.DropTable(
                name: "KimPrints");

            // OriginalScanFiles and ScanFiles reference Scans, so they are dropped before Scans.
            migrationBuilder.DropTable(
                name: "OriginalScanFiles");

            migrationBuilder.DropTable(
                name: "Playbacks");

            migrationBuilder.DropTable(
                name: "PrintJournals");

            migrationBuilder.DropTable(
                name: "ScanAuditoriumExamLog");

            migrationBuilder.DropTable(
                name: "ScanFiles");

            migrationBuilder.DropTable(
                name: "ScanStatisticItems");

            migrationBuilder.DropTable(
                name: "Stations");

            migrationBuilder.DropTable(
                name: "TestPrints");

            migrationBuilder.DropTable(
                name: "TestScannings");

            migrationBuilder.DropTable(
                name: "TestScans");

            migrationBuilder.DropTable(
                name: "TokenCertificates");

            // Tokens, like the other unreferenced tables, could go in any position.
            migrationBuilder.DropTable(
                name: "Tokens");

            migrationBuilder.DropTable(
                name: "VoiceFiles");

            migrationBuilder.DropTable(
                name: "VoiceTechKims");

            // CertificatePackages follows Certificates, which referenced it.
            migrationBuilder.DropTable(
                name: "CertificatePackages");

            // Dbo2PrintRequests goes after Dbo2Numbers and before Dbo2Keys.
            migrationBuilder.DropTable(
                name: "Dbo2PrintRequests");

            // KegeTasks goes after KegeAnswers and KegeAnswerStructures and before KegeKims.
            migrationBuilder.DropTable(
                name: "KegeTasks");

            migrationBuilder.DropTable(
                name: "KegeRegisteredSoftware");

            // SymmetricKeys goes after KeyAuditoriums and KeyExchanges and before Files.
            migrationBuilder.DropTable(
                name: "SymmetricKeys");

            migrationBuilder.DropTable(
                name: "KimPrintRequests");

            // Scans goes after its two file tables and before ScanSessions.
            migrationBuilder.DropTable(
                name: "Scans");

            // VoiceRecords goes after VoiceFiles and before VoiceKims.
            migrationBuilder.DropTable(
                name: "VoiceRecords");

            // Dbo2Keys goes once both of its child tables are gone.
            migrationBuilder.DropTable(
                name: "Dbo2Keys");

            migrationBuilder.DropTable(
                name: "KegeKims");

            migrationBuilder.DropTable(
                name: "Files");

            migrationBuilder.DropTable(
                name: "ScanSessions");

            migrationBuilder.DropTable(
                name: "VoiceKims");

            // ScanAuditoriumExams goes only after its log, sessions, statistics and test scanning
            // tables.
            migrationBuilder.DropTable(
                name: "ScanAuditoriumExams");

            migrationBuilder.DropTable(
                name: "Auditoriums");

            // ExamModules goes after every table that references it, from Auditoriums to
            // VoiceTechKims. It goes before Exams and Passports, which it references.
            migrationBuilder.DropTable(
                name: "ExamModules");

            migrationBuilder.DropTable(
                name: "Exams");

            // Passports goes after ExamModules, because modules pointed at it without cascade.
            migrationBuilder.DropTable(
                name: "Passports");

            // InternetPackages, the root of the exam hierarchy, is dropped last.
            migrationBuilder.DropTable(
                name: "InternetPackages");
        }
    }
}
