/*
 * Walks a catalog from its folder down to single SoftPaqs and prints each level with a deeper
 * indent, returning 1 when the catalog file cannot be read and 0 otherwise. The catalog file is
 * chosen and read first. Each model's detail file is then loaded on demand, and its cache index,
 * not its Id, keys every OS, language and SoftPaq lookup beneath it. Diagnostics go to the log
 * file rather than the console.
 */
using System;
using System.Data;
using IXVEVO.Libraries.SDMCatalog;
using IXVEVO.Libraries.TextLog;

namespace CatalogExample
{
    /// <summary>
    /// Loads a split catalog and prints its versions, its product tree and, for each model, the
    /// latest SoftPaqs under each operating system and language.
    /// Usage: CatalogExample [app data folder] (default: examples/SampleCatalog)
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string strAppDataDirectory = (args.Length > 0) ? args[0] : System.IO.Path.Combine("examples", "SampleCatalog");
            // The log is appended to and never truncated, so it grows across runs.
            string strLogFilename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "CatalogExample.log");
            Console.WriteLine("Log file: {0:s}", strLogFilename);

            LogClass logClass = new LogClass(strLogFilename);
            CatalogClass catalogClass = new CatalogClass(strAppDataDirectory, logClass);

            // The file choice has to be settled before the read, because ReadCatalogFromFile loads
            // whatever CatalogFilename names at that moment.
            catalogClass.AdjustForSplitCatalog("");
            catalogClass.GetCatalogVersions();
            if (!catalogClass.ReadCatalogFromFile())
            {
                Console.WriteLine("Could not read the catalog [{0:s}]", catalogClass.CatalogFilename);
                return 1;
            }

            Console.WriteLine("Catalog version {0:s}, schema version {1:s}, released {2:yyyy-MM-dd}",
                catalogClass.CatalogVersion, catalogClass.SchemaVersion, catalogClass.DateReleased);

            foreach (DataRow drLine in catalogClass.GetProductLineRows())
            {
                Console.WriteLine("{0}", drLine["Name"]);
                foreach (DataRow drFamily in catalogClass.GetProductFamilyRowsUnderProductLine(drLine["ProductLine_Id"].ToString()))
                {
                    Console.WriteLine("  {0}", drFamily["Name"]);
                    foreach (DataRow drModel in catalogClass.GetProductModelRowsUnderProductFamily(drFamily["ProductFamily_Id"].ToString()))
                    {
                        string strModelId = drModel["Id"].ToString();
                        Console.WriteLine("    {0} ({1:s})", drModel["Name"], strModelId);
                        // Without a detail file the model has no cache index, so its subtree is
                        // skipped rather than queried with -1.
                        if (!catalogClass.LoadModelDetailDatabase(strModelId))
                        {
                            Console.WriteLine("      no model details");
                            continue;
                        }

                        // The index is the model's position in the detail cache, in the order
                        // models were first loaded.
                        int iIndex = catalogClass.GetIndexFromModelId(strModelId);
                        foreach (DataRow drOS in catalogClass.GetOSRowsUnderProductModel(iIndex))
                        {
                            Console.WriteLine("      {0:s}", catalogClass.GetOperatingSystemName(drOS["Id"].ToString()));
                            // OS_Id links this OS row to its Lang rows, while Id is the catalog's
                            // own OS number used for the name above.
                            foreach (DataRow drLang in catalogClass.GetLangRowsUnderOS(iIndex, drOS["OS_Id"].ToString()))
                            {
                                Console.WriteLine("        {0:s}", catalogClass.GetLanguageName(drLang["Id"].ToString()));
                                // Passing true keeps only the latest SoftPaqs; in the sample data
                                // this drops sp90001.
                                foreach (DataRow drSP in catalogClass.GetSPRowsUnderLang(iIndex, drLang["Lang_Id"].ToString(), true))
                                {
                                    string strName, strVersion, strPurpose, strCategory, strSupportedOS, strSupportedLanguages, strUrl;
                                    long lSize;
                                    DateTime dtDateReleased;
                                    bool bSSMCompliant, bDPBCompliant;
                                    // Of the eleven outputs only name, version, size and URL are
                                    // printed.
                                    catalogClass.GetSoftPaqRecordFromId(drSP["Id"].ToString(), out strName, out strVersion, out strPurpose, out strCategory,
                                        out lSize, out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant, out bDPBCompliant, out strUrl);
                                    Console.WriteLine("          {0}  {1:s} {2:s}  {3} bytes  {4:s}", drSP["Id"], strName, strVersion, lSize, strUrl);
                                }
                            }
                        }
                    }
                }
            }

            return 0;
        }
    }
}
