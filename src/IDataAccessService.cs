/*
 * Declares the data access operations that DataAccessService implements over a pluggable provider:
 * set and record reads, writes, deletes, structure and summary lookups, and configuration field
 * reads.
 */
using System.Collections.Generic;
using Pritatro.CommonCPS.Server.EntityModel;

namespace DB.DataAdapter
{
    public interface IDataAccessService
    {
        /// <summary>
        /// In the read methods, passing true for isRecursion makes the implementation replace
        /// reference children with the full referenced records.
        /// </summary>
        DBNode RetriveOneSetRecords(string setName, List<string> uuids, bool isRecursion);
        DBNode RetriveOneSet(string setName, bool isRecursion);
        DBNode RetrieveRecordsFromOneSet(string setName, string parentSetName, string parentSetUuid, bool isRecursion);
        void ModifyRecords(List<DBUpdate> modifiedRecord, List<RelationshipMap> relationshipChanges);
        void AddRecords(List<DBNode> nodes, string setName, string uiType);
        void DeleteRecords(List<RecordSummary> records);
        DBNode RetrieveStructure(string setName);
        Dictionary<string, object> GetConfigurationFieldesValue(Dictionary<string, List<string>> virtualFields, string configUUID);
        List<ConfigurationSummary> RetreiveConfigsList();
        List<SetSummary> GetRecordUuidsFormSetPool(string setName);
        List<SetSummary> RetrieveRecordsSummaryFromOneSet(string setName, string parentSetname, string recordUuid);
    }
}
