/*
 * Provides a single front end over a pluggable data provider. Instance picks the provider for a
 * PACType. The read methods forward to it and, when asked, walk the returned tree with
 * LoadRefSetVisitor so that reference children become the full referenced records. Writes,
 * deletes, structure and summary calls pass straight through. GetConfigurationFieldesValue chains
 * reads to follow slash-separated set paths down from one configuration record. The provider and
 * PACType sit in static fields, so every instance uses whatever the latest Instance call set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Pritatro.CommonCPS.Server.EntityModel;
using DB.Interface;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using BL.Utility;
using BL.Constructor.Interface;
using System.Reflection;
using System.Configuration;

namespace DB.DataAdapter
{
    public class DataAccessService : IDataAccessService
    {
        static DataAccessService()
        { }

        /// <summary>
        /// These are shared by all instances and replaced on each Instance call, including the
        /// calls LoadRefSetVisitor makes while expanding references.
        /// </summary>
        private static IDataProvider DBService;
        private static PACType curPac;

        /// <summary>
        /// Call this before any instance method, because those methods use DBService and this is
        /// the only place that assigns it. Each call builds a new provider through CreateLowDAL.
        /// </summary>
        public static IDataAccessService Instance(PACType pacType)
        {
            curPac = pacType;
            DBService = DataAccessServiceCreator.CreateLowDAL(pacType);
            return new DataAccessService();
        }
        #region IDataAccessService Members

        public DBNode RetriveOneSet(string setName, bool isRecursion)
        {
            // A null or empty set name returns null without calling the provider.
            DBNode node = null;
            if (!String.IsNullOrEmpty(setName))
            {
                node = DBService.RetriveRecords(setName, GlobalConst.GetUiType(setName), false);
                if (isRecursion)
                {
                    // The visitor caches every referenced set it loads, so the using block limits
                    // that cache to this one expansion and disposes the visitor even if the walk
                    // throws.
                    using (LoadRefSetVisitor loadRefVisitor = new LoadRefSetVisitor(curPac))
                    {
                        node.AcceptInternal(loadRefVisitor);
                    }
                }
            }
            return node;
        }

        public DBNode RetrieveRecordsFromOneSet(string setName, string parentSetName, string parentSetUuid, bool isRecursion)
        {
            string uiType = GlobalConst.GetUiType(setName);
            DBNode node = DBService.RetrieveRecordsFromOneSet(setName, parentSetName, parentSetUuid, uiType);
            if (isRecursion)
            {
                using (LoadRefSetVisitor loadRefVisitor = new LoadRefSetVisitor(curPac))
                {
                    node.AcceptInternal(loadRefVisitor);
                }
            }
            return node;
        }

        public DBNode RetriveOneSetRecords(string setName, List<string> uuids, bool isRecursion)
        {
            // This works like RetriveOneSet, but the provider also gets the UUIDs to fetch, and an
            // empty set name again yields null.
            DBNode node = null;
            if (!String.IsNullOrEmpty(setName))
            {
                node = DBService.RetriveRecords(setName, uuids, GlobalConst.GetUiType(setName), false);
                if (isRecursion)
                {
                    using (LoadRefSetVisitor loadRefVisitor = new LoadRefSetVisitor(curPac))
                    {
                        node.AcceptInternal(loadRefVisitor);
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// These members add no checks of their own around the provider call.
        /// </summary>
        public void ModifyRecords(List<DBUpdate> modifiedRecord, List<RelationshipMap> relationshipChanges)
        {
            DBService.ModifyRecords(modifiedRecord, relationshipChanges);
        }
        public void AddRecords(List<DBNode> nodes, string setName,string uiType)
        {
            DBService.AddRecords(nodes, setName, uiType);
        }

        public void DeleteRecords(List<RecordSummary> records)
        {
            DBService.DeleteRecords(records);
        }

        public DBNode RetrieveStructure(String setName)
        {
            return DBService.RetriveRecordStructure(setName, GlobalConst.GetUiType(setName));
        }

        public List<ConfigurationSummary> RetreiveConfigsList()
        {
            return DBService.RetreiveConfigNameList();
        }

        public List<SetSummary> GetRecordUuidsFormSetPool(string setName)
        {
            return DBService.GetSummaryFormSetPool(setName);
        }

        public List<SetSummary> RetrieveRecordsSummaryFromOneSet(string setName, string parentSetname, string recordUuid)
        {
            return DBService.GetSummaryFormSetBySlaveUuid(setName, parentSetname, recordUuid);
        }

        /// <summary>
        /// For example, key "A/B" with fields ["x","y"] reads set A under configUUID and takes its
        /// first record's UUID u1, then reads B under u1 for u2, then loads record u2 of B and
        /// returns the values of its x and y Field children.
        /// </summary>
        public Dictionary<string, object> GetConfigurationFieldesValue(Dictionary<string, List<string>> virtualFields, string configUUID)
        {
            var result = new Dictionary<string, object>();
            var configLst = new List<string>() { configUUID };
            var configNode = RetriveOneSetRecords("Configs", configLst, false);

            foreach (var keyFields in virtualFields)
            {
                // Each path starts under the configuration.
                var curUpUuid = configUUID;
                // Empty parts, from a leading, trailing or doubled slash, are dropped.
                var currentHireachy = keyFields.Key.Split('/', StringSplitOptions.RemoveEmptyEntries);
                foreach (string setName in currentHireachy)
                {
                    if (setName != "/")
                    {
                        // Only the first record under the current parent is followed, and an empty
                        // result makes the index throw.
                        var records = RetrieveRecordsFromOneSet(setName, keyFields.Key, curUpUuid, false);
                        curUpUuid = (records.ChildNodesList[0] as Record).UUID;
                    }
                }
                // A key with no set names leaves the array empty, so this index throws. Otherwise
                // it loads the last set's record by the UUID the walk ended on, to read its
                // fields.
                var lastSet = RetriveOneSetRecords(currentHireachy[currentHireachy.Length - 1], new List<string>() { curUpUuid }, false);
                foreach (var field in keyFields.Value)
                {
                    var fieldNode = lastSet.ChildNodesList[0].ChildNodesList.FirstOrDefault(t => (t is Field)
                        && ((t as Field).Name == field));
                    if (fieldNode == null)
                    {
                        // A missing field aborts the whole call, so no partial result is returned.
                        throw new Exception(string.Format("Field Not Found."));
                    }
                    // Requesting the same field name twice, even under different paths, makes Add
                    // throw.
                    result.Add(field, (fieldNode as Field).Value);
                }
            }

            return result;
        }
        #endregion
    }

    /// <summary>
    /// DataAccessServiceCreator class
    /// This class shall be used to choose the Service
    /// that has to be used
    /// </summary>
    internal class DataAccessServiceCreator
    {
        /// <summary>
        /// The defaults are the XML service type in DB.Service.dll. A DBServiceProvider config
        /// section overrides them and must then hold both Assembly and ServiceName, since a missing
        /// key makes ToString throw.
        /// </summary>
        public static IDataProvider CreateLowDAL(PACType pacType)
        {
            IDataProvider dataAccessService = null;
            try
            {
                String serviceAssemblyName = "DB.Service.dll";
                String serviceProvider = "DB.Service.XMLDBService";
                NameValueCollection section
               = ConfigurationManager.GetSection("DBServiceProvider") as NameValueCollection;

                if (section != null)
                {
                    serviceAssemblyName = section["Assembly"].ToString();
                    serviceProvider = section["ServiceName"].ToString();
                }

                if (serviceProvider == "DB.Service.XMLDBService")
                {
                    // The assembly is loaded from the folder of the running assembly and pacType
                    // is passed to the type's constructor. The as-cast gives null if the type does
                    // not implement IDataProvider.
                    dataAccessService = Activator.CreateInstance(
                                    Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), serviceAssemblyName)).GetType(serviceProvider), pacType) as IDataProvider;
                }
                else
                {
                    // Any other service name is used only for this check. The provider comes from
                    // DataServiceHandler, and neither pacType nor the assembly name is used.
                    dataAccessService = DB.Service.DataServiceHandler.Instance().GetDataProvider();

                }
            }
            catch (Exception)
            {
                throw;
            }

            return dataAccessService;
        }
    }
}
