/*
 * Storage operations for one database of sets: reading a set's records whole, by UUID or by parent
 * record, reading a set's structure and record summaries, and adding, changing or deleting
 * records.
 */
using System.Collections.Generic;
using Pritatro.CommonCPS.Server.EntityModel;

namespace DB.Interface
{
    /// <summary>
    /// The store behind DataAccessService; uiType is "Config" for the set "Configs" and "Set" otherwise.
    /// </summary>
    public interface IDataProvider
    {
        DBNode RetriveRecords(string setName, string uiType, bool isRecursion);
        DBNode RetriveRecords(string setName, List<string> uuids, string uiType, bool isRecursion);
        /// <summary>
        /// parentSetUuid selects records whose parent is that record, e.g. the Ports records under
        /// device d1.
        /// </summary>
        DBNode RetrieveRecordsFromOneSet(string setName, string parentSetName, string parentSetUuid, string uiType);
        /// <summary>
        /// Field updates and parent changes arrive together in one call.
        /// </summary>
        void ModifyRecords(List<DBUpdate> modifiedRecord, List<RelationshipMap> relationshipChanges);
        void AddRecords(List<DBNode> nodes, string setName, string uiType);
        void DeleteRecords(List<RecordSummary> records);
        DBNode RetriveRecordStructure(string setName, string uiType);
        List<ConfigurationSummary> RetreiveConfigNameList();
        List<SetSummary> GetSummaryFormSetPool(string setName);
        List<SetSummary> GetSummaryFormSetBySlaveUuid(string setName, string parentSetname, string recordUuid);
    }
}
