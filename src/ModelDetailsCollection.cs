using System;
using System.Collections.Generic;
using System.Data;

namespace IXVEVO.Libraries.SDMCatalog
{
    /// <summary>
    /// Caches the detail files of a split catalog, one DataSet per product model. A model is read
    /// from its "[model Id].xml" file once by AddModelId and then found by its index.
    /// </summary>
    public class ModelDetailsCollection
    {
        #region Class Attributes
        private TextLog.LogClass m_logClass = null;
        private List<string> m_lstModelIds = new List<string>();
        private List<DataSet> m_lstModelDetails = new List<DataSet>();
        #endregion

        #region Constructor
        public ModelDetailsCollection(TextLog.LogClass logClass)
        {
            m_logClass = logClass;
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// Returns the index of a cached model, or -1 when it has not been added.
        /// </summary>
        public int GetIndexFromModelId(string strProductModelId)
        {
            string strClassMethod = "GetIndexFromModelId()";
            int iIndex = -1;

            try
            {
                iIndex = m_lstModelIds.IndexOf(strProductModelId);
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (iIndex);
        }

        /// <summary>
        /// Reads the model's detail file from strAppDirectory and adds it to the collection.
        /// </summary>
        /// <returns>false when the file is missing or unreadable</returns>
        public bool AddModelId(string strAppDirectory, string strProductModelId)
        {
            string strClassMethod = "AddModelId()";
            bool bResult = false;
            m_logClass.LogRoutineIn(strClassMethod);

            try
            {
                string strModelFilename = System.IO.Path.Combine(strAppDirectory, string.Format("{0:s}.xml", strProductModelId));
                if (System.IO.File.Exists(strModelFilename))
                {
                    m_logClass.LogStatus(string.Format("Loading model detail file: [{0:s}]", strModelFilename));
                    DataSet dsModelDetails = new DataSet();
                    dsModelDetails.ReadXml(strModelFilename);

                    m_lstModelIds.Add(strProductModelId);
                    m_lstModelDetails.Add(dsModelDetails);
                    bResult = true;
                }
                else
                {
                    m_logClass.LogError(string.Format("Model detail file: [{0:s}] does not exist", strModelFilename));
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            m_logClass.LogRoutineOut(strClassMethod);
            return (bResult);
        }

        public System.Data.DataRow[] GetOSRowsUnderProductModel(int iCollectionIndex)
        {
            string strClassMethod = "GetOSRowsUnderProductModel()";
            System.Data.DataRow[] drc = null;

            try
            {
                // A detail file holds a single model, so all of its OS rows belong to it.
                drc = m_lstModelDetails[iCollectionIndex].Tables["OS"].Select("", "Id ASC");
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        public System.Data.DataRow[] GetLangRowsUnderOS(int iCollectionIndex, string strOS_Id)
        {
            string strClassMethod = "GetLangRowsUnderOS()";
            System.Data.DataRow[] drc = null;

            try
            {
                drc = m_lstModelDetails[iCollectionIndex].Tables["Lang"].Select(string.Format("OS_Id = '{0:s}'", strOS_Id), "Id ASC");
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        public System.Data.DataRow[] GetSPRowsUnderLang(int iCollectionIndex, string strLang_Id, bool bShowLatestSoftPaqs)
        {
            string strClassMethod = "GetSPRowsUnderLang()";
            System.Data.DataRow[] drc = null;

            try
            {
                // With bShowLatestSoftPaqs set, rows whose S column is '1' are left out.
                string strFilter = string.Format("Lang_Id = '{0:s}'{1:s}", strLang_Id, bShowLatestSoftPaqs ? " AND S <> '1'" : "");
                drc = m_lstModelDetails[iCollectionIndex].Tables["SP"].Select(strFilter, "Id ASC");
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (drc);
        }

        /// <summary>
        /// Returns the ShortName of the cached model with that Id, or "".
        /// </summary>
        public string GetShortNameFromModelId(int iModelId)
        {
            string strClassMethod = "GetShortNameFromModelId()";
            string strShortName = "";

            try
            {
                foreach (DataSet dsModelDetails in m_lstModelDetails)
                {
                    DataRow drModel = dsModelDetails.Tables["ProductModel"].Rows[0];
                    if (Convert.ToInt32(drModel["Id"]) == iModelId)
                    {
                        strShortName = drModel["ShortName"].ToString();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return strShortName;
        }

        /// <summary>
        /// Returns a view of the model's OS rows sorted on Id, or null when the model is not cached.
        /// </summary>
        public DataView GetOSDataViewForProductModelId(string strProductModelId)
        {
            string strClassMethod = "GetOSDataViewForProductModelId()";
            DataView dv = null;

            try
            {
                int iIndex = GetIndexFromModelId(strProductModelId);
                if (iIndex >= 0)
                {
                    dv = new DataView(m_lstModelDetails[iIndex].Tables["OS"], "", "Id", DataViewRowState.CurrentRows);
                }
                else
                {
                    m_logClass.LogError(string.Format("[{0:s}] - Model [{1:s}] has not been loaded", strClassMethod, strProductModelId));
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (dv);
        }

        /// <summary>
        /// Returns a view of the model's Lang rows under that OS_Id sorted on Id, or null when the
        /// model is not cached.
        /// </summary>
        public DataView GetLangDataViewForProductModelId(string strProductModelId, string strOSId)
        {
            string strClassMethod = "GetLangDataViewForProductModelId()";
            DataView dv = null;

            try
            {
                int iIndex = GetIndexFromModelId(strProductModelId);
                if (iIndex >= 0)
                {
                    dv = new DataView(m_lstModelDetails[iIndex].Tables["Lang"], string.Format("OS_Id = '{0:s}'", strOSId), "Id", DataViewRowState.CurrentRows);
                }
                else
                {
                    m_logClass.LogError(string.Format("[{0:s}] - Model [{1:s}] has not been loaded", strClassMethod, strProductModelId));
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strClassMethod, e.Message));
            }

            return (dv);
        }
        #endregion
    }
}
