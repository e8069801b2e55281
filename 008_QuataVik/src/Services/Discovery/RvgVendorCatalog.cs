namespace QuataVik.Services.Discovery;

using QuataVik.Services.Abstractions;

/// <summary>
/// The vendor table the dental defaults source has to offer, as closed data.
/// </summary>
/// <remarks>
/// <para>
/// Each entry says where a vendor's application and image store are usually found:
/// registry values the installer wrote, fixed folder templates, and folder-name
/// searches under the machine's usual roots, separately per platform. The data
/// markers name the files and folders that confirm a candidate store.
/// </para>
/// <para>
/// The registry probes read what the installer already wrote and find nothing on a
/// machine where the application is not installed, after which the same roots are
/// searched as ordinary folders, so a readable copy of the store is still found.
/// </para>
/// </remarks>
internal sealed class RvgVendorCatalog
{
    /// <summary>
    /// Uninstall key prefix shared by every InstallLocation probe, with a trailing backslash so a
    /// GUID or product name can be appended directly. For example, "{2617D3CD-...}" becomes
    /// HKLM\...\Uninstall\{2617D3CD-...}.
    /// </summary>
    private const string WindowsRegistryUninstall = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
    /// <summary>
    /// Gendex key whose DefaultImageDrive value both VixWin entries read. It sits under HKCU, so
    /// only the current user's hive is consulted for it.
    /// </summary>
    private const string WindowsGendexDatabase = @"HKCU\SOFTWARE\Gendex\VixWin32\Database";

    /// <summary>
    /// Built once per catalog instance, and the array is never exposed as mutable. Entries keep the
    /// order listed in BuildVendors.
    /// </summary>
    public IReadOnlyList<RvgVendorDescriptor> Vendors { get; } = BuildVendors();

    /// <summary>
    /// Both VixWin entries share the same application folders and the same Gendex registry value.
    /// They differ in which folder name each entry searches and tries first.
    /// </summary>
    private static IReadOnlyList<RvgVendorDescriptor> BuildVendors()
        => new RvgVendorDescriptor[]
        {
            VixWinStandalone(),
            VixWinBridge(),
            Sidexis(),
            Romexis(),
            Carestream(),
            EzDent(),
        };

    /// <summary>
    /// VixWin (Gendex) with its own image store under a drive C folder.
    /// </summary>
    /// <remarks>
    /// TIFF and JPEG images with PATS.DBF holding the practice's patient list. The
    /// documented data root is the registry value DefaultImageDrive, and the folder
    /// name under it is chosen by VixWin's Dbmode property: 0 means VXIMAGES and 1
    /// means VXDATA. The probes below search both names rather than reading Dbmode,
    /// so a machine with either mode is found; anything the registry misses falls
    /// back to the folder searches.
    /// </remarks>
    private static RvgVendorDescriptor VixWinStandalone() => new(
        Id: "vixwin-standalone",
        DisplayName: "VixWin Platinum (Gendex) - standalone",
        ApplicationFolderTemplates: new[]
        {
            @"{Drive_C}\VixWin", @"{ProgramFiles}\VixWin",
            @"{ProgramFilesX86}\VixWin", "{Applications}/VixWin",
        },
        DataMarkers: new[]
        {
            Extension(".tif", required: true), Extension(".tiff", required: false),
            Extension(".jpg", required: false), Extension(".jpeg", required: false),
            File("PATS.DBF", required: false), File("PATS.CDX", required: false),
        },
        ProbesByPlatform: PlatformMap(
            windows: new RvgLocationProbe[]
            {
                Search(WindowsGendexDatabase, "VXDATA", "DefaultImageDrive"),
                Search(WindowsGendexDatabase, "VXIMAGES", "DefaultImageDrive"),
                InstallLocation("{F7B7AF40-94DA-11D6-B21D-98B111DACF57}"),
                InstallLocation("{3B380195-FA7A-44EA-81E8-9CD22CA5259C}"),
                InstallLocation("{920E1795-6735-4326-8534-AEC3D9F51260}"),
                RegistryDefaultValue(@"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\VixWin2000"),
                Search("{Drive_C}", "VXDATA"),
                Search("{ProgramFilesX86}", "VXDATA"),
                Search("{ProgramData}", "VXDATA"),
            },
            posix: new RvgLocationProbe[]
            {
                Search("{AppData}", "VXDATA"),
                Search("{Home}", "VXDATA"),
                Search("{Home}/.wine/drive_c", "VXDATA"),
                Search("{Documents}", "VXDATA"),
                RootSearch("{Documents}", "VIXWIN"),
                RootSearch("{Home}", "VIXWIN"),
            }),
        DataFormatNotes: "TIFF images (tif, tiff, jpg, jpeg); PATS.DBF/PATS.CDX holds " +
            "patients and PTSN (C(8)) is the authoritative patient id; files are named " +
            "<patientId><2-char index>.<ext>, with tags 270 (232-byte old header) and " +
            "315 (512-byte new header).",
        Notes: new[]
        {
            "The documented data root is the registry value DefaultImageDrive with the " +
            "folder name chosen by Dbmode (0 prefers VXIMAGES, 1 prefers VXDATA); this " +
            "locator probes both names and lets the markers and evidence rank them rather " +
            "than reading Dbmode.",
            "The bridge variant stores images under VXIMAGES and is also covered by the " +
            "'vixwin-bridge' entry.",
            "Installation is confirmed by VixWin.exe in the vendor documents; a folder " +
            "merely named VixWin proves nothing, so it is reported only as application " +
            "evidence.",
        },
        UsesServerDatabase: false);

    /// <summary>
    /// VixWin used as a bridge to another dental system, so the images sit in VXIMAGES.
    /// </summary>
    /// <remarks>
    /// The file layout and marker files are the same as in the standalone store; the
    /// bridge entry searches VXIMAGES first.
    /// </remarks>
    private static RvgVendorDescriptor VixWinBridge() => new(
        Id: "vixwin-bridge",
        DisplayName: "VixWin Platinum (Gendex) - bridge",
        ApplicationFolderTemplates: new[]
        {
            @"{Drive_C}\VixWin", @"{ProgramFiles}\VixWin",
            @"{ProgramFilesX86}\VixWin", "{Applications}/VixWin",
        },
        DataMarkers: new[]
        {
            Extension(".tif", required: true), Extension(".tiff", required: false),
            Extension(".jpg", required: false), File("PATS.DBF", required: false),
        },
        ProbesByPlatform: PlatformMap(
            windows: new RvgLocationProbe[]
            {
                Search(WindowsGendexDatabase, "VXIMAGES", "DefaultImageDrive"),
                Search(WindowsGendexDatabase, "VXDATA", "DefaultImageDrive"),
                Search("{Drive_C}", "VXIMAGES"),
                Search("{ProgramFilesX86}", "VXIMAGES"),
                Search("{ProgramData}", "VXIMAGES"),
            },
            posix: new RvgLocationProbe[]
            {
                Search("{AppData}", "VXIMAGES"),
                Search("{Home}", "VXIMAGES"),
                Search("{Home}/.wine/drive_c", "VXIMAGES"),
                RootSearch("{Documents}", "VIXWIN"),
            }),
        DataFormatNotes: "Same TIFF and header layout as the standalone store, but " +
            "images are written into VXIMAGES while the practice database stays with the " +
            "bridging application.",
        Notes: new[]
        {
            "Selected when a practice bridges VixWin into a third-party system instead of " +
            "running it standalone.",
        },
        UsesServerDatabase: false);

    /// <summary>
    /// Sidexis 4 by Dentsply Sirona, with its documented uninstall GUIDs.
    /// </summary>
    /// <remarks>
    /// Sidexis keeps PDATA for the practice database and PDATASEC for the patient
    /// image store, with *_RasterImage.dcm images and *.preview.jpg or *.snapshot.png
    /// previews in a P_&lt;bucket&gt;/P_&lt;patient&gt; layout.
    /// </remarks>
    private static RvgVendorDescriptor Sidexis() => new(
        Id: "sidexis",
        DisplayName: "Dentsply Sirona Sidexis 4",
        ApplicationFolderTemplates: new[]
        {
            @"{ProgramFiles}\Dentsply Sirona", @"{ProgramFilesX86}\Dentsply Sirona",
            "{Applications}/Sidexis",
        },
        DataMarkers: new[]
        {
            Extension(".dcm", required: true), File("MediaShare.config", required: false),
            Extension(".jpg", required: false), Extension(".png", required: false),
        },
        ProbesByPlatform: PlatformMap(
            windows: new RvgLocationProbe[]
            {
                InstallLocation("{1C9606B3-CE52-4C0B-9D61-5D948EF54C92}"),
                RegistryDefaultValue(@"HKLM\SOFTWARE\Sirona\SIDEXIS4\InstallLocation"),
                InstallLocation("{8417FEC9-34D2-4097-9669-21D04589AB04}"),
                InstallLocation("{413F079D-82CF-42FE-ADF0-EEE4E98B7413}"),
                InstallLocation("{42055A73-77FB-4A4B-A6EA-53D35C251420}"),
                InstallLocation("{430E1156-6996-42D9-AF5F-A0ACB11AB430}"),
                InstallLocation("{431C72A8-42BC-4369-B4D6-39CCB9A9F431}"),
                InstallLocation("{441D2A31-AC22-4B0D-BD4D-C39F54BB0441}"),
                Search("{Drive_C}", "PDATASEC"),
                Search("{ProgramData}", "PDATASEC"),
                Search("{PublicDocuments}", "PDATASEC"),
                Search("{Drive_C}", "PDATA"),
                Search("{ProgramData}", "PDATA"),
            },
            posix: new RvgLocationProbe[]
            {
                Search("{AppData}", "PDATASEC"),
                Search("{Home}", "PDATASEC"),
                Search("{Home}/.wine/drive_c", "PDATASEC"),
                Search("{Documents}", "PDATASEC"),
                RootSearch("{Documents}", "SIDEXIS-S3"),
                RootSearch("{Documents}", "SIDEXIS"),
            }),
        DataFormatNotes: "PDATA holds the practice database, PDATASEC the newer " +
            "patient image store laid out as P_<PatientKey/100 padded to 4>\\P_<PatientKey " +
            "padded to 6>, with *_RasterImage.dcm per image and *.preview.jpg / " +
            "*.snapshot.png previews; older data is 16-bit TIFF.",
        Notes: new[]
        {
            "Seven Uninstall GUIDs are documented; the locator reads InstallLocation from " +
            "each and lets the markers decide, so extra GUIDs can be appended here without " +
            "touching code.",
        },
        UsesServerDatabase: false);

    /// <summary>
    /// Planmeca Romexis, whose data root is kept in its database rather than in the install folder.
    /// </summary>
    /// <remarks>
    /// Images live as romexis_images\&lt;YY&gt;\&lt;MM&gt;\&lt;person_id&gt;\I&lt;image_id&gt;.img
    /// whose payload depends on the device. Once an install path is known the locator
    /// asks the database for the data root; the folder searches below are the fallback
    /// when no server or database answers.
    /// </remarks>
    private static RvgVendorDescriptor Romexis() => new(
        Id: "planmeca-romexis",
        DisplayName: "Planmeca Romexis",
        ApplicationFolderTemplates: new[]
        {
            @"{ProgramFiles}\Planmeca", @"{ProgramFilesX86}\Planmeca",
            "{Applications}/Romexis",
        },
        DataMarkers: new[]
        {
            Extension(".img", required: false), Directory("Files", required: false),
        },
        ProbesByPlatform: PlatformMap(
            windows: new RvgLocationProbe[]
            {
                InstallLocation("{A9256EA8-FAD2-4B23-90A9-B78CD122C0BF}"),
                InstallLocation("{B77EAE13-6B8D-477C-93F1-9C9A9ABA4355}"),
                Search("{Drive_C}", "romexis_images"),
                Search("{ProgramData}", "romexis_images"),
                Search("{ProgramFiles}", "romexis_images"),
                Search("{PublicDocuments}", "romexis_images"),
                Search("{Drive_C}", @"Romexis"),
            },
            posix: new RvgLocationProbe[]
            {
                Search("{AppData}", "romexis_images"),
                Search("{Home}", "romexis_images"),
                Search("{Home}/.wine/drive_c", "romexis_images"),
                RootSearch("{Documents}", @"ROMEXIS"),
            }),
        DataFormatNotes: "romexis_images\\<YY>\\<MM>\\<person_id>\\I<image_id>.img; " +
            "the .img payload is DICOM, TIFF or JPEG depending on the device, and the " +
            "database - not the install folder - is what names the data root.",
        Notes: new[]
        {
            "The data root is stored in the Romexis database, not in the installation folder, " +
            "so the locator asks the database (read-only, RBA_Server_Param_S param_number = 1) " +
            "once it knows an install path; the folder-name search below it is the fallback when " +
            "no server or database answers.",
            "A database answer is reported even when the folder markers do not confirm it, so " +
            "the evidence of such a candidate names the database as its source.",
        },
        UsesServerDatabase: true,
        ServerConfigRelativePath: "sconfig/romexis_server.properties");

    /// <summary>
    /// Carestream / Trophy / Kodak, covering the legacy and current folder layouts.
    /// </summary>
    /// <remarks>
    /// Runtime image-source hints usually live under
    /// <c>&lt;CommonApplicationData&gt;\TW\DIS_Acq_Temp\LogDIS.csv</c>, which this
    /// locator does not read, so a store that none of the folder probes find may still
    /// be recorded by Carestream. The legacy RVG_TROPHY / RVG_TROPHY_2 / RVG_TROPHY_3
    /// folder names are kept because the vendor documents disagree on whether they are
    /// real folder names or only data-type labels; both readings are searched and the
    /// markers decide.
    /// </remarks>
    private static RvgVendorDescriptor Carestream() => new(
        Id: "carestream-trophy",
        DisplayName: "Carestream / Kodak / Trophy",
        ApplicationFolderTemplates: new[]
        {
            @"{ProgramFilesX86}\Carestream\CSImaging8",
            @"{ProgramFilesX86}\Carestream\CSImaging",
            @"{ProgramFiles}\Carestream\CSImaging8",
            @"{ProgramFilesX86}\Kodak\KODAK Dental Imaging Software",
            "{Applications}/Carestream",
        },
        DataMarkers: new[]
        {
            Extension(".rvg", required: false), Extension(".pano", required: false),
            Extension(".crio", required: false), Extension(".tif", required: false),
            File("FILEDATA.TXT", required: false),
        },
        ProbesByPlatform: PlatformMap(
            windows: new RvgLocationProbe[]
            {
                InstallLocation("Carestream Imaging"),
                InstallLocation("{046752AC-2AA5-4232-BB99-040113B80D28}"),
                InstallLocation("{03F102FB-18C9-4B2A-B464-55FFD9AB2C2B}"),
                Template(@"{PublicDocuments}\Carestream\DB"),
                Template(@"{PublicDocuments}\Kodak\DB"),
                Search("{Drive_C}", "RVG_TROPHY"),
                Search("{Drive_C}", "RVG_TROPHY_2"),
                Search("{Drive_C}", "RVG_TROPHY_3"),
                Search("{PublicDocuments}", "RVG_TROPHY_3"),
            },
            posix: new RvgLocationProbe[]
            {
                Search("{Home}", "RVG_TROPHY"),
                Search("{Home}", "RVG_TROPHY_2"),
                Search("{Home}", "RVG_TROPHY_3"),
                Search("{Home}/.wine/drive_c", "RVG_TROPHY"),
                Search("{Home}/.wine/drive_c", "RVG_TROPHY_3"),
                Search("{Documents}", "RVG_TROPHY_3"),
                RootSearch("{Documents}", "CARESTREAM"),
                RootSearch("{Home}", "CARESTREAM"),
            }),
        DataFormatNotes: "Legacy roots: RVG_TROPHY_3 (A.RVG\\A0000001\\FILEDATA.TXT), " +
            "RVG_TROPHY (folders such as A.RVG with patient folders inside) and " +
            "RVG_TROPHY_2 (patient folders directly below); extensions .rvg, .pano, .crio " +
            "and .tif, and DICOM exports carry a technical patient id derived from the path.",
        Notes: new[]
        {
            "The vendor documents define no registry value for the Carestream data root: " +
            "the documented default candidates are <CommonDocuments>\\Carestream\\DB and " +
            "<CommonDocuments>\\Kodak\\DB, and runtime hints would come from " +
            "<CommonApplicationData>\\TW\\DIS_Acq_Temp\\LogDIS.csv. The CSV hints are not " +
            "read here, so a store that only that log knows about is not found.",
            "The vendor documents disagree on whether RVG_TROPHY / RVG_TROPHY_2 / " +
            "RVG_TROPHY_3 are real folder names or only data-type labels; both readings are " +
            "searched and the markers decide.",
            "Application presence is confirmed by TW.exe in the vendor documents, which is " +
            "not checked here.",
        },
        UsesServerDatabase: false);

    /// <summary>
    /// Vatech EzDent-i, with the FMData store and its Sub0 buckets.
    /// </summary>
    private static RvgVendorDescriptor EzDent() => new(
        Id: "vatech-ezdent",
        DisplayName: "Vatech EzDent-i",
        ApplicationFolderTemplates: new[]
        {
            @"{ProgramFilesX86}\VATECH", @"{ProgramFiles}\VATECH", "{Applications}/VATECH",
        },
        DataMarkers: new[]
        {
            Directory("Files", required: true), Extension(".dcm", required: false),
            Extension(".raw", required: false), Extension(".tag", required: false),
            Extension(".jpg", required: false),
        },
        ProbesByPlatform: PlatformMap(
            windows: new RvgLocationProbe[]
            {
                InstallLocation("{2617D3CD-6F49-4736-A65D-DFC495117885}"),
                Template(@"{ProgramFilesX86}\VATECH\Common\FM\FMData"),
                Template(@"{ProgramFiles}\VATECH\Common\FM\FMData"),
                Search("{ProgramFilesX86}", "FMData"),
                Search("{ProgramFiles}", "FMData"),
                Search("{Drive_C}", "FMData"),
                Search("{ProgramData}", "FMData"),
            },
            posix: new RvgLocationProbe[]
            {
                Template("{Home}/.wine/drive_c/Program Files (x86)/VATECH/Common/FM/FMData"),
                Search("{AppData}", "FMData"),
                Search("{Home}", "FMData"),
                Search("{Home}/.wine/drive_c", "FMData"),
                Search("{Documents}", "FMData"),
                RootSearch("{Documents}", "EZDENT-S3"),
                RootSearch("{Documents}", "EZDENT"),
            }),
        DataFormatNotes: "FMData holds the store with images one level below in Files, " +
            "buckets named Sub0<YYMM><n>, and files named <prefix><YYYYMMDD>_<HHMMSS>_<internal>_<suffix> " +
            "in .dcm, .raw, .tag, .jpg or .bmp; folder names are not patient-bound.",
        Notes: new[]
        {
            "The documented default root is under Program Files (x86); the vendor documents " +
            "note it is changeable and may live on a network path, which is why the searches " +
            "cover the machine's usual roots.",
        },
        UsesServerDatabase: false);

    /// <summary>
    /// Keys compare case-insensitively, so "Windows" and "windows" find the same list. macOS and
    /// Linux map to the very same list instance, so a POSIX probe added here applies to both. Any
    /// platform name other than these three finds no entry.
    /// </summary>
    private static IReadOnlyDictionary<string, IReadOnlyList<RvgLocationProbe>> PlatformMap(
        IReadOnlyList<RvgLocationProbe> windows,
        IReadOnlyList<RvgLocationProbe> posix)
        => new Dictionary<string, IReadOnlyList<RvgLocationProbe>>(StringComparer.OrdinalIgnoreCase)
        {
            ["windows"] = windows,
            ["macos"] = posix,
            ["linux"] = posix,
        };

    /// <summary>
    /// Without a value name, this is a plain folder-name search under the root template. With a
    /// value name, the template is a registry key path instead: the probe becomes a RegistryValue
    /// read of that value, and the folder name travels with it. For example,
    /// Search(WindowsGendexDatabase, "VXDATA", "DefaultImageDrive") reads DefaultImageDrive and
    /// carries "VXDATA".
    /// </summary>
    private static RvgLocationProbe Search(
        string rootTemplate,
        string folderName,
        string? registryValueName = null) =>
        registryValueName is null
            ? new RvgLocationProbe(RvgProbeKind.FolderSearch, rootTemplate, SearchFor: folderName)
            : new RvgLocationProbe(RvgProbeKind.RegistryValue, rootTemplate, registryValueName,
                folderName);

    /// <summary>
    /// Same arguments as a folder search but a distinct probe kind. The POSIX lists use it for the
    /// upper-case vendor folder names such as "VIXWIN" or "SIDEXIS-S3".
    /// </summary>
    private static RvgLocationProbe RootSearch(string rootTemplate, string folderName)
        => new(RvgProbeKind.VendorRootFolderSearch, rootTemplate, SearchFor: folderName);

    /// <summary>
    /// A fixed path with placeholders only, such as {PublicDocuments}\Carestream\DB. No folder name
    /// is searched for beneath it.
    /// </summary>
    private static RvgLocationProbe Template(string pathTemplate)
        => new(RvgProbeKind.FolderTemplate, pathTemplate);

    /// <summary>
    /// Reads the key's default (unnamed) value, because no value name is passed. For the VixWin App
    /// Paths key, this is the value that key holds without a name.
    /// </summary>
    private static RvgLocationProbe RegistryDefaultValue(string keyPath)
        => new(RvgProbeKind.RegistryValue, keyPath);

    /// <summary>
    /// The suffix may be a GUID or a plain product key name, as with "Carestream Imaging". Either
    /// way, the value read is InstallLocation under the Uninstall prefix.
    /// </summary>
    private static RvgLocationProbe InstallLocation(string keySuffix)
        => new(RvgProbeKind.RegistryValue, WindowsRegistryUninstall + keySuffix,
            ValueName: "InstallLocation");

    /// <summary>
    /// A folder with this exact name that confirms a candidate, such as "Files" for EzDent and
    /// Romexis.
    /// </summary>
    private static RvgDataMarker Directory(string name, bool required)
        => new(RvgMarkerKind.Directory, name, required);

    /// <summary>
    /// A file with this exact name that confirms a candidate, such as PATS.DBF. The required flag
    /// decides whether its absence rules the candidate out.
    /// </summary>
    private static RvgDataMarker File(string name, bool required)
        => new(RvgMarkerKind.File, name, required);

    /// <summary>
    /// The extension keeps its leading dot, for example ".tif". ".tif" and ".tiff" are listed as
    /// separate markers, so each spelling has to be named on its own.
    /// </summary>
    private static RvgDataMarker Extension(string extension, bool required)
        => new(RvgMarkerKind.FileExtension, extension, required);
}
