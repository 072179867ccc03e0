/*
 * Loads a product catalog from an XML file into a DataSet and answers lookups against it: SoftPaq
 * records and URLs, the product line, family and model hierarchy, operating systems, languages and
 * hardware ids. The constructor fixes every file path from one data directory, and
 * OverrideCatalogFilename and AdjustForSplitCatalog may repoint the catalog file before
 * ReadCatalogFromFile loads it. Loading derives schema flags from the catalog's SchemaVersion. The
 * split flag decides whether per-model OS, language and SP rows come from the loaded tables or
 * from a ModelDetailsCollection that LoadModelDetailDatabase fills. GetCatalogVersions scans the
 * raw file for version attributes without loading it. Most methods catch exceptions, log them and
 * return empty, null, -1 or false.
 */
using System;
using System.Data;
using System.IO;

namespace IXVEVO.Libraries.SDMCatalog
{
    /// <summary>
    /// One instance keeps a single DataSet, which ReadCatalogFromFile replaces on each reload.
    /// Every lookup reads whatever that DataSet holds at the time of the call.
    /// </summary>
    public class CatalogClass
    {
        #region Constants
        /// <summary>
        /// File name of the top-level catalog, combined with the data directory in the constructor;
        /// its full path survives only as OriginalCatalogFilename.
        /// </summary>
        private const string constCatalogFilename = "ProductCatalog.xml";
        private const string constSampleCatalogFilename = "SampleProductCatalog.xml";
        /// <summary>
        /// Temporary catalog file name; this class only builds and exposes its full path.
        /// </summary>
        private const string constTempCatalogFilename = "ProductCatalog.tmp";
        /// <summary>
        /// Serves twice: as the subdirectory that holds the model catalog, and as the name of the
        /// DataSet table whose first row carries CatalogVersion, SchemaVersion and DateReleased.
        /// </summary>
        private const string constCatalogDirectory = "ProductCatalog";
        private const string constModelCatalogFilename = "ModelCatalog.xml";
        /// <summary>
        /// Schema thresholds: ReadCatalogFromFile sets each capability flag when the loaded
        /// SchemaVersion is equal to or newer than the matching value, as judged by
        /// IsNewerOrEqualVersion.
        /// </summary>
        private const string constSchemaVersion_AddedSsmCompliantField = "1.0.0.4"; // Added SSMCompliant field after release
        /// <summary>
        /// Schemas at or above this value are split catalogs, whose per-model OS, language and SP
        /// data is read through the ModelDetailsCollection instead of the main DataSet.
        /// AdjustForSplitCatalog applies the same threshold to an update's schema.
        /// </summary>
        private const string constSchemaVersion_IsSplitCatalog = "1.0.0.7";
        private const string constSchemaVersion_AddedDpbCompliantField = "1.0.0.8"; // Added DPBCompliant field after release
        private const string constSchemaVersion_AddedProductDpbCompliantField = "1.0.0.9"; // Added DPBCompliant field after release

        /// <summary>
        /// Prefixes swapped by the URL getters: each occurrence of the ftp prefix is replaced when
        /// ReplaceFtpWithHttp or ReplaceFtpWithHttps is set.
        /// </summary>
        private const string constFtpString = "ftp://";
        private const string constHttpString = "http://";
        private const string constHttpsString = "https://";
        #endregion

        #region Class Members
        /// <summary>
        /// Softpaq view sorted on Id, built lazily by the first SoftPaq getter or by
        /// Reload_ProductCatalogXML; Find on it relies on that sort. It stays bound to the table it
        /// was built on, so after a reload Reload_ProductCatalogXML must run before the getters see
        /// the new rows.
        /// </summary>
        private System.Data.DataView dvSoftPaq = null;
        #endregion

        #region Class Properties
        /// <summary>
        /// Returns the version from the loaded catalog's header row, trimmed, and caches it in
        /// m_strCatalogVersion; both branches of the inner test end with the cache equal to the
        /// current value. Before a load it returns whatever GetCatalogVersions stored, or an empty
        /// string if that was never called.
        /// </summary>
        public string CatalogVersion
        {
            get
            {
                if (m_bCatalogLoaded)
                {
                    string strCurrentCatalogVersion = m_dsProducts.Tables[constCatalogDirectory].Rows[0]["CatalogVersion"].ToString().Trim();

                    if ((string.IsNullOrEmpty(m_strCatalogVersion)) || (m_strCatalogVersion == "0.0.0.0"))
                    {
                        m_strCatalogVersion = strCurrentCatalogVersion;
                    }
                    else
                    {
                        if (m_strCatalogVersion != strCurrentCatalogVersion)
                        {
                            m_strCatalogVersion = strCurrentCatalogVersion;
                        }
                    }

                    return m_strCatalogVersion;
                }
                else
                {
                    return m_strCatalogVersion;
                }
            }
        }
            
        /// <summary>
        /// Same pattern for SchemaVersion. ReadCatalogFromFile and the two-argument
        /// GetOSNameFromOSMSName read this property, so after a load they see the header row value
        /// rather than the value GetCatalogVersions scanned.
        /// </summary>
        public string SchemaVersion
        {
            get
            {
                if (m_bCatalogLoaded)
                {
                    string strCurrentSchemaVersion = m_dsProducts.Tables[constCatalogDirectory].Rows[0]["SchemaVersion"].ToString().Trim();

                    if ((string.IsNullOrEmpty(m_strSchemaVersion)) || (m_strSchemaVersion == "0.0.0.0"))
                    {
                        m_strSchemaVersion = strCurrentSchemaVersion;
                    }
                    else
                    {
                        if (m_strSchemaVersion != strCurrentSchemaVersion)
                        {
                            m_strSchemaVersion = strCurrentSchemaVersion;
                        }
                    }

                    return m_strSchemaVersion;
                }
                else
                {
                    return m_strSchemaVersion;
                }
            }
        }

        /// <summary>
        /// Reads DateReleased from the header row with no loaded check, so ReadCatalogFromFile must
        /// have succeeded first; a value Convert.ToDateTime cannot parse throws to the caller.
        /// </summary>
        public DateTime DateReleased
        {
            get
            {
                return (Convert.ToDateTime(m_dsProducts.Tables[constCatalogDirectory].Rows[0]["DateReleased"]));
            }
        }
        
        /// <summary>
        /// Path read by GetCatalogVersions and ReadCatalogFromFile. The constructor points it at
        /// the model catalog, and OverrideCatalogFilename or AdjustForSplitCatalog can change it.
        /// </summary>
        public string CatalogFilename
        {
            get
            {
                return (m_strCatalogFilename);
            }
        }

        public string SampleCatalogFilename
        {
            get
            {
                return (m_strSampleCatalogFilename);
            }
        }

        public string LatestCatalogFilename
        {
            get
            {
                return (m_strLatestCatalogFilename);
            }
        }

        public string TempCatalogFilename
        {
            get
            {
                return (m_strTempCatalogFilename);
            }
        }

        public string ModelCatalogDirectory
        {
            get
            {
                return (m_strModelCatalogDirectory);
            }
        }

        public string ModelCatalogFilename
        {
            get
            {
                return (m_strModelCatalogFilename);
            }
        }

        public bool IsLegacyCatalog
        {
            get
            {
                return (!m_bIsSplitCatalog);
            }
        }

        /// <summary>
        /// Set only by ReadCatalogFromFile; false before any load.
        /// </summary>
        public bool HasSsmCompliantField
        {
            get
            {
                return (m_bHasSsmCompliantField);
            }
        }

        public bool HasDpbCompliantField
        {
            get
            {
                return (m_bHasDpbCompliantField);
            }
        }

        /// <summary>
        /// Applied before the HTTPS swap in every URL getter. When both flags are set, an ftp
        /// prefix becomes http and the HTTPS replacement finds nothing left to change.
        /// </summary>
        public bool ReplaceFtpWithHttp
        {
            get
            {
                return (m_bReplaceFtpWithHttp);
            }

            set
            {
                m_bReplaceFtpWithHttp = value;
            }
        }

        /// <summary>
        /// Takes effect only when ReplaceFtpWithHttp is false, because of the order in which the
        /// URL getters apply the two swaps.
        /// </summary>
        public bool ReplaceFtpWithHttps
        {
            get
            {
                return (m_bReplaceFtpWithHttps);
            }

            set
            {
                m_bReplaceFtpWithHttps = value;
            }
        }

        /// <summary>
        /// Path of the top-level catalog file in the data directory, fixed at construction and not
        /// touched by later path changes.
        /// </summary>
        public string OriginalCatalogFilename
        {
            get
            {
                return (m_strOriginalCatalogFilename);
            }
        }

        /// <summary>
        /// When set, GetSoftPaqRecordFromId ignores the DPBCompliant column and treats a SoftPaq as
        /// compliant when its category contains "DRIVER" in any letter case.
        /// </summary>
        public bool DebugSimulateDpbCompliance
        {
            get
            {
                return (m_bDebugSimulateDpbCompliance);
            }
            set
            {
                m_bDebugSimulateDpbCompliance = value;
            }
        }

        public bool HasModelDpbCompliantField
        {
            get
            {
                return (m_bHasModelDpbCompliantField);
            }
        }
        
        public bool DebugSimulateProductDpbCompliance
        {
            get
            {
                return (m_bDebugSimulateProductDpbCompliance);
            }
            set
            {
                m_bDebugSimulateProductDpbCompliance = value;
            }
        }
        #endregion

        #region Class Attributes
        /// <summary>
        /// Directory passed to ModelDetailsCollection.AddModelId. It starts as the data directory
        /// and becomes the model catalog's folder once AdjustForSplitCatalog switches files.
        /// </summary>
        private string m_strAppDirectory = "";
        /// <summary>
        /// The loaded catalog: null until the first ReadCatalogFromFile, then emptied by
        /// ClearProductDataSet and reused by later loads.
        /// </summary>
        private DataSet m_dsProducts = null;
        /// <summary>
        /// Every method that logs goes through this object, including the detail collection built
        /// in the constructor, so it has to be a usable instance.
        /// </summary>
        private TextLog.LogClass m_logClass = null;
        private string m_strCatalogVersion = "";
        private string m_strSchemaVersion = "";
        /// <summary>
        /// Set true by the first successful ReadCatalogFromFile and never reset; from then on the
        /// version properties read the DataSet instead of the cache.
        /// </summary>
        private bool m_bCatalogLoaded = false;
        private string m_strCatalogFilename = "";
        private string m_strSampleCatalogFilename = "";
        private string m_strLatestCatalogFilename = "";
        private string m_strTempCatalogFilename = "";
        private string m_strModelCatalogDirectory = "";
        private string m_strModelCatalogFilename = "";
        /// <summary>
        /// Chooses the data layout for every per-model lookup. True sends OS, language and SP
        /// queries to m_mdcModelDetailsCollection; false sends them to the OS, Lang and SP tables
        /// of m_dsProducts.
        /// </summary>
        private bool m_bIsSplitCatalog = false;
        /// <summary>
        /// Per-model detail data for split catalogs, filled one model at a time by
        /// LoadModelDetailDatabase.
        /// </summary>
        private ModelDetailsCollection m_mdcModelDetailsCollection = null;
        private bool m_bHasSsmCompliantField = false;
        private bool m_bHasDpbCompliantField = false;
        private bool m_bReplaceFtpWithHttp = true; // Should be turned off (false) during Stage Server builds
        private bool m_bReplaceFtpWithHttps = false; // Should only be turned true when testing on new tool
        private bool m_bDebugSimulateDpbCompliance = false;
        private bool m_bHasModelDpbCompliantField = false;
        private bool m_bDebugSimulateProductDpbCompliance = false;
        private string m_strOriginalCatalogFilename = "";
        #endregion

        #region Constructor
        /// <summary>
        /// Derives every path from strAppDataDirectory: a directory D gives D plus
        /// ProductCatalog.xml as the original catalog, and D plus ProductCatalog plus
        /// ModelCatalog.xml as the model catalog. No file is read here, and nothing is loaded until
        /// ReadCatalogFromFile.
        /// </summary>
        public CatalogClass(string strAppDataDirectory, IXVEVO.Libraries.TextLog.LogClass logClass)
        {
            m_strAppDirectory = strAppDataDirectory;
            m_logClass = logClass;
            m_mdcModelDetailsCollection = new ModelDetailsCollection(logClass);

            m_strCatalogFilename = System.IO.Path.Combine(strAppDataDirectory, constCatalogFilename);
            m_strOriginalCatalogFilename = m_strCatalogFilename;
            m_strSampleCatalogFilename = System.IO.Path.Combine(strAppDataDirectory, constSampleCatalogFilename);
            m_strTempCatalogFilename = System.IO.Path.Combine(strAppDataDirectory, constTempCatalogFilename);
            m_strModelCatalogDirectory = System.IO.Path.Combine(strAppDataDirectory, constCatalogDirectory);
            m_strModelCatalogFilename = System.IO.Path.Combine(m_strModelCatalogDirectory, constModelCatalogFilename);
            // The working catalog path ends up as the model catalog, while
            // m_strOriginalCatalogFilename keeps the top-level path assigned just above.
            m_strCatalogFilename = m_strModelCatalogFilename; // Just for Reference Tool builds
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// Reads the catalog file line by line, without parsing it as XML, until it meets the
        /// ProductCatalog element. It returns true only when that line yields all three attributes.
        /// Each value is cut out by finding the attribute name, skipping the name and its opening
        /// quote, and stopping at the next quote. For CatalogVersion that skip is 16 characters,
        /// since the quote sits at index 15 of the prefix.
        /// </summary>
        public bool GetCatalogVersions()
        {
            string strClassMethod = "GetCatalogVersions()";
            bool bResult = false;
            m_logClass.LogRoutineIn(strClassMethod);

            string strCatalogVersion = "";
            string strSchemaVersion = "";
            string strToolVersion = "";

            StreamReader srCatFile = null;
            try
            {
                if (System.IO.File.Exists(m_strCatalogFilename))
                {
                    srCatFile = new StreamReader(m_strCatalogFilename);
                    string strLine = "";

                    // The loop stops after the first matching line because bResult turns true, so
                    // all three attributes must sit on that same line.
                    while (((strLine = srCatFile.ReadLine()) != null) && (!bResult))
                    {
                        // The element and its CatalogVersion attribute must appear in exactly this
                        // form, with CatalogVersion as the first attribute, for the line to be
                        // recognised.
                        if (strLine.IndexOf("<ProductCatalog CatalogVersion=") >= 0)
                        {
                            strCatalogVersion = strLine.Substring(strLine.IndexOf("CatalogVersion=\""));
                            strCatalogVersion = strCatalogVersion.Substring(("CatalogVersion=\"".IndexOf("\"") + 1));
                            strCatalogVersion = strCatalogVersion.Substring(0, strCatalogVersion.IndexOf('\"'));
                            m_strCatalogVersion = strCatalogVersion;

                            strSchemaVersion = strLine.Substring(strLine.IndexOf("SchemaVersion=\""));
                            strSchemaVersion = strSchemaVersion.Substring(("SchemaVersion=\"".IndexOf("\"") + 1));
                            strSchemaVersion = strSchemaVersion.Substring(0, strSchemaVersion.IndexOf('\"'));
                            m_strSchemaVersion = strSchemaVersion;
                            
                            // ToolVersion is extracted with the same three steps. A line lacking
                            // it throws here; the catch logs it and bResult stays false, while the
                            // two versions already stored remain set.
                            strToolVersion = strLine.Substring(strLine.IndexOf("ToolVersion=\""));
                            strToolVersion = strToolVersion.Substring(("ToolVersion=\"".IndexOf("\"") + 1));
                            strToolVersion = strToolVersion.Substring(0, strToolVersion.IndexOf('\"'));

                            bResult = true;
                        }
                    }
                }
                else
                {
                    m_logClass.LogError(string.Format("Product Catalog: [{0:s}] does not exist", m_strCatalogFilename));
                    m_logClass.LogStatus(string.Format("Product Catalog will be downloaded"));
                }

                if (strCatalogVersion == "") 
                {
                    m_strCatalogVersion = "0.0.0.0";
                    m_logClass.LogError(string.Format("No catalog version found, setting to {0:s}", m_strCatalogVersion));
                }

                if (strSchemaVersion == "")
                {
                    m_strSchemaVersion = "0.0.0.0";
                    m_logClass.LogError(string.Format("No schema version found, setting to {0:s}", m_strSchemaVersion));
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            // The reader is closed after the catch, so it is released whether or not parsing
            // threw.
            if (srCatFile != null)
            {
                srCatFile.Close();
            }

            m_logClass.LogRoutineOut(strClassMethod);
            return (bResult);
        }

        /// <summary>
        /// Reads the Product_SoftPaq catalog from local file.
        /// </summary>
        /// <returns>Returns true if operation is successful</returns>
        public bool ReadCatalogFromFile()
        {
            // Returns true only after the schema and rows were read and the flags derived. A
            // missing file returns false and leaves any previously loaded DataSet and flags as
            // they were.
            string strClassMethod = "ReadCatalogFromFile()";
            bool bResult = false;
            m_logClass.LogRoutineIn(strClassMethod);

            try
            {
                if (System.IO.File.Exists(m_strCatalogFilename))
                {
                    // On a reload the existing tables, relations and constraints are torn down
                    // first, so the schema is read into an empty DataSet rather than on top of the
                    // old structure.
                    if (m_dsProducts == null)
                    {
                        m_dsProducts = new DataSet();
                    }
                    else
                    {
                        ClearProductDataSet();
                    }

                    m_dsProducts.Clear();
                    m_logClass.LogStatus(string.Format("Loading catalog file schema: [{0:s}]", m_strCatalogFilename));
                    // The table structure is read from the same file before its rows, so the
                    // tables and columns exist before ReadXml fills them.
                    m_dsProducts.ReadXmlSchema(m_strCatalogFilename);
                    
                    m_logClass.LogStatus(string.Format("Loading catalog file: [{0:s}]", m_strCatalogFilename));

                    // BeginLoadData on each table suspends notifications, index upkeep and
                    // constraint checks during ReadXml. EndLoadData turns them back on, and a row
                    // that breaks a constraint throws there, which ends the load with false.
                    foreach (DataTable dt in m_dsProducts.Tables)
                    {
                        dt.BeginLoadData();
                    }
                    m_dsProducts.ReadXml(m_strCatalogFilename);
                    foreach (DataTable dt in m_dsProducts.Tables)
                    {
                        dt.EndLoadData();
                    }
                    
                    // Must be set before the flags below, because SchemaVersion reads the DataSet
                    // only once this is true.
                    m_bCatalogLoaded = true;

                    // This check should be done after loading the catalog because SchemaVersion property will re-read it if it's not loaded.
                    m_bHasSsmCompliantField = IsNewerOrEqualVersion(SchemaVersion, constSchemaVersion_AddedSsmCompliantField);
                    m_bIsSplitCatalog = IsNewerOrEqualVersion(SchemaVersion, constSchemaVersion_IsSplitCatalog);
                    m_bHasDpbCompliantField = IsNewerOrEqualVersion(SchemaVersion, constSchemaVersion_AddedDpbCompliantField);
                    m_bHasModelDpbCompliantField = IsNewerOrEqualVersion(SchemaVersion, constSchemaVersion_AddedProductDpbCompliantField);

                    bResult = true;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            m_logClass.LogRoutineOut(strClassMethod);
            return (bResult);
        }
        
        public void OverrideCatalogFilename(string strCatalogFilename)
        {
            // Replaces the working catalog path only when the given file exists; otherwise the
            // current path stays and nothing is logged. A null argument makes File.Exists return
            // false, so that call changes nothing either.
            string strClassMethod = "OverrideCatalogFilename()";
            m_logClass.LogRoutineIn(strClassMethod);

            try
            {
                if (System.IO.File.Exists(strCatalogFilename))
                {
                    m_strCatalogFilename = strCatalogFilename;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            m_logClass.LogRoutineOut(strClassMethod);
        }

        public void AdjustForSplitCatalog(string strUpdateSchemaVersion)
        {
            // Switches the working catalog to the model catalog when the update's schema marks a
            // split catalog or the model catalog file already exists, and points m_strAppDirectory
            // at that file's folder. Running it after OverrideCatalogFilename undoes the override
            // whenever the condition holds.
            string strClassMethod = "OverrideCatalogFilename()";
            m_logClass.LogRoutineIn(strClassMethod);

            try
            {
                if (((!string.IsNullOrEmpty(strUpdateSchemaVersion)) && (IsNewerOrEqualVersion(strUpdateSchemaVersion, constSchemaVersion_IsSplitCatalog))) ||
                    (System.IO.File.Exists(m_strModelCatalogFilename)))
                {
                    m_strCatalogFilename = m_strModelCatalogFilename;
                    m_strAppDirectory = System.IO.Path.GetDirectoryName(m_strCatalogFilename);
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            m_logClass.LogRoutineOut(strClassMethod);
        }

        public bool LoadModelDetailDatabase(string strProductModelId)
        {
            // For a split catalog, loads a model's detail data from disk once, keyed by its id;
            // later calls find it by index and return true. A legacy catalog keeps that data in
            // the main tables, so the call succeeds without doing anything. m_bIsSplitCatalog is
            // set by ReadCatalogFromFile, so a call before any load always takes the legacy
            // branch.
            string strClassMethod = "LoadModelDetailDatabase()";
            bool bResult = false;
            m_logClass.LogRoutineIn(strClassMethod);

            try
            {
                if (m_bIsSplitCatalog)
                {
                    if (m_mdcModelDetailsCollection.GetIndexFromModelId(strProductModelId) < 0) // Make sure it hasn't been retrieved from disk already
                    {
                        // AddModelId receives m_strAppDirectory, which AdjustForSplitCatalog may
                        // have moved to the model catalog's folder; a false result from it is
                        // returned as failure.
                        if (m_mdcModelDetailsCollection.AddModelId(m_strAppDirectory, strProductModelId))
                        {
                            bResult = true;
                        }
                    }
                    else
                    {
                        bResult = true;
                    }
                }
                else // Legacy catalog... no need to separately load model detail collection
                {
                    bResult = true;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            m_logClass.LogRoutineOut(strClassMethod);
            return (bResult);
        }

        public int GetIndexFromModelId(string strProductModelId)
        {
            // Index of the model in the detail collection, or -1 when the model is absent or the
            // lookup throws. The int-based row getters further down take this index.
            string strClassMethod = "GetIndexFromModelId()";
            int iIndex = -1;
            try
            {
                iIndex = m_mdcModelDetailsCollection.GetIndexFromModelId(strProductModelId);
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (iIndex);
        }
        /// <summary>
        /// This function compares two version strings in the format of X.X.X.X
        /// </summary>
        /// <param name="strLocalVersion">Local Version</param>
        /// <param name="strUpdateVersion">Update Version</param>
        /// <param name="bNewerUpdateFound">Returns if there is a newer version available</param>
        /// <returns></returns>
        public bool CompareLocalToUpdateVersions(string strLocalVersion, string strUpdateVersion, out bool bNewerUpdateFound)
        {
            string strClassMethod = "CompareLocalToUpdateVersions()";
            bool bResult = false;
            // The return value only says whether both strings had four parts and were compared;
            // the answer itself travels in bNewerUpdateFound.
            bNewerUpdateFound = false;

            try
            {
                string[] strLocalSplit = strLocalVersion.Split('.');
                string[] strUpdateSplit = strUpdateVersion.Split('.');
                // Strings with a part count other than four, or with differing counts, are logged
                // and return false with no update reported. A null string throws on Split and is
                // logged by the outer catch.
                if ((strLocalSplit.Length == strUpdateSplit.Length) && (strLocalSplit.Length == 4))
                {
                    for (int i = 0; ((i < 4) && (bNewerUpdateFound == false)); i++)
                    {
                        try
                        {
                            int iLocalVersion = Convert.ToInt32(strLocalSplit[i]);
                            int iUpdateVersion = Convert.ToInt32(strUpdateSplit[i]);
                            if (iLocalVersion > iUpdateVersion)
                            {
                                break; // No need to update local version
                            }
                            else if (iLocalVersion < iUpdateVersion)
                            {
                                bNewerUpdateFound = true; // Newer update available
                            }
                        }
                        catch (Exception) // Assume that update is newer because can't convert correctly
                        {
                            // A part that is not a plain integer counts as a newer update, and the
                            // loop ends because the flag is now set.
                            bNewerUpdateFound = true;
                        }
                    }
                    bResult = true;
                }
                else
                {
                    m_logClass.LogError(string.Format("[{0:s}] - Versions not in the correct format... Local [{1:s}] Update [{2:s}]", strClassMethod, strLocalVersion, strUpdateVersion));
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (bResult);
        }

        public bool IsNewerOrEqualVersion(string strVersion1, string strVersion2)
        {
            // Returns true when strVersion1 is equal to or newer than strVersion2. Identical
            // strings return true at once. Otherwise both need exactly four dot-separated parts,
            // compared numerically from the left until one part differs.
            string strClassMethod = "IsNewerOrEqualVersion()";
            bool bResult = false;

            try
            {
                if (strVersion1 != strVersion2)
                {
                    string[] strVersionSplit1 = strVersion1.Split('.');
                    string[] strVersionSplit2 = strVersion2.Split('.');
                    if ((strVersionSplit1.Length == strVersionSplit2.Length) && (strVersionSplit1.Length == 4))
                    {
                        for (int i = 0; ((i < 4) && (bResult == false)); i++)
                        {
                            try
                            {
                                int iLocalVersion = Convert.ToInt32(strVersionSplit1[i]);
                                int iUpdateVersion = Convert.ToInt32(strVersionSplit2[i]);
                                if (iLocalVersion > iUpdateVersion)
                                {
                                    bResult = true; // Newer or equal version
                                }
                                else if (iLocalVersion < iUpdateVersion)
                                {
                                    break; // Older version
                                }
                            }
                            catch (Exception) // Assume that update is newer because can't convert correctly
                            {
                                // A part that Convert.ToInt32 rejects makes the result true, so an
                                // unreadable part counts as newer, as in
                                // CompareLocalToUpdateVersions.
                                bResult = true;
                            }
                        }
                    }
                }
                else
                {
                    bResult = true;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (bResult);
        }

        /// <summary>
        /// This function cleans up the dataset memory
        /// </summary>
        public void ClearProductDataSet()
        {
            // Needs m_dsProducts to be non-null; a null DataSet throws on the first step and is
            // only logged. Afterwards the DataSet object is empty and disposed but still
            // referenced, and ReadCatalogFromFile goes on to reuse it.
            string strClassMethod = "ClearProductDataSet()";
            m_logClass.LogRoutineIn(strClassMethod);

            try
            {
                // Relations are cleared first: a table with no constraints never reaches the
                // ParentRelations.Clear below, and a table in a relation can't be removed.
                m_dsProducts.Relations.Clear();

                // Each pass strips every table and then empties the collection. Any exception
                // inside is swallowed, and the pass repeats while tables remain.
                while (m_dsProducts.Tables.Count > 0)
                {
                    try
                    {
                        foreach (DataTable dt in m_dsProducts.Tables)
                        {
                            try
                            {
                                // Constraints are cleared repeatedly until none remain, because a
                                // constraint tied to a relation can refuse removal while that
                                // relation exists. Clearing ParentRelations first in each attempt
                                // removes that tie.
                                while (dt.Constraints.Count > 0)
                                {
                                    try
                                    {
                                        dt.ParentRelations.Clear();
                                        dt.Constraints.Clear();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                // Rows are cleared and the table disposed before the collection
                                // itself is emptied.
                                dt.Clear();
                                dt.Dispose();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        m_dsProducts.Tables.Clear();
                        m_dsProducts.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }
        }

        /// <summary>
        /// This function creates the dataview of the Softpaq table so that Find works properly
        /// </summary>
        public void Reload_ProductCatalogXML()
        {
            // Rebuilds the shared Softpaq view on the current DataSet, sorted by Id with no row
            // filter. Call it after each ReadCatalogFromFile so the SoftPaq getters search the
            // newly loaded table. It has no catch, so it throws when no DataSet is loaded.
            dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
        }

        /// <summary>
        /// This function retrieves the name from the Softpaq table based on the Softpaq ID
        /// </summary>
        /// <param name="strSoftPaqId">Softpaq ID</param>
        /// <returns>Name of the Softpaq</returns>
        public string GetSoftPaqNameFromId(string strSoftPaqId)
        {
            // Finds the row by exact Id through the sorted view and returns its Name. An unknown
            // id, a missing table or any other failure gives an empty string.
            string strClassMethod = "GetSoftPaqNameFromId()";
            int iRow;
            string strName = "";

            try
            {
                // Built here on first use when Reload_ProductCatalogXML has not run; the same view
                // then serves every SoftPaq getter.
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                iRow = dvSoftPaq.Find(strSoftPaqId);
                if (iRow >= 0)
                {
                    strName = dvSoftPaq[iRow]["Name"].ToString();
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strName;
        }

        /// <summary>
        /// This function retrieves the Softpaq download URL from the Softpaq table based on the Softpaq ID
        /// </summary>
        /// <param name="strSoftPaqId">Softpaq ID</param>
        /// <returns>Download URL of the Softpaq</returns>
        public string GetSoftPaqUrlFromId(string strSoftPaqId)
        {
            // Returns the Url column of the matching row, with the ftp prefix rewritten according
            // to the two flags; an unknown id returns an empty string.
            string strClassMethod = "GetSoftPaqUrlFromId()";
            int iRow;
            string strUrl = "";

            try
            {
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                iRow = dvSoftPaq.Find(strSoftPaqId);
                if (iRow >= 0)
                {
                    strUrl = dvSoftPaq[iRow]["Url"].ToString();
                    if (m_bReplaceFtpWithHttp)
                    {
                        strUrl = strUrl.Replace(constFtpString, constHttpString);
                    }
                    if (m_bReplaceFtpWithHttps)
                    {
                        strUrl = strUrl.Replace(constFtpString, constHttpsString);
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strUrl;
        }

        /// <summary>
        /// This function retrieves the Cva file download URL from the Softpaq table based on the Softpaq ID
        /// </summary>
        /// <param name="strSoftPaqId">Softpaq ID</param>
        /// <returns>Cva file URL of the Softpaq</returns>
        public string GetSoftPaqCvaFileUrlFromId(string strSoftPaqId)
        {
            // Same lookup for CvaFileUrl, except that a stored value of "none", in any letter
            // case, yields an empty string, as an unknown id does.
            string strClassMethod = "GetSoftPaqCvaFileUrlFromId()";
            int iRow;
            string strCvaFileUrl = "";

            try
            {
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                // The assignment inside the condition runs first, so the "none" test reads a row
                // only after Find has located it.
                if (((iRow = dvSoftPaq.Find(strSoftPaqId)) >= 0) && (string.Compare(dvSoftPaq[iRow]["CvaFileUrl"].ToString(), "none", true) != 0))
                {
                    strCvaFileUrl = dvSoftPaq[iRow]["CvaFileUrl"].ToString();
                    if (m_bReplaceFtpWithHttp)
                    {
                        strCvaFileUrl = strCvaFileUrl.Replace(constFtpString, constHttpString);
                    }
                    if (m_bReplaceFtpWithHttps)
                    {
                        strCvaFileUrl = strCvaFileUrl.Replace(constFtpString, constHttpsString);
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strCvaFileUrl;
        }

        /// <summary>
        /// This function retrieves the Release Notes download URL from the Softpaq table based on the Softpaq ID
        /// </summary>
        /// <param name="strSoftPaqId">Softpaq ID</param>
        /// <returns>Release Notes URL of the Softpaq</returns>
        public string GetSoftPaqReleaseNotesUrlFromId(string strSoftPaqId)
        {
            // Same rules as the Cva getter, applied to the ReleaseNotesUrl column.
            string strClassMethod = "GetSoftPaqReleaseNotesUrlFromId()";
            int iRow;
            string strReleaseNotesUrl = "";

            try
            {
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                if (((iRow = dvSoftPaq.Find(strSoftPaqId)) >= 0) && (string.Compare(dvSoftPaq[iRow]["ReleaseNotesUrl"].ToString(), "none", true) != 0))
                {
                    strReleaseNotesUrl = dvSoftPaq[iRow]["ReleaseNotesUrl"].ToString();
                    if (m_bReplaceFtpWithHttp)
                    {
                        strReleaseNotesUrl = strReleaseNotesUrl.Replace(constFtpString, constHttpString);
                    }
                    if (m_bReplaceFtpWithHttps)
                    {
                        strReleaseNotesUrl = strReleaseNotesUrl.Replace(constFtpString, constHttpsString);
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strReleaseNotesUrl;
        }

        /// <summary>
        /// This function retrieves a bunch of outgoing parameters from the Softpaq table based on the Softpaq ID
        /// </summary>
        /// <param name="strSoftPaqId">Softpaq ID</param>
        /// <param name="strName">Name</param>
        /// <param name="strVersion">Version</param>
        /// <param name="strPurpose">Purpose</param>
        /// <param name="strCategory">Category</param>
        /// <param name="iSize">Size</param>
        /// <param name="strSupportedOS">SupportedOS</param>
        /// <param name="strSupportedLanguages">SupportedLanguages</param>
        /// <param name="dtDateReleased">DateReleased</param>
        /// <param name="bSSMCompliant">SSMCompliant</param>
        /// <param name="bDPBCompliant">DPBCompliant</param>
        /// <param name="strUrl">Url for the SoftPaq</param>
        /// <returns>true - if operation is successful. strings are outgoing parameters</returns>
        public bool GetSoftPaqRecordFromId(string strSoftPaqId, out string strName, out string strVersion,
            out string strPurpose, out string strCategory, out long iSize, out string strSupportedOS,
            out string strSupportedLanguages, out DateTime dtDateReleased, out bool bSSMCompliant, out bool bDPBCompliant,
            out string strUrl)
        {
            // Every out value gets a default first, so callers see empty strings, size -1,
            // DateTime.MinValue and false flags when the id is not found. True comes back only
            // after the whole row was read; when a read fails partway, the values read so far stay
            // set and false is returned.
            string strClassMethod = "GetSoftPaqRecordFromId()";
            int iRow;
            bool bResult = false;

            strName = "";
            strVersion = "";
            strPurpose = "";
            strCategory = "";
            iSize = -1;
            strSupportedLanguages = "";
            strSupportedOS = "";
            dtDateReleased = DateTime.MinValue;
            bSSMCompliant = false;
            bDPBCompliant = false;
            strUrl = "";

            try
            {
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                iRow = dvSoftPaq.Find(strSoftPaqId);
                if (iRow >= 0)
                {
                    strName = dvSoftPaq[iRow]["Name"].ToString();
                    strVersion = dvSoftPaq[iRow]["Version"].ToString();
                    strPurpose = dvSoftPaq[iRow]["Purpose"].ToString();
                    strCategory = dvSoftPaq[iRow]["Category"].ToString();
                    // Size and DateReleased go through Convert, so an empty or unparsable cell
                    // throws, and the catch logs it before false is returned.
                    iSize = Convert.ToInt64(dvSoftPaq[iRow]["Size"]);
                    strSupportedLanguages = dvSoftPaq[iRow]["SupportedLanguages"].ToString();
                    strSupportedOS = dvSoftPaq[iRow]["SupportedOS"].ToString();
                    dtDateReleased = Convert.ToDateTime(dvSoftPaq[iRow]["DateReleased"]);
                    string strCompliant = dvSoftPaq[iRow]["SSMCompliant"].ToString();
                    // The compliance text counts as true when it is "true", "t", "yes", "y" or
                    // "1", ignoring case; any other text, and an empty cell, leave false.
                    if (!string.IsNullOrEmpty(strCompliant))
                    {
                        bSSMCompliant = (string.Compare(strCompliant, "true", true) == 0) || (string.Compare(strCompliant, "t", true) == 0) ||
                            (string.Compare(strCompliant, "yes", true) == 0) || (string.Compare(strCompliant, "y", true) == 0) ||
                            (string.Compare(strCompliant, "1", true) == 0);
                    }
                    // With the DPB field present the debug flag still wins over the column.
                    // Without the field only the debug rule can set the value, so an older catalog
                    // reports false unless simulation is on. Example: the category "Driver -
                    // Audio" contains DRIVER once upper-cased, so it counts as compliant under
                    // simulation.
                    if (m_bHasDpbCompliantField)
                    {
                        if (m_bDebugSimulateDpbCompliance)
                        {
                            bDPBCompliant = strCategory.ToUpper().Contains("DRIVER");
                        }
                        else
                        {
                            string strDPBCompliant = dvSoftPaq[iRow]["DPBCompliant"].ToString();
                            if (!string.IsNullOrEmpty(strDPBCompliant))
                            {
                                bDPBCompliant = (string.Compare(strDPBCompliant, "true", true) == 0) || (string.Compare(strDPBCompliant, "t", true) == 0) ||
                                    (string.Compare(strDPBCompliant, "yes", true) == 0) || (string.Compare(strDPBCompliant, "y", true) == 0) ||
                                    (string.Compare(strDPBCompliant, "1", true) == 0);
                            }
                        }
                    }
                    else
                    {
                        if (m_bDebugSimulateDpbCompliance)
                        {
                            bDPBCompliant = strCategory.ToUpper().Contains("DRIVER");
                        }
                    }
                    // The record's Url gets the same ftp rewrite as GetSoftPaqUrlFromId.
                    strUrl = dvSoftPaq[iRow]["Url"].ToString();
                    if (m_bReplaceFtpWithHttp)
                    {
                        strUrl = strUrl.Replace(constFtpString, constHttpString);
                    }
                    if (m_bReplaceFtpWithHttps)
                    {
                        strUrl = strUrl.Replace(constFtpString, constHttpsString);
                    }

                    bResult = true;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (bResult);
        }

        public string GetShortNameFromModelName(string strModelName)
        {
            // Looks up the model by exact Name in a fresh view over ProductModel and returns its
            // ShortName, or an empty string. It reads the main table in both catalog layouts.
            string strClassMethod = "GetShortNameFromModelName()";
            int iRow;
            string strShortName = "";

            try
            {
                DataView dvProductModel = new DataView(m_dsProducts.Tables["ProductModel"], "", "Name", DataViewRowState.CurrentRows);

                iRow = dvProductModel.Find(strModelName);
                if (iRow >= 0)
                {
                    strShortName = dvProductModel[iRow]["ShortName"].ToString();
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strShortName;
        }

        public string GetShortNameFromModelId(string strModelId)
        {
            // Split catalogs resolve the short name through the detail collection, which takes the
            // id as a number; legacy catalogs search the ProductModel table by ProductModel_Id.
            string strClassMethod = "GetShortNameFromModelId()";
            int iRow;
            string strShortName = "";

            try
            {
                if (m_bIsSplitCatalog)
                {
                    // A non-numeric id throws here and ends as an empty string; a negative number
                    // skips the lookup.
                    int iModelId = Convert.ToInt32(strModelId);
                    if (0 <= iModelId)
                    {
                        strShortName = m_mdcModelDetailsCollection.GetShortNameFromModelId(iModelId);
                    }
                }
                else
                {
                    DataView dvProductModel = new DataView(m_dsProducts.Tables["ProductModel"], "", "ProductModel_Id", DataViewRowState.CurrentRows);

                    iRow = dvProductModel.Find(strModelId);
                    if (iRow >= 0)
                    {
                        strShortName = dvProductModel[iRow]["ShortName"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strShortName;
        }

        public long GetSoftPaqSizeFromId(string strSoftPaqId)
        {
            // Reuses the full record read and keeps only the size. An unknown id returns -1,
            // because the record read fails and leaves its default; a found row with a negative
            // size is returned as 0.
            string strClassMethod = "GetSoftPaqSizeFromId()";

            string strName, strVersion, strPurpose, strCategory, strSupportedOS, strSupportedLanguages;
            long lSize = 0;
            DateTime dtDateReleased;
            bool bSSMCompliant;
            bool bDPBCompliant;
            string strUrl;

            try
            {
                if ((GetSoftPaqRecordFromId(strSoftPaqId, out strName, out strVersion, out strPurpose, out strCategory,
                    out lSize, out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant, out bDPBCompliant, out strUrl)) && (lSize < 0))
                {
                    lSize = 0;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return lSize;
        }

        public bool GetSSMCompliantFromId(string strSoftPaqId)
        {
            // Returns only the SSM flag from the full record read, so it is false for an unknown
            // id or a failed read.
            string strClassMethod = "GetSSMCompliantFromId()";

            string strName, strVersion, strPurpose, strCategory, strSupportedOS, strSupportedLanguages;
            bool bSSMCompliant = false;
            DateTime dtDateReleased;
            bool bDPBCompliant = false;
            long lSize;
            string strUrl;

            try
            {
                if (GetSoftPaqRecordFromId(strSoftPaqId, out strName, out strVersion, out strPurpose, out strCategory,
                    out lSize, out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant, out bDPBCompliant, out strUrl))
                {
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return bSSMCompliant;
        }

        public string GetCategoryFromId(string strSoftPaqId)
        {
            // Returns the category from the full record read, or an empty string when the id is
            // not found.
            string strClassMethod = "GetCategoryFromId()";

            bool bSSMCompliant = false, bDPBCompliant = false;
            string strName, strVersion, strPurpose, strSupportedOS, strSupportedLanguages;
            string strCategory = "";
            DateTime dtDateReleased;
            long lSize;
            string strUrl;

            try
            {
                if (GetSoftPaqRecordFromId(strSoftPaqId, out strName, out strVersion, out strPurpose, out strCategory,
                    out lSize, out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant, out bDPBCompliant, out strUrl))
                {
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strCategory;
        }

        public string GetNameFromId(string strSoftPaqId)
        {
            // Returns the name from the full record read. Its success therefore depends on every
            // column of the row converting, while GetSoftPaqNameFromId reads only the Name column.
            string strClassMethod = "GetNameFromId()";
            
            string strName = "", strVersion = "", strPurpose = "", strCategory = "", strSupportedOS = "", strSupportedLanguages = "";
            DateTime dtDateReleased = DateTime.MinValue;
            bool bSSMCompliant = false;
            bool bDPBCompliant = false;
            long lSize = -1;
            string strUrl = "";

            try
            {
                if (GetSoftPaqRecordFromId(strSoftPaqId, out strName, out strVersion, out strPurpose, out strCategory,
                    out lSize, out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant, out bDPBCompliant, out strUrl))
                {
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strName;
        }

        public string CalculateFailSafeFilename(string strFilename, bool bFailSafe)
        {
            // When bFailSafe is set and the URL has not already been redirected, inserts
            // "/caps-softpaq" before the first "/softpaq/" segment and logs the result. Otherwise
            // it logs the URL and returns it unchanged.
            string strClassMethod = "CalculateFailSafeFilename()";

            string strCalculatedFilename = strFilename;
            try
            {
                if (bFailSafe)
                {
                    // A URL that already contains the redirect segment is left alone, so a second
                    // failsafe attempt does not nest the prefix.
                    if (strFilename.IndexOf("/caps-softpaq/") < 0)
                    {
                        // Example: ".../pub/softpaq/sp1.exe" becomes
                        // ".../pub/caps-softpaq/softpaq/sp1.exe". A URL without "/softpaq/" gives
                        // IndexOf -1, Substring throws, and the catch leaves the original URL as
                        // the result.
                        string strTrimmed = strFilename.Substring(0, strFilename.IndexOf("/softpaq/"));
                        string strRight = strFilename.Substring(strFilename.IndexOf("/softpaq/"));
                        strCalculatedFilename = strTrimmed + "/caps-softpaq" + strRight;
                        m_logClass.LogStatus(string.Format("FAILSAFE SoftPaq URL: [{0:s}]", strCalculatedFilename));
                    }
                    else
                    {
                        m_logClass.LogWarning(string.Format("Failsafe location already attempted"));
                        m_logClass.LogStatus(string.Format("SoftPaq URL: [{0:s}]", strFilename));
                    }
                }
                else
                {
                    m_logClass.LogStatus(string.Format("SoftPaq URL: [{0:s}]", strFilename));
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }
            
            m_logClass.LogRoutineOut(strClassMethod);
            return (strCalculatedFilename);
        }

        /// <summary>
        /// This function retrieves the product model from the xml based on the System ID
        /// </summary>
        /// <param name="strSystemID">System ID</param>
        /// <param name="strSystemModelName">System Model Name</param>
        /// <param name="bReturnId">Return ID (not name) - Old can't return ID</param>
        /// <returns>ProductModel</returns>
        public string GetProductModelFromSystemID(string strSystemID, string strSystemModelName, bool bReturnId)
        {
            string strClassMethod = "GetProductModelFromSystemID()";
            string strProductModel = "";

            try
            {
                // Rows are walked in table order through dv.Table, so the view's sort on SystemID
                // plays no part in which row wins.
                DataView dv = new DataView(m_dsProducts.Tables["ProductModel"], "", "SystemID", DataViewRowState.CurrentRows);
                foreach (DataRow dr in dv.Table.Rows)
                {
                    string strSystemId = dr["SystemID"].ToString();
                    if (!string.IsNullOrEmpty(strSystemId))
                    {
                        // The SystemID cell may hold several ids; a row matches when the given id
                        // occurs anywhere in it, ignoring case.
                        if (strSystemId.IndexOf(strSystemID, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            string strShortName = dr["ShortName"].ToString();
                            // The first matching row supplies a fallback result, so a system id
                            // alone is enough to name a model.
                            if (strProductModel.Length == 0)
                            {
                                // The id column differs by layout: split catalogs call it Id,
                                // legacy catalogs ProductModel_Id. With bReturnId false, the Name
                                // is returned in both.
                                strProductModel = dr[bReturnId ? (m_bIsSplitCatalog ? "Id" : "ProductModel_Id") : "Name"].ToString();
                            }
                            // A matching row whose ShortName occurs in strSystemModelName,
                            // ignoring case, replaces the fallback. The loop keeps going, so the
                            // last such row wins. Example: rows A and B both list the id and only
                            // B's short name is in the model name, so B is returned even though A
                            // came first.
                            if ((!string.IsNullOrEmpty(strShortName)) && (strSystemModelName.IndexOf(strShortName, StringComparison.OrdinalIgnoreCase) >= 0))
                            {
                                if (m_bIsSplitCatalog)
                                {
                                    strProductModel = dr[bReturnId ? "Id" : "Name"].ToString();
                                }
                                else
                                {
                                    strProductModel = dr[bReturnId ? "ProductModel_Id" : "Name"].ToString();
                                }
                                // No break until last one found (should be unique since there is compatible)
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strProductModel;
        }

        public string GetProductFamilyFromProductModel(string strProductModelName, bool bReturnId)
        {
            // Two hops: find the model by exact Name, take its ProductFamily_Id, then find that id
            // in ProductFamily and return either the id or the family's Name. A miss on either hop
            // gives an empty string.
            string strClassMethod = "GetProductFamilyFromProductModel()";
            int iRow, iRow2;
            string strProductFamilyId, strProductFamily = "";

            try
            {
                DataView dvProductModel = new DataView(m_dsProducts.Tables["ProductModel"], "", "Name", DataViewRowState.CurrentRows);

                iRow = dvProductModel.Find(strProductModelName);
                if (iRow >= 0)
                {
                    strProductFamilyId = dvProductModel[iRow]["ProductFamily_Id"].ToString();
                    DataView dvProductFamily = new DataView(m_dsProducts.Tables["ProductFamily"], "", "ProductFamily_Id", DataViewRowState.CurrentRows);

                    iRow2 = dvProductFamily.Find(strProductFamilyId);
                    if (iRow2 >= 0)
                    {
                        strProductFamily = dvProductFamily[iRow2][bReturnId ? "ProductFamily_Id" : "Name"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strProductFamily;
        }

        public string GetProductLineFromProductFamily(string strProductFamilyName, bool bReturnId)
        {
            // Same two-hop pattern one level up: family Name, then ProductLine_Id, then the line's
            // id or Name.
            string strClassMethod = "GetProductLineFromProductFamily()";
            int iRow, iRow2;
            string strProductLineId, strProductLine = "";

            try
            {
                DataView dvProductFamily = new DataView(m_dsProducts.Tables["ProductFamily"], "", "Name", DataViewRowState.CurrentRows);

                iRow = dvProductFamily.Find(strProductFamilyName);
                if (iRow >= 0)
                {
                    strProductLineId = dvProductFamily[iRow]["ProductLine_Id"].ToString();
                    DataView dvProductLine = new DataView(m_dsProducts.Tables["ProductLine"], "", "ProductLine_Id", DataViewRowState.CurrentRows);

                    iRow2 = dvProductLine.Find(strProductLineId);
                    if (iRow2 >= 0)
                    {
                        strProductLine = dvProductLine[iRow2][bReturnId ? "ProductLine_Id" : "Name"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strProductLine;
        }

        /// <summary>
        /// This function retrieves the OS Name from the XML file based on the OS Name from the IXVEVO System MIcrosoft DB.
        /// Yes, two different.
        /// </summary>
        /// <param name="strMSOSName">MS OS Name</param>
        /// <param name="strProductModelId">Product Model Id - needed for split catalog</param>
        /// <param name="bReturnId">Return Id (not name)</param>
        /// <returns>IXVEVO OS Name</returns>
        public string GetOSNameFromOSMSName(string strMSOSName, string strProductModelId, bool bReturnId)
        {
            // Finds the first OperatingSystem row whose MSName equals strMSOSName exactly and
            // whose Id also appears among the model's OS entries. That second check picks the
            // right row when several share one MSName.
            string strClassMethod = "GetOSNameFromOSMSName()";
            string strOSName = "";

            try
            {
                if (m_bIsSplitCatalog)
                {
                    DataView dv1 = new DataView(m_dsProducts.Tables["OperatingSystem"], "", "MSName", DataViewRowState.CurrentRows);
                    // For split catalogs the model's OS entries come from the detail collection
                    // that LoadModelDetailDatabase fills.
                    DataView dv2 = m_mdcModelDetailsCollection.GetOSDataViewForProductModelId(strProductModelId);

                    foreach (DataRow dr in dv1.Table.Rows)
                    {
                        string strMS = dr["MSName"].ToString();
                        if (strMS == strMSOSName)
                        {
                            string strOSId = dr["Id"].ToString();
                            // dv2.Find searches the view's sort column with the OperatingSystem
                            // Id. When the model lacks that OS, the loop moves on to the next row
                            // with the same MSName.
                            if (dv2.Find(strOSId) >= 0)
                            {
                                strOSName = dr[bReturnId ? "Id" : "Name"].ToString();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    DataView dv1 = new DataView(m_dsProducts.Tables["OperatingSystem"], "", "MSName", DataViewRowState.CurrentRows);
                    // For legacy catalogs the OS table is filtered by the model id written
                    // unquoted into the expression, and sorted on Id so Find can search by OS id.
                    // An empty model id makes the expression invalid, and the catch turns that
                    // into an empty result.
                    DataView dv2 = new DataView(m_dsProducts.Tables["OS"], "ProductModel_Id = " + strProductModelId, "Id", DataViewRowState.CurrentRows);
                    foreach (DataRow dr in dv1.Table.Rows)
                    {
                        string strMS = dr["MSName"].ToString();
                        if (strMS == strMSOSName)
                        {
                            string strOSId = dr["Id"].ToString();
                            if (dv2.Find(strOSId) >= 0)
                            {
                                strOSName = dr[bReturnId ? "Id" : "Name"].ToString();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strOSName;
        }

        public string GetOSNameFromOSMSName(string strMSOSName, bool bReturnId)
        {
            string strClassMethod = "GetOSNameFromOSMSName()";
            int iRow;
            string strOSName = "";

            try
            {
                // An empty or malformed SchemaVersion makes VersionCompare return 0, which still
                // passes this test.
                if (VersionCompare(SchemaVersion, 1, 0, 0, 7) >= 0)
                {
                    DataView dvOperatingSystem = new DataView(m_dsProducts.Tables["OperatingSystem"], "", "MSName", DataViewRowState.CurrentRows);
                    iRow = dvOperatingSystem.Find(strMSOSName);
                    if (iRow >= 0)
                    {
                        strOSName = dvOperatingSystem[iRow][bReturnId ? "Id" : "Name"].ToString();
                    }
                }
                else
                {
                    m_logClass.LogWarning(string.Format("Schema version [{0:s}] does not support OS MS names", m_strSchemaVersion));
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strOSName;
        }

        /// <summary>
        /// This function retrieves the corresponding OS ID from the XML file based on the specific OS Name
        /// </summary>
        /// <param name="strMSOSName">OS Name</param>
        /// <param name="strProductModelId">Product Model Id needed for split catalog</param>
        /// <returns>OS ID</returns>
        public string GetOSIdFromOSMSName(string strMSOSName, string strProductModelId)
        {
            // Resolves the OS for the model first, then finds it among the model's OS entries and
            // returns that entry's OS_Id.
            string strClassMethod = "GetOSIdFromOSMSName()";
            int iRow;
            string strOS = ""; // Have to declare this here so it's not out of scope when try statement ends
            string strOSId = "";

            try
            {
                strOS = GetOSNameFromOSMSName(strMSOSName, strProductModelId, true);
                // When the exact name is unknown, names starting with WT32 or WT64, ignoring case,
                // retry with the fixed 32-bit or 64-bit name shown. At most one retry can apply,
                // since a name cannot start with both prefixes.
                if ((strOS.Length == 0) && (strMSOSName.StartsWith("WT32", StringComparison.OrdinalIgnoreCase)))
                {
                    strOS = GetOSNameFromOSMSName("Microsoft Windows 10, 32-bit", strProductModelId, true);
                }
                if ((strOS.Length == 0) && (strMSOSName.StartsWith("WT64", StringComparison.OrdinalIgnoreCase)))
                {
                    strOS = GetOSNameFromOSMSName("Microsoft Windows 10, 64-bit", strProductModelId, true);
                }
                if (m_bIsSplitCatalog)
                {
                    DataView dv = m_mdcModelDetailsCollection.GetOSDataViewForProductModelId(strProductModelId);

                    iRow = dv.Find(strOS);
                    if (iRow >= 0)
                    {
                        strOSId = dv[iRow]["OS_Id"].ToString();
                    }
                }
                else
                {
                    // Legacy catalogs filter the OS table by model id, as in
                    // GetOSNameFromOSMSName, and search it by Id.
                    DataView dv = new DataView(m_dsProducts.Tables["OS"], "ProductModel_Id = " + strProductModelId, "Id", DataViewRowState.CurrentRows);

                    iRow = dv.Find(strOS);
                    if (iRow >= 0)
                    {
                        strOSId = dv[iRow]["OS_Id"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strOSId;
        }

        /// <summary>
        /// This function retrieves the language name from the XML file based on the LCID from the WMI Locale class
        /// </summary>
        /// <param name="strLCID">LCID</param>
        /// <param name="bReturnId">Return Id (not name)</param>
        /// <returns>Language Name</returns>
        public string[] GetLangNameFromLCID(string strLCID, bool bReturnId)
        {
            // Collects every Language row whose LCID text equals strLCID exactly, returning ids or
            // names. Several rows can share one LCID, so the result is an array.
            string strClassMethod = "GetLangNameFromLCID()";
            string[] strLangNames = null;

            try
            {
                System.Collections.Generic.List<string> slLangNames = new System.Collections.Generic.List<string>();

                foreach (DataRow dr in m_dsProducts.Tables["Language"].Rows)
                {
                    string strLangLCID = dr["LCID"].ToString();

                    if (strLangLCID == strLCID)
                    {
                        slLangNames.Add(dr[bReturnId ? "Id" : "Name"].ToString());
                    }
                }
                if (slLangNames.Count == 0)
                {
                    m_logClass.LogWarning(string.Format("LCID [{0:s}] not found in catalog", strLCID));
                    // With no match, an LCID that does not already start with "00" gets its first
                    // two characters replaced by "00" and is tried once more. The retry starts
                    // with "00", so it cannot recurse again. Example: "1A2B" becomes "002B".
                    if (strLCID.Substring(0, 2) != "00")
                    {
                        strLCID = string.Format("00{0:s}", strLCID.Substring(2));
                        m_logClass.LogWarning(string.Format("Attempting modified LCID [{0:s}]", strLCID));
                        strLangNames = GetLangNameFromLCID(strLCID, bReturnId);
                    }
                }
                else
                {
                    strLangNames = slLangNames.ToArray();
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            // The method never returns null. When nothing matched, or strLCID was too short to cut
            // and threw, a single fixed default id or name is returned. A retry result has already
            // passed through this step and is returned as it stands.
            if (strLangNames == null)
            {
                System.Collections.Generic.List<string> slLangNames = new System.Collections.Generic.List<string>();
                if (bReturnId)
                {
                    slLangNames.Add("13");
                }
                else
                {
                    slLangNames.Add("English - International");
                }
                strLangNames = slLangNames.ToArray();
            }

            return (strLangNames);
        }

        /// <summary>
        /// This function retrieves the language name from the XML file based on the LCID from the WMI Locale class
        /// </summary>
        /// <param name="strLCID">LCID</param>
        /// <param name="strOSId">OS ID needed for split catalog</param>
        /// <param name="strProductModelId">Product Model Id needed for split catalog</param>
        /// <returns>Language ID</returns>
        public string GetLangIdFromLCID(string strLCID, string strOSId, string strProductModelId)
        {
            // Tries each language that matches the LCID, in order, and returns the Lang_Id of the
            // first one listed under the given OS of the model. An empty string means none was
            // listed.
            string strClassMethod = "GetLangIdFromLCID()";
            int iRow;
            string strLangId = "";

            try
            {
                string[] strLangNames = GetLangNameFromLCID(strLCID, true);
                if (strLangNames != null)
                {
                    foreach (string strLangName in strLangNames)
                    {
                        if (m_bIsSplitCatalog)
                        {
                            // For split catalogs the language entries come from the detail
                            // collection, looked up by both model and OS.
                            DataView dv = m_mdcModelDetailsCollection.GetLangDataViewForProductModelId(strProductModelId, strOSId);

                            iRow = dv.Find(strLangName);
                            if (iRow >= 0)
                            {
                                strLangId = dv[iRow]["Lang_Id"].ToString();
                                break;
                            }
                        }
                        else
                        {
                            // Legacy catalogs filter Lang rows by the OS_Id written unquoted into
                            // the expression and search them by Id; strProductModelId plays no
                            // part in this branch.
                            DataView dv = new DataView(m_dsProducts.Tables["Lang"], "OS_Id = " + strOSId, "Id", DataViewRowState.CurrentRows);

                            iRow = dv.Find(strLangName);
                            if (iRow >= 0)
                            {
                                strLangId = dv[iRow]["Lang_Id"].ToString();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (strLangId);
        }

        /// <summary>
        /// This function retrieves the Operating System Name from the XML file based on the OS ID
        /// </summary>
        /// <param name="strOS_Id">OS ID</param>
        /// <returns>Operating System Name</returns>
        public string GetOperatingSystemName(string strOS_Id)
        {
            // Exact Id lookup in OperatingSystem that returns the trimmed Name, or an empty
            // string.
            string strClassMethod = "GetOperatingSystemName()";
            int iRow;
            string strOperatingSystem = "";

            try
            {
                DataView dvOperatingSystem = new DataView(m_dsProducts.Tables["OperatingSystem"], "", "Id", DataViewRowState.CurrentRows);

                iRow = dvOperatingSystem.Find(strOS_Id);
                if (iRow >= 0)
                {
                    strOperatingSystem = dvOperatingSystem[iRow]["Name"].ToString().Trim();
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strOperatingSystem;
        }

        /// <summary>
        /// This function retrieves the Language Name from the XML file based on the Lang ID
        /// </summary>
        /// <param name="strLang_Id">Lang ID</param>
        /// <returns>Language Name</returns>
        public string GetLanguageName(string strLang_Id)
        {
            // Exact Id lookup in Language that returns the trimmed Name, or an empty string.
            string strClassMethod = "GetLanguageName()";
            int iRow;
            string strLanguage = "";

            try
            {
                DataView dvLanguage = new DataView(m_dsProducts.Tables["Language"], "", "Id", DataViewRowState.CurrentRows);

                iRow = dvLanguage.Find(strLang_Id);
                if (iRow >= 0)
                {
                    strLanguage = dvLanguage[iRow]["Name"].ToString().Trim();
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strLanguage;
        }

        /// <summary>
        /// This function retrieves the SSM OS Name from the XML file based on the OS Name from the IXVEVO System Microsoft DB.
        /// </summary>
        /// <param name="strMSOSName">OS Name from IXVEVO System Microsoft DB</param>
        /// <returns>SSM OS Name</returns>
        public string GetSSMOSNameFromOSMSName(string strMSOSName)
        {
            // Returns the SSMName of the first OperatingSystem row whose MSName matches exactly,
            // or an empty string.
            string strClassMethod = "GetSSMOSNameFromOSMSName()";
            int iRow;
            string strSSMOSName = "";

            try
            {
                DataView dvOperatingSystem = new DataView(m_dsProducts.Tables["OperatingSystem"], "", "MSName", DataViewRowState.CurrentRows);

                iRow = dvOperatingSystem.Find(strMSOSName);
                if (iRow >= 0)
                {
                    strSSMOSName = dvOperatingSystem[iRow]["SSMName"].ToString();
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strSSMOSName;
        }

        public string GetOSBaseFromOSName(string os)
        {
            // Scans every OperatingSystem row whose Name contains os, a case-sensitive substring
            // test, and keeps the OSBase of the last one. With no catalog loaded GetOSRows gives
            // null and the result is empty. An empty os matches every row, which returns the last
            // row's OSBase. A null os throws, since this method has no catch.
            DataRowCollection drc = GetOSRows();
            string strOSBase = "";
            if (drc != null)
            {
                foreach (DataRow dr in drc)
                {
                    string strOS = dr["Name"].ToString();
                    if (strOS.Contains(os))
                    {
                        strOSBase = dr["OSBase"].ToString();
                    }
                }
            }
            return strOSBase;
        }

        /// <summary>
        /// Returns rows of the OS table
        /// </summary>
        /// <returns>Rows of the OS table</returns>
        public System.Data.DataRowCollection GetOSRows()
        {
            // Returns the live row collection of OperatingSystem, not a copy, or null before a
            // load. A missing table throws inside, is logged, and also gives null.
            string strClassMethod = "GetOSRows()";
            System.Data.DataRowCollection drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drc = m_dsProducts.Tables["OperatingSystem"].Rows;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// Returns rows of the Language table
        /// </summary>
        /// <returns>Rows of the Language table</returns>
        public System.Data.DataRowCollection GetLanguageRows()
        {
            // Same as GetOSRows for the Language table, with routine entry and exit also logged.
            string strClassMethod = "GetLanguageRows()";
            System.Data.DataRowCollection drc = null;

            m_logClass.LogRoutineIn(strClassMethod);
            try
            {
                if (m_dsProducts != null)
                {
                    drc = m_dsProducts.Tables["Language"].Rows;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }
            m_logClass.LogRoutineOut(strClassMethod);

            return (drc);
        }

        /// <summary>
        /// Returns rows of the ProductLine table
        /// </summary>
        /// <returns>Rows of the ProductLine table</returns>
        public System.Data.DataRowCollection GetProductLineRows()
        {
            // Live rows of ProductLine, or null before a load or when the table is missing.
            string strClassMethod = "GetProductLineRows()";
            System.Data.DataRowCollection drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drc = m_dsProducts.Tables["ProductLine"].Rows;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// Returns rows of the ProductFamily table
        /// </summary>
        /// <returns>Rows of the ProductFamily table</returns>
        public System.Data.DataRow[] GetProductFamilyRowsUnderProductLine(string strProductLine_Id)
        {
            // Selects the families of one line, quoting the id as text in the filter, sorted by
            // Name ascending. Select gives an empty array when nothing matches; null means no
            // catalog is loaded or the query failed.
            string strClassMethod = "GetProductFamilyRowsUnderProductLine()";
            System.Data.DataRow[] drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drc = m_dsProducts.Tables["ProductFamily"].Select(string.Format("ProductLine_Id = '{0:s}'", strProductLine_Id), "Name ASC");
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// Returns rows of the ProductModel table
        /// </summary>
        /// <returns>Rows of the ProductModel table</returns>
        public System.Data.DataRow[] GetProductModelRowsUnderProductFamily(string strProductFamily_Id)
        {
            // Same selection for the models of one family.
            string strClassMethod = "GetProductModelRowsUnderProductFamily()";
            System.Data.DataRow[] drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drc = m_dsProducts.Tables["ProductModel"].Select(string.Format("ProductFamily_Id = '{0:s}'", strProductFamily_Id), "Name ASC");
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// Returns rows of the ProductLine table
        /// </summary>
        /// <returns>Rows of the ProductLine table</returns>
        public System.Data.DataRowCollection GetProductLineRowsForDPB()
        {
            // Returns the same rows as GetProductLineRows; the DPB filtering happens at the family
            // and model levels below.
            string strClassMethod = "GetProductFamilyRowsUnderProductLine()";
            System.Data.DataRowCollection drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drc = m_dsProducts.Tables["ProductLine"].Rows;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// Returns rows of the ProductFamily table
        /// </summary>
        /// <returns>Rows of the ProductFamily table</returns>
        public System.Data.DataRow[] GetProductFamilyRowsUnderProductLineForDPB(string strProductLine_Id)
        {
            // Adds a condition that DPBCompliant equals 'true' to the family filter, so only
            // families marked compliant are listed.
            string strClassMethod = "GetProductFamilyRowsUnderProductLineForDPB()";
            System.Data.DataRow[] drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drc = m_dsProducts.Tables["ProductFamily"].Select(string.Format("ProductLine_Id = '{0:s}' And DPBCompliant = 'true'", strProductLine_Id), "Name ASC");
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// Returns rows of the ProductModel table
        /// </summary>
        /// <returns>Rows of the ProductModel table</returns>
        public System.Data.DataRow[] GetProductModelRowsUnderProductFamilyForDPB(string strProductFamily_Id)
        {
            // Applies the same DPB condition to the models of a family.
            string strClassMethod = "GetProductModelRowsUnderProductFamilyForDPB()";
            System.Data.DataRow[] drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drc = m_dsProducts.Tables["ProductModel"].Select(string.Format("ProductFamily_Id = '{0:s}' And DPBCompliant = 'true'", strProductFamily_Id), "Name ASC");
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        public string[] GetSoftPaqIds()
        {
            // Lists every SoftPaq Id, sorted ascending. Unlike the row getters it never returns
            // null: when the table is missing or the query fails, it returns an empty array.
            string strClassMethod = "GetSoftPaqIds()";
            System.Collections.Generic.List<string> spIds = new System.Collections.Generic.List<string>();

            try
            {
                DataRow[] rows = m_dsProducts.Tables["SoftPaq"].Select("","Id ASC");
                foreach (DataRow row in rows)
                {
                    spIds.Add(row["Id"].ToString());
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (spIds.ToArray());
        }

        /// <summary>
        /// Returns rows of the OS table
        /// </summary>
        /// <returns>Rows of the OS table</returns>
        public System.Data.DataRow[] GetOSRowsUnderProductModel(string strProductModel_Id)
        {
            // Legacy-only overload taking the model id. On a split catalog it logs an error and
            // returns null; callers must then use the overload that takes a collection index.
            string strClassMethod = "GetOSRowsUnderProductModel()";
            System.Data.DataRow[] drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog)
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Nonlegacy routine should have been called", strClassMethod));
                    }
                    else
                    {
                        drc = m_dsProducts.Tables["OS"].Select(string.Format("ProductModel_Id = '{0:s}'", strProductModel_Id), "Id ASC");
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// Returns rows of the Lang table
        /// </summary>
        /// <returns>Rows of the Lang table</returns>
        public System.Data.DataRow[] GetLangRowsUnderOS(string strOS_Id)
        {
            // Legacy-only: Lang rows for one OS id sorted by Id, or null with a logged error on a
            // split catalog.
            string strClassMethod = "GetLangRowsUnderOS()";
            System.Data.DataRow[] drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog)
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Nonlegacy routine should have been called", strClassMethod));
                    }
                    else
                    {
                        drc = m_dsProducts.Tables["Lang"].Select(string.Format("OS_Id = '{0:s}'", strOS_Id), "Id ASC");
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// This function will retrieve the rows from the SP table based on the language
        /// </summary>
        /// <param name="strLang_Id">Lang_Id</param>
        /// <param name="bShowLatestSoftPaqs">Show latest SoftPaqs?</param>
        /// <returns>Rows from the SP table</returns>
        public System.Data.DataRow[] GetSPRowsUnderLang(string strLang_Id, bool bShowLatestSoftPaqs)
        {
            // Legacy-only: SP rows for one language sorted by Id. With bShowLatestSoftPaqs set,
            // rows whose S column equals '1' are left out.
            string strClassMethod = "GetSPRowsUnderLang()";
            System.Data.DataRow[] drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog)
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Nonlegacy routine should have been called", strClassMethod));
                    }
                    else
                    {
                        // Example: language "7" with bShowLatestSoftPaqs set gives the filter
                        // Lang_Id = '7' AND S <> '1'.
                        string strFilter = string.Format("Lang_Id = '{0:s}'{1:s}", strLang_Id, bShowLatestSoftPaqs ? " AND S <> '1'" : "");
                        drc = m_dsProducts.Tables["SP"].Select(strFilter, "Id ASC");
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        public System.Data.DataRow[] GetOSRowsUnderProductModel(int iCollectionIndex)
        {
            // Split-only overload. It takes the index from GetIndexFromModelId and asks the detail
            // collection for that model's OS rows. On a legacy catalog it logs an error and
            // returns null, and it also returns null when no DataSet is loaded.
            string strClassMethod = "GetOSRowsUnderProductModel()";
            System.Data.DataRow[] drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog)
                    {
                        drc = m_mdcModelDetailsCollection.GetOSRowsUnderProductModel(iCollectionIndex);
                    }
                    else
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Legacy routine should have been called", strClassMethod));
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// Returns rows of the Lang table
        /// </summary>
        /// <returns>Rows of the Lang table</returns>
        public System.Data.DataRow[] GetLangRowsUnderOS(int iCollectionIndex, string strOS_Id)
        {
            // Split-only counterpart of GetLangRowsUnderOS, reading the indexed model's detail
            // data.
            string strClassMethod = "GetLangRowsUnderOS()";
            System.Data.DataRow[] drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog)
                    {
                        drc = m_mdcModelDetailsCollection.GetLangRowsUnderOS(iCollectionIndex, strOS_Id);
                    }
                    else
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Legacy routine should have been called", strClassMethod));
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// This function will retrieve the rows from the SP table based on the language
        /// </summary>
        /// <param name="strLang_Id">Lang_Id</param>
        /// <param name="bShowLatestSoftPaqs">Show latest SoftPaqs?</param>
        /// <returns>Rows from the SP table</returns>
        public System.Data.DataRow[] GetSPRowsUnderLang(int iCollectionIndex, string strLang_Id, bool bShowLatestSoftPaqs)
        {
            // Split-only counterpart of GetSPRowsUnderLang; the latest-only choice is passed on to
            // the detail collection.
            string strClassMethod = "GetSPRowsUnderLang()";
            System.Data.DataRow[] drc = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog)
                    {
                        drc = m_mdcModelDetailsCollection.GetSPRowsUnderLang(iCollectionIndex, strLang_Id, bShowLatestSoftPaqs);
                    }
                    else
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Legacy routine should have been called", strClassMethod));
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// Takes version string and compares against major, minor, build, and revision numbers. 
        /// Returns:
        /// -1 if present version is older
        /// 0 if version strings are the same
        /// 1 if present version is newer
        /// </summary>
        /// <param name="strVersion"></param>
        /// <param name="iMajor"></param>
        /// <param name="iMinor"></param>
        /// <param name="iBuild"></param>
        /// <param name="iRevision"></param>
        /// <returns>-1,0,1</returns>
        private int VersionCompare(string strVersion, int iMajor, int iMinor, int iBuild, int iRevision)
        {
            // Returns 0 when strVersion is empty or does not split into exactly four parts, the
            // same value as an exact match, so a caller testing for "at least" a version accepts
            // such strings.
            string strClassMethod = "VersionCompare()";
            int iResult = 0;

            try
            {
                if (!string.IsNullOrEmpty(strVersion))
                {
                    string[] aVersion = strVersion.Split('.');
                    if (aVersion != null)
                    {
                        if (aVersion.Length == 4)
                        {
                            // Each part is trimmed and parsed by ConvertStringToInt, so an
                            // unparsable part counts as -1 and compares lower than any
                            // non-negative number.
                            int iVersionMajor = ConvertStringToInt(aVersion[0].Trim());
                            int iVersionMinor = ConvertStringToInt(aVersion[1].Trim());
                            int iVersionBuild = ConvertStringToInt(aVersion[2].Trim());
                            int iVersionRevision = ConvertStringToInt(aVersion[3].Trim());

                            if ((iVersionMajor == iMajor) &&
                                (iVersionMinor == iMinor) &&
                                (iVersionBuild == iBuild) &&
                                (iVersionRevision == iRevision))
                            {
                                // Same version
                                iResult = 0;
                            }
                            else if ((iVersionMajor < iMajor) ||
                                ((iVersionMajor == iMajor) && (iVersionMinor < iMinor)) ||
                                ((iVersionMajor == iMajor) && (iVersionMinor == iMinor) && (iVersionBuild < iBuild)) ||
                                ((iVersionMajor == iMajor) && (iVersionMinor == iMinor) && (iVersionBuild == iBuild) && (iVersionRevision < iRevision)))
                            {
                                // Present version is older than comparison version
                                iResult = -1;
                            }
                            else
                            {
                                // Present version is newer than comparison version
                                iResult = 1;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (iResult);
        }

        private int ConvertStringToInt(string strNumber)
        {
            // Parses the text as a base-16 number, so "9" gives 9 and "10" gives 16; text it
            // cannot parse is logged and yields -1.
            string strClassMethod = "ConvertStringToInt()";
            int iNumber = -1;

            try
            {
                iNumber = Convert.ToInt32(strNumber, 16);
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
                m_logClass.LogException(string.Format("Offending number: [{0:s}]", strNumber));
            }

            return (iNumber);
        }

        public System.Data.DataRow[] GetSoftPaqsFromHardwareId(string strHWID)
        {
            // Finds HW rows whose HWID contains strHWID anywhere, using a LIKE pattern with
            // wildcards on both sides, sorted by HWID. It returns null before a load or when the
            // query fails.
            string strClassMethod = "GetSoftPaqsFromHardwareId()";
            System.Data.DataRow[] rows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    string strWhere = string.Format("HWID like '%{0:s}%'", strHWID);
                    rows = m_dsProducts.Tables["HW"].Select(strWhere, "HWID ASC");
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (rows);
        }

        public System.Data.DataRow[] GetHardwareIdsForSoftPaq(string strSoftPaqId)
        {
            // Lists the HW rows linked to one SoftPaq by exact match on the SP column, sorted by
            // SP. It returns null before a load or when the query fails.
            string strClassMethod = "GetHardwareIdsForSoftPaq()";
            System.Data.DataRow[] rows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    string strWhere = string.Format("SP = '{0:s}'", strSoftPaqId);
                    rows = m_dsProducts.Tables["HW"].Select(strWhere, "SP ASC");
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (rows);
        }

        #endregion
    }
}
