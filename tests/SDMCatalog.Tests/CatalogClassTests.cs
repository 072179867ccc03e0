/*
 * xUnit creates a new instance for every test, so the constructor gives each test its own temp
 * folder and log file, and Dispose removes them afterwards. The load helpers assert that the read
 * succeeds, so a broken catalog stops the test at once. Each test then checks CatalogClass against
 * known rows of the sample data: file choice and versions, version comparison, the product tree,
 * detail caching, OS and language lookups, and SoftPaq records, URLs and hardware IDs.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Libraries.SDMCatalog;
using IXVEVO.Libraries.TextLog;
using Xunit;

namespace SDMCatalog.Tests
{
    /// <summary>
    /// Each test goes through CatalogClass as a caller does: a LogClass writing to a temp file and
    /// catalog files on disk. Data/Split is the example's sample split catalog (schema 1.0.0.9),
    /// Data/Legacy a legacy one (schema 1.0.0.4).
    /// </summary>
    public class CatalogClassTests : IDisposable
    {
        #region Helpers
        /// <summary>
        /// Resolved from the test binary's folder, so the Data files must be copied to the build
        /// output.
        /// </summary>
        private static readonly string m_strSplitDirectory = Path.Combine(AppContext.BaseDirectory, "Data", "Split");
        private static readonly string m_strLegacyDirectory = Path.Combine(AppContext.BaseDirectory, "Data", "Legacy");
        private readonly string m_strTempDirectory;
        private readonly string m_strLogFilename;
        private readonly LogClass m_logClass;

        public CatalogClassTests()
        {
            // The GUID's "N" form gives 32 hex digits without dashes, so parallel tests and
            // repeated runs do not share a folder.
            m_strTempDirectory = Path.Combine(Path.GetTempPath(), "SDMCatalogTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_strTempDirectory);
            m_strLogFilename = Path.Combine(m_strTempDirectory, "Catalog.log");
            m_logClass = new LogClass(m_strLogFilename);
        }

        public void Dispose()
        {
            // The recursive delete also removes the log and any catalog files a test wrote into
            // the folder.
            Directory.Delete(m_strTempDirectory, true);
        }

        private CatalogClass LoadSplitCatalog()
        {
            CatalogClass catalogClass = new CatalogClass(m_strSplitDirectory, m_logClass);
            catalogClass.AdjustForSplitCatalog("");
            // A failed read fails the calling test here instead of letting later lookups return
            // empty results.
            Assert.True(catalogClass.ReadCatalogFromFile());
            return catalogClass;
        }

        private CatalogClass LoadLegacyCatalog()
        {
            CatalogClass catalogClass = new CatalogClass(m_strLegacyDirectory, m_logClass);
            // The constructor starts at ProductCatalog/ModelCatalog.xml, which this folder lacks,
            // so the single-file ProductCatalog.xml is selected before the read.
            catalogClass.OverrideCatalogFilename(catalogClass.OriginalCatalogFilename);
            Assert.True(catalogClass.ReadCatalogFromFile());
            return catalogClass;
        }

        private static string[] Column(DataRow[] drRows, string strColumn)
        {
            // Projects one column to strings so Assert.Equal compares the rows element by element
            // and in order.
            return drRows.Select(dr => dr[strColumn].ToString()).ToArray();
        }

        private static bool IsDpbCompliant(CatalogClass catalogClass, string strSoftPaqId)
        {
            string strName, strVersion, strPurpose, strCategory, strSupportedOS, strSupportedLanguages, strUrl;
            long lSize;
            DateTime dtDateReleased;
            bool bSSMCompliant, bDPBCompliant;
            // Only the DPB flag is kept; the other ten outputs are discarded.
            catalogClass.GetSoftPaqRecordFromId(strSoftPaqId, out strName, out strVersion, out strPurpose, out strCategory,
                out lSize, out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant, out bDPBCompliant, out strUrl);
            return bDPBCompliant;
        }
        #endregion

        #region Versions and catalog file
        [Fact]
        public void GetCatalogVersions_ReadsTagLine_OrSetsZeroWithoutFile()
        {
            CatalogClass catalogClass = new CatalogClass(m_strSplitDirectory, m_logClass);
            // Both versions come from the catalog files in the app data folder.
            Assert.True(catalogClass.GetCatalogVersions());
            Assert.Equal("2.1.0.5", catalogClass.CatalogVersion);
            Assert.Equal("1.0.0.9", catalogClass.SchemaVersion);

            CatalogClass emptyClass = new CatalogClass(m_strTempDirectory, m_logClass);
            Assert.False(emptyClass.GetCatalogVersions());
            Assert.Equal("0.0.0.0", emptyClass.CatalogVersion);
            Assert.Equal("0.0.0.0", emptyClass.SchemaVersion);
        }

        [Fact]
        public void CatalogFilename_StartsAtModelCatalog_OverrideNeedsFile_AdjustSwitchesToSplit()
        {
            CatalogClass catalogClass = new CatalogClass(m_strLegacyDirectory, m_logClass);
            string strModelCatalog = Path.Combine(m_strLegacyDirectory, "ProductCatalog", "ModelCatalog.xml");
            string strLegacyCatalog = Path.Combine(m_strLegacyDirectory, "ProductCatalog.xml");
            Assert.Equal(strModelCatalog, catalogClass.CatalogFilename);

            // An override to a file that does not exist is ignored and the current name stays.
            catalogClass.OverrideCatalogFilename(Path.Combine(m_strTempDirectory, "Missing.xml"));
            Assert.Equal(strModelCatalog, catalogClass.CatalogFilename);
            // OriginalCatalogFilename is ProductCatalog.xml at the folder root; it exists here, so
            // the override sticks.
            catalogClass.OverrideCatalogFilename(catalogClass.OriginalCatalogFilename);
            Assert.Equal(strLegacyCatalog, catalogClass.CatalogFilename);

            // An older schema with no model catalog on disk keeps the legacy file.
            catalogClass.AdjustForSplitCatalog("1.0.0.6");
            Assert.Equal(strLegacyCatalog, catalogClass.CatalogFilename);
            catalogClass.AdjustForSplitCatalog("1.0.0.7");
            Assert.Equal(strModelCatalog, catalogClass.CatalogFilename);

            // A model catalog on disk is taken whatever the schema.
            CatalogClass splitClass = new CatalogClass(m_strSplitDirectory, m_logClass);
            // The override first moves this instance onto an existing file in the other folder, so
            // the switch back shows that AdjustForSplitCatalog looks in its own app data folder.
            splitClass.OverrideCatalogFilename(strLegacyCatalog);
            splitClass.AdjustForSplitCatalog("1.0.0.4");
            Assert.Equal(Path.Combine(m_strSplitDirectory, "ProductCatalog", "ModelCatalog.xml"), splitClass.CatalogFilename);
        }

        [Fact]
        public void ReadCatalogFromFile_LoadsSplitThenLegacy_AndReloadServesNewSoftPaqs()
        {
            CatalogClass catalogClass = LoadSplitCatalog();
            Assert.Equal("2.1.0.5", catalogClass.CatalogVersion);
            Assert.Equal("1.0.0.9", catalogClass.SchemaVersion);
            Assert.Equal(new DateTime(2026, 11, 20), catalogClass.DateReleased);
            Assert.False(catalogClass.IsLegacyCatalog);
            Assert.True(catalogClass.HasSsmCompliantField);
            Assert.True(catalogClass.HasDpbCompliantField);
            Assert.True(catalogClass.HasModelDpbCompliantField);
            // Name lookups read the loaded catalog; an unknown Id gives "".
            Assert.Equal("Example Audio Driver", catalogClass.GetSoftPaqNameFromId("sp90001"));

            catalogClass.OverrideCatalogFilename(Path.Combine(m_strLegacyDirectory, "ProductCatalog.xml"));
            // Reading a second file on the same instance replaces what the first one loaded.
            Assert.True(catalogClass.ReadCatalogFromFile());
            catalogClass.Reload_ProductCatalogXML();
            Assert.Equal("1.5.0.2", catalogClass.CatalogVersion);
            Assert.Equal("1.0.0.4", catalogClass.SchemaVersion);
            Assert.Equal(new DateTime(2025, 6, 1), catalogClass.DateReleased);
            Assert.True(catalogClass.IsLegacyCatalog);
            Assert.True(catalogClass.HasSsmCompliantField);
            Assert.False(catalogClass.HasDpbCompliantField);
            Assert.False(catalogClass.HasModelDpbCompliantField);
            Assert.Equal("Legacy Utility", catalogClass.GetSoftPaqNameFromId("sp102"));
            // sp90001 existed only in the split catalog, so nothing from the earlier read lingers.
            Assert.Equal("", catalogClass.GetSoftPaqNameFromId("sp90001"));

            // A relation with no constraints, from the file's inline schema, is cleared on the next reload.
            catalogClass.OverrideCatalogFilename(Path.Combine(AppContext.BaseDirectory, "Data", "InlineSchema", "ProductCatalog.xml"));
            Assert.True(catalogClass.ReadCatalogFromFile());
            Assert.Equal("3.0.0.1", catalogClass.CatalogVersion);
            catalogClass.OverrideCatalogFilename(Path.Combine(m_strLegacyDirectory, "ProductCatalog.xml"));
            // Running the read on a task with a 30-second wait turns a hang into a failed
            // assertion instead of a stuck run; && reads Result only after Wait has returned true.
            Task<bool> taskReload = Task.Run(() => catalogClass.ReadCatalogFromFile());
            Assert.True(taskReload.Wait(TimeSpan.FromSeconds(30)) && taskReload.Result);
            Assert.Equal("1.5.0.2", catalogClass.CatalogVersion);
        }

        [Fact]
        public void FailingRead_LeavesItsExceptionLineInTheLog()
        {
            Directory.CreateDirectory(Path.Combine(m_strTempDirectory, "ProductCatalog"));
            // Truncated XML at the path the constructor starts at, so the parse throws inside
            // ReadCatalogFromFile.
            File.WriteAllText(Path.Combine(m_strTempDirectory, "ProductCatalog", "ModelCatalog.xml"), "<ProductCatalog CatalogVersion=");
            CatalogClass catalogClass = new CatalogClass(m_strTempDirectory, m_logClass);

            Assert.False(catalogClass.ReadCatalogFromFile());
            // The method logs "[ReadCatalogFromFile()] - message" through LogException, and
            // WriteLine puts "[EXCEPTION] " in front of it.
            Assert.Contains("[EXCEPTION] [ReadCatalogFromFile()] - ", File.ReadAllText(m_strLogFilename));
        }
        #endregion

        #region Version comparison
        [Fact]
        public void CompareLocalToUpdateVersions_EarlierLargerPartWins_MalformedIsRefusedOrNewer()
        {
            CatalogClass catalogClass = new CatalogClass(m_strTempDirectory, m_logClass);
            bool bNewerUpdateFound;

            // Parts are compared left to right: 2 beats 1 in the second part, so the later 9s
            // never count and no newer update is reported, though the call succeeds.
            Assert.True(catalogClass.CompareLocalToUpdateVersions("1.2.0.0", "1.1.9.9", out bNewerUpdateFound));
            Assert.False(bNewerUpdateFound);
            Assert.True(catalogClass.CompareLocalToUpdateVersions("1.2.0.9", "1.2.1.0", out bNewerUpdateFound));
            Assert.True(bNewerUpdateFound);
            Assert.True(catalogClass.CompareLocalToUpdateVersions("1.2.0.0", "1.2.0.0", out bNewerUpdateFound));
            Assert.False(bNewerUpdateFound);
            // A three-part local version makes the call fail and leaves the flag false.
            Assert.False(catalogClass.CompareLocalToUpdateVersions("1.2.0", "1.2.0.1", out bNewerUpdateFound));
            Assert.False(bNewerUpdateFound);
            // A non-numeric part does not fail the call; it is reported as a newer update.
            Assert.True(catalogClass.CompareLocalToUpdateVersions("1.2.x.0", "1.2.0.0", out bNewerUpdateFound));
            Assert.True(bNewerUpdateFound);
        }

        [Fact]
        public void IsNewerOrEqualVersion_ComparesPartsAsNumbers_EarlierLargerPartWins()
        {
            CatalogClass catalogClass = new CatalogClass(m_strTempDirectory, m_logClass);

            Assert.True(catalogClass.IsNewerOrEqualVersion("1.0.0.7", "1.0.0.7"));
            // Compared as numbers, 10 is greater than 9, where a text comparison would put "10"
            // before "9".
            Assert.True(catalogClass.IsNewerOrEqualVersion("1.0.0.10", "1.0.0.9"));
            Assert.False(catalogClass.IsNewerOrEqualVersion("1.0.0.9", "1.1.0.0"));
            // As with the update check, a missing part gives false while a non-numeric one gives
            // true.
            Assert.False(catalogClass.IsNewerOrEqualVersion("1.0.0", "1.0.0.7"));
            Assert.True(catalogClass.IsNewerOrEqualVersion("1.0.x.0", "1.0.0.7"));
        }
        #endregion

        #region Product tree and models
        [Fact]
        public void ProductTree_WalksLinesFamiliesModels_AndDpbTreeKeepsCompliantRowsOnly()
        {
            CatalogClass catalogClass = LoadSplitCatalog();

            // Cast is needed because this method does not return a DataRow[]; the lines come in
            // file order, not sorted by name.
            DataRow[] drLines = catalogClass.GetProductLineRows().Cast<DataRow>().ToArray();
            Assert.Equal(new[] { "Notebooks", "Desktops" }, Column(drLines, "Name"));
            string strNotebooksId = drLines[0]["ProductLine_Id"].ToString();
            DataRow[] drFamilies = catalogClass.GetProductFamilyRowsUnderProductLine(strNotebooksId);
            Assert.Equal(new[] { "Book 400 Series" }, Column(drFamilies, "Name"));
            Assert.Equal(new[] { "Book 440 G3", "Book 450 G3" },
                Column(catalogClass.GetProductModelRowsUnderProductFamily(drFamilies[0]["ProductFamily_Id"].ToString()), "Name"));

            // The DPB tree keeps both lines, but Desktops has no DPB-compliant family under it.
            Assert.Equal(2, catalogClass.GetProductLineRowsForDPB().Count);
            Assert.Empty(catalogClass.GetProductFamilyRowsUnderProductLineForDPB(drLines[1]["ProductLine_Id"].ToString()));
            DataRow[] drDpbFamilies = catalogClass.GetProductFamilyRowsUnderProductLineForDPB(strNotebooksId);
            // Only Book 440 G3 survives the DPB filter in the Book 400 Series family.
            Assert.Equal(new[] { "Book 440 G3" },
                Column(catalogClass.GetProductModelRowsUnderProductFamilyForDPB(drDpbFamilies[0]["ProductFamily_Id"].ToString()), "Name"));
        }

        [Fact]
        public void GetProductModelFromSystemID_PrefersShortNameMatch_ElseFirstSystemIdMatch_InTheCatalogsIdColumn()
        {
            CatalogClass splitClass = LoadSplitCatalog();
            // With two system ID matches the model name decides, here 102 over 101.
            Assert.Equal("102", splitClass.GetProductModelFromSystemID("810", "Book 450 G3", true));
            // With no name match the first system ID match, 101, is returned.
            Assert.Equal("101", splitClass.GetProductModelFromSystemID("810", "unknown name", true));
            // Passing false returns the model's Name instead of its Id.
            Assert.Equal("Book 450 G3", splitClass.GetProductModelFromSystemID("8103", "unknown name", false));
            // A valid name without a system ID match still gives "", so the name only decides
            // between system ID matches.
            Assert.Equal("", splitClass.GetProductModelFromSystemID("9999", "Book 450 G3", true));

            CatalogClass legacyClass = LoadLegacyCatalog();
            // The legacy catalog numbers its models "0" and "1", and the lookup returns whatever
            // its Id column holds.
            Assert.Equal("1", legacyClass.GetProductModelFromSystemID("1A2", "Book 450 G1", true));
            Assert.Equal("0", legacyClass.GetProductModelFromSystemID("1A2", "unknown name", true));
            string strModelId = legacyClass.GetProductModelFromSystemID("1A2D", "unknown name", true);
            Assert.Equal("1", strModelId);
            Assert.Equal("450 G1", legacyClass.GetShortNameFromModelId(strModelId));
            // A legacy catalog reads OS rows straight from the model Id, with no detail file to
            // load first.
            Assert.Equal(2, legacyClass.GetOSRowsUnderProductModel(strModelId).Length);
        }

        [Fact]
        public void ModelLookups_FindShortNamesFamiliesAndLines()
        {
            CatalogClass splitClass = LoadSplitCatalog();
            Assert.Equal("450 G3", splitClass.GetShortNameFromModelName("Book 450 G3"));
            // Only the full model name matches; "Book 450" finds nothing.
            Assert.Equal("", splitClass.GetShortNameFromModelName("Book 450"));
            // In the split catalog short names come from the detail file, so there is nothing to
            // read before the model is loaded.
            Assert.Equal("", splitClass.GetShortNameFromModelId("102"));
            Assert.True(splitClass.LoadModelDetailDatabase("102"));
            Assert.Equal("450 G3", splitClass.GetShortNameFromModelId("102"));
            Assert.Equal("Book 400 Series", splitClass.GetProductFamilyFromProductModel("Book 440 G3", false));
            Assert.Equal("Desktops", splitClass.GetProductLineFromProductFamily("Tower 600 Series", false));
            // Passing true returns the line's Id rather than its name.
            Assert.Equal("1", splitClass.GetProductLineFromProductFamily("Tower 600 Series", true));

            Assert.Equal("440 G1", LoadLegacyCatalog().GetShortNameFromModelId("0"));
        }
        #endregion

        #region Model details
        [Fact]
        public void SplitCatalog_LoadsModelDetails_AndReadsOSLangSPRowsByIndex()
        {
            CatalogClass catalogClass = LoadSplitCatalog();
            Assert.True(catalogClass.LoadModelDetailDatabase("102"));
            Assert.True(catalogClass.LoadModelDetailDatabase("101"));
            // Loading 102 a second time leaves it at index 0, the order in which models were first
            // loaded.
            Assert.True(catalogClass.LoadModelDetailDatabase("102"));
            Assert.Equal(0, catalogClass.GetIndexFromModelId("102"));
            int iIndex = catalogClass.GetIndexFromModelId("101");
            Assert.Equal(1, iIndex);

            DataRow[] drOS = catalogClass.GetOSRowsUnderProductModel(iIndex);
            // Rows are sorted on Id in ascending order.
            Assert.Equal(new[] { "1", "2" }, Column(drOS, "Id"));
            DataRow[] drLang = catalogClass.GetLangRowsUnderOS(iIndex, drOS[0]["OS_Id"].ToString());
            // Id is compared as text, so "13" sorts before "7".
            Assert.Equal(new[] { "13", "7" }, Column(drLang, "Id"));
            string strLangId = drLang[0]["Lang_Id"].ToString();
            Assert.Equal(new[] { "sp90001", "sp90002", "sp90003" }, Column(catalogClass.GetSPRowsUnderLang(iIndex, strLangId, false), "Id"));
            // Passing true drops sp90001, keeping only the latest SoftPaqs.
            Assert.Equal(new[] { "sp90002", "sp90003" }, Column(catalogClass.GetSPRowsUnderLang(iIndex, strLangId, true), "Id"));

            // There is no 999.xml, so the load fails and no index is created.
            Assert.False(catalogClass.LoadModelDetailDatabase("999"));
            Assert.Equal(-1, catalogClass.GetIndexFromModelId("999"));
        }

        [Fact]
        public void SplitCatalog_UnreadableDetailFileIsNotCached()
        {
            string strCatalogDirectory = Path.Combine(m_strTempDirectory, "ProductCatalog");
            Directory.CreateDirectory(strCatalogDirectory);
            File.Copy(Path.Combine(m_strSplitDirectory, "ProductCatalog", "ModelCatalog.xml"), Path.Combine(strCatalogDirectory, "ModelCatalog.xml"));
            // A truncated detail file for a model the catalog does not otherwise need, so only the
            // detail parse fails.
            File.WriteAllText(Path.Combine(strCatalogDirectory, "555.xml"), "<ProductModel Id=");
            CatalogClass catalogClass = new CatalogClass(m_strTempDirectory, m_logClass);
            catalogClass.AdjustForSplitCatalog("");
            Assert.True(catalogClass.ReadCatalogFromFile());

            Assert.False(catalogClass.LoadModelDetailDatabase("555"));
            // ModelDetailsCollection.AddModelId adds the Id only after ReadXml succeeds, so the
            // exception leaves nothing cached and the index is -1.
            Assert.Equal(-1, catalogClass.GetIndexFromModelId("555"));
        }

        [Fact]
        public void LegacyCatalog_ReadsOSLangSPRowsById_AndEachKindRefusesTheOtherOverloads()
        {
            CatalogClass legacyClass = LoadLegacyCatalog();
            DataRow[] drOS = legacyClass.GetOSRowsUnderProductModel("1");
            Assert.Equal(new[] { "1", "3" }, Column(drOS, "Id"));
            DataRow[] drLang = legacyClass.GetLangRowsUnderOS(drOS[1]["OS_Id"].ToString());
            // As in the split catalog, the text sort puts Lang Id "13" before "7".
            Assert.Equal(new[] { "13", "7" }, Column(drLang, "Id"));
            string strLangId = drLang[0]["Lang_Id"].ToString();
            Assert.Equal(new[] { "sp100", "sp101", "sp102" }, Column(legacyClass.GetSPRowsUnderLang(strLangId, false), "Id"));
            // Passing true drops sp101.
            Assert.Equal(new[] { "sp100", "sp102" }, Column(legacyClass.GetSPRowsUnderLang(strLangId, true), "Id"));
            // The index overloads serve only split catalogs and return null on a legacy one.
            Assert.Null(legacyClass.GetOSRowsUnderProductModel(0));
            Assert.Null(legacyClass.GetLangRowsUnderOS(0, "0"));
            Assert.Null(legacyClass.GetSPRowsUnderLang(0, "0", false));

            CatalogClass splitClass = LoadSplitCatalog();
            Assert.True(splitClass.LoadModelDetailDatabase("101"));
            // The Id overloads are refused on a split catalog even after a detail file has been
            // loaded.
            Assert.Null(splitClass.GetOSRowsUnderProductModel("0"));
            Assert.Null(splitClass.GetLangRowsUnderOS("0"));
            Assert.Null(splitClass.GetSPRowsUnderLang("0", false));
        }
        #endregion

        #region Operating systems and languages
        [Fact]
        public void OSLookupsPerModel_MatchTheModelsOSRows_WithWindows10Fallback()
        {
            CatalogClass legacyClass = LoadLegacyCatalog();
            Assert.Equal("Windows 10 32-bit", legacyClass.GetOSNameFromOSMSName("Microsoft Windows 10, 32-bit", "1", false));
            // Model "0" has no Windows 10 32-bit row, so the lookup stays inside the model's own
            // OS rows and finds nothing.
            Assert.Equal("", legacyClass.GetOSNameFromOSMSName("Microsoft Windows 10, 32-bit", "0", false));
            // An unrecognised WT32 name falls back to the model's second OS row, while "Unknown"
            // below finds none.
            Assert.Equal(legacyClass.GetOSRowsUnderProductModel("1")[1]["OS_Id"].ToString(), legacyClass.GetOSIdFromOSMSName("WT32_Unknown", "1"));
            Assert.Equal("", legacyClass.GetOSIdFromOSMSName("Unknown", "1"));

            CatalogClass splitClass = LoadSplitCatalog();
            Assert.True(splitClass.LoadModelDetailDatabase("102"));
            Assert.True(splitClass.LoadModelDetailDatabase("101"));
            // Passing true returns the OS Id instead of its name.
            Assert.Equal("2", splitClass.GetOSNameFromOSMSName("Microsoft Windows 11, 64-bit", "102", true));
            Assert.Equal("", splitClass.GetOSNameFromOSMSName("Microsoft Windows 10, 64-bit", "102", true));
            // Index 1 is model 101 because it was loaded second.
            Assert.Equal(splitClass.GetOSRowsUnderProductModel(1)[0]["OS_Id"].ToString(), splitClass.GetOSIdFromOSMSName("WT64 Pro", "101"));
        }

        [Fact]
        public void OSLookupsCatalogWide_RefuseMSNamesBeforeSchema107_AndMatchOSBaseBySubstring()
        {
            Assert.Equal("", LoadLegacyCatalog().GetOSNameFromOSMSName("Microsoft Windows 10, 64-bit", false));

            CatalogClass catalogClass = LoadSplitCatalog();
            Assert.Equal("Windows 10 64-bit", catalogClass.GetOSNameFromOSMSName("Microsoft Windows 10, 64-bit", false));
            Assert.Equal("Windows 11 64-bit", catalogClass.GetOperatingSystemName("2"));
            Assert.Equal("WT64_11", catalogClass.GetSSMOSNameFromOSMSName("Microsoft Windows 11, 64-bit"));
            // OS names are matched by contained text.
            Assert.Equal("WT64", catalogClass.GetOSBaseFromOSName("Windows 10"));
            Assert.Equal("W11", catalogClass.GetOSBaseFromOSName("64-bit"));
            // The match is case-sensitive, so lowercase "windows 10" finds nothing.
            Assert.Equal("", catalogClass.GetOSBaseFromOSName("windows 10"));
        }

        [Fact]
        public void Languages_FromLCIDDirectly_ThroughNeutralLCID_OrEnglishDefault()
        {
            CatalogClass legacyClass = LoadLegacyCatalog();
            Assert.Equal(new[] { "German" }, legacyClass.GetLangNameFromLCID("0407", false));
            Assert.Equal(new[] { "French" }, legacyClass.GetLangNameFromLCID("040C", false));
            // An LCID with no language of its own resolves to English - International.
            Assert.Equal(new[] { "English - International" }, legacyClass.GetLangNameFromLCID("0411", false));
            // Passing true returns the language Id, "13", instead of its name.
            Assert.Equal(new[] { "13" }, legacyClass.GetLangNameFromLCID("0411", true));
            Assert.Equal("German", legacyClass.GetLanguageName("7"));
            string strOSId = legacyClass.GetOSRowsUnderProductModel("1")[1]["OS_Id"].ToString();
            // German has Id "7", and the text sort on Id puts it second under this OS, after "13".
            Assert.Equal(legacyClass.GetLangRowsUnderOS(strOSId)[1]["Lang_Id"].ToString(), legacyClass.GetLangIdFromLCID("0407", strOSId, "1"));

            CatalogClass splitClass = LoadSplitCatalog();
            Assert.True(splitClass.LoadModelDetailDatabase("101"));
            strOSId = splitClass.GetOSRowsUnderProductModel(0)[0]["OS_Id"].ToString();
            // The split overload gives the same answer through the cached detail file of model
            // 101.
            Assert.Equal(splitClass.GetLangRowsUnderOS(0, strOSId)[1]["Lang_Id"].ToString(), splitClass.GetLangIdFromLCID("0407", strOSId, "101"));
        }
        #endregion

        #region SoftPaqs
        [Fact]
        public void GetSoftPaqRecordFromId_ReadsTheRecord_AndWrappersReturnItsFields()
        {
            CatalogClass catalogClass = LoadSplitCatalog();
            string strName, strVersion, strPurpose, strCategory, strSupportedOS, strSupportedLanguages, strUrl;
            long lSize;
            DateTime dtDateReleased;
            bool bSSMCompliant, bDPBCompliant;

            // The call returns true and fills all eleven outputs from the record.
            Assert.True(catalogClass.GetSoftPaqRecordFromId("sp90002", out strName, out strVersion, out strPurpose, out strCategory,
                out lSize, out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant, out bDPBCompliant, out strUrl));
            Assert.Equal(new object[] { "Example Audio Driver", "1.3.0.0", "Recommended", "Driver - Audio", 11534336L, "1,2", "13", new DateTime(2026, 10, 15), true, true, "http://ftp.example.com/pub/softpaq/sp90002.exe" },
                new object[] { strName, strVersion, strPurpose, strCategory, lSize, strSupportedOS, strSupportedLanguages, dtDateReleased, bSSMCompliant, bDPBCompliant, strUrl });
            // An unknown Id makes the call return false.
            Assert.False(catalogClass.GetSoftPaqRecordFromId("sp99999", out strName, out strVersion, out strPurpose, out strCategory,
                out lSize, out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant, out bDPBCompliant, out strUrl));

            Assert.Equal("Example BIOS Update", catalogClass.GetNameFromId("sp90003"));
            Assert.Equal("BIOS", catalogClass.GetCategoryFromId("sp90003"));
            // Unlike the record call, the size wrapper returns -1 for an unknown Id.
            Assert.Equal(20971520, catalogClass.GetSoftPaqSizeFromId("sp90003"));
            Assert.Equal(-1, catalogClass.GetSoftPaqSizeFromId("sp99999"));
            Assert.True(catalogClass.GetSSMCompliantFromId("sp90001"));
            Assert.False(catalogClass.GetSSMCompliantFromId("sp90003"));
            Assert.Equal(new[] { "sp90001", "sp90002", "sp90003" }, catalogClass.GetSoftPaqIds());

            CatalogClass legacyClass = LoadLegacyCatalog();
            // The legacy record gives sp102 a size of 0.
            Assert.Equal(0, legacyClass.GetSoftPaqSizeFromId("sp102"));
            Assert.True(legacyClass.GetSSMCompliantFromId("sp100"));
            Assert.False(legacyClass.GetSSMCompliantFromId("sp102"));
        }

        [Fact]
        public void DpbCompliance_ReadsFieldFromSchema108_OrSimulatesFromDriverCategory()
        {
            CatalogClass splitClass = LoadSplitCatalog();
            Assert.False(IsDpbCompliant(splitClass, "sp90001"));
            Assert.True(IsDpbCompliant(splitClass, "sp90003"));
            splitClass.DebugSimulateDpbCompliance = true;
            // Simulation ignores the field and derives the flag from the category, so the audio
            // driver becomes compliant and the BIOS does not.
            Assert.True(IsDpbCompliant(splitClass, "sp90001"));
            Assert.False(IsDpbCompliant(splitClass, "sp90003"));

            CatalogClass legacyClass = LoadLegacyCatalog();
            Assert.False(IsDpbCompliant(legacyClass, "sp100"));
            legacyClass.DebugSimulateDpbCompliance = true;
            // The legacy catalog has no DPB field, so sp100 reads false until simulation is on.
            Assert.True(IsDpbCompliant(legacyClass, "sp100"));
        }

        [Fact]
        public void SoftPaqUrls_TurnFtpIntoHttpOrHttps_AndNoneIntoEmpty()
        {
            CatalogClass catalogClass = LoadSplitCatalog();
            // By default an ftp URL in the catalog comes back as http.
            Assert.Equal("http://ftp.example.com/pub/softpaq/sp90001.exe", catalogClass.GetSoftPaqUrlFromId("sp90001"));
            Assert.Equal("http://ftp.example.com/pub/softpaq/sp90001.cva", catalogClass.GetSoftPaqCvaFileUrlFromId("sp90001"));
            // sp90002 has no CVA file or release notes, so both URLs are "".
            Assert.Equal("", catalogClass.GetSoftPaqCvaFileUrlFromId("sp90002"));
            Assert.Equal("", catalogClass.GetSoftPaqReleaseNotesUrlFromId("sp90002"));
            Assert.Equal("", catalogClass.GetSoftPaqUrlFromId("sp99999"));

            catalogClass.ReplaceFtpWithHttp = false;
            // With the http replacement off, the catalog's ftp URL is returned as it is.
            Assert.Equal("ftp://ftp.example.com/pub/softpaq/sp90001.exe", catalogClass.GetSoftPaqUrlFromId("sp90001"));
            catalogClass.ReplaceFtpWithHttps = true;
            // The https switch applies on its own, even with the http replacement off.
            Assert.Equal("https://ftp.example.com/pub/softpaq/sp90001.html", catalogClass.GetSoftPaqReleaseNotesUrlFromId("sp90001"));
        }

        [Fact]
        public void CalculateFailSafeFilename_InsertsCapsSoftPaqFolderOnce()
        {
            CatalogClass catalogClass = new CatalogClass(m_strTempDirectory, m_logClass);
            string strUrl = "https://www.example.com/pub/softpaq/sp90003.exe";
            // Passing false returns the URL unchanged.
            Assert.Equal(strUrl, catalogClass.CalculateFailSafeFilename(strUrl, false));
            string strFailSafeUrl = catalogClass.CalculateFailSafeFilename(strUrl, true);
            // "/pub/softpaq/" becomes "/pub/caps-softpaq/softpaq/".
            Assert.Equal("https://www.example.com/pub/caps-softpaq/softpaq/sp90003.exe", strFailSafeUrl);
            // A URL that already holds the fail-safe folder is not changed a second time.
            Assert.Equal(strFailSafeUrl, catalogClass.CalculateFailSafeFilename(strFailSafeUrl, true));
        }

        [Fact]
        public void HardwareIds_MatchByContainedText_AndBySoftPaq()
        {
            CatalogClass catalogClass = LoadSplitCatalog();
            // Hardware IDs are matched by contained text, so this part of an ID finds the rows for
            // sp90001 and sp90002.
            Assert.Equal(new[] { "sp90001", "sp90002" }, Column(catalogClass.GetSoftPaqsFromHardwareId("VEN_8086&DEV_A0C8"), "SP"));
            Assert.Empty(catalogClass.GetSoftPaqsFromHardwareId("DEV_FFFF"));
            // The reverse lookup returns the rows for one SoftPaq, with the ID in the HWID column.
            Assert.Equal(new[] { @"ACPI\BIOS0001" }, Column(catalogClass.GetHardwareIdsForSoftPaq("sp90003"), "HWID"));
        }
        #endregion
    }
}
