/*
 * xUnit tests for DataAccessService and FindRecordVisitor against a small Control database. Each
 * test calls Open, which rewrites Control.xml beside the test assembly, so changes saved by one
 * test do not reach the next; the helpers Names and Value read record names and field values from
 * the returned trees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DB.DataAdapter;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;
using Xunit;
using Record = Pritatro.CommonCPS.Server.EntityModel.Record;

namespace DB.DataAdapter.Tests
{
    /// <summary>
    /// One class, so the tests run in order: the provider behind DataAccessService is static.
    /// </summary>
    public class DataAccessServiceTests
    {
        /// <summary>
        /// Configs c1 North and c2 South; devices d1 Relay under c1 with Address 10 and Peers
        /// pointing at d2 and at gone, a uuid with no record, and d2 Meter under c2 with Address
        /// 20; port p1 under d1 with Speed 9600.
        /// </summary>
        private const string Db = "<DB><Set name='Configs' uiType='Config'><Record uuid='c1' name='North'/><Record uuid='c2' name='South'/></Set>"
            + "<Set name='Devices' uiType='Set'><Structure><Field name='Address'/><Reference name='Peers' set='Devices'/></Structure>"
            + "<Record uuid='d1' name='Relay' parent='c1'><Field name='Address'>10</Field><Reference name='Peers' set='Devices'><Record uuid='d2'/><Record uuid='gone'/></Reference></Record>"
            + "<Record uuid='d2' name='Meter' parent='c2'><Field name='Address'>20</Field></Record></Set>"
            + "<Set name='Ports' uiType='Set'><Record uuid='p1' name='Com' parent='d1'><Field name='Speed'>9600</Field></Record></Set></DB>";

        private static IDataAccessService Open()
        {
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Control.xml"), Db);
            // PACType.Control maps to the Control.xml file just written.
            return DataAccessService.Instance(PACType.Control);
        }

        private static string Names(DBNode set)
        {
            return string.Join(",", set.ChildNodesList.Select(r => r.Name));
        }

        private static string Value(DBNode record, string field)
        {
            // First throws when no field has that name, which fails the test.
            return record.ChildNodesList.OfType<Field>().First(f => f.Name == field).Value;
        }

        [Fact]
        public void RetriveOneSetReadsTheSetsRecords()
        {
            var set = Open().RetriveOneSet("Devices", false);
            Assert.Equal("Relay,Meter", Names(set));
            Assert.Equal("10", Value(set.ChildNodesList[0], "Address"));
            // d1's second child is Peers; without recursion its first child is the bare d2 record
            // as stored.
            Assert.Equal("d2", (set.ChildNodesList[0].ChildNodesList[1].ChildNodesList[0] as Record).UUID);
        }

        [Fact]
        public void RetriveOneSetWithRecursionResolvesReferences()
        {
            var service = Open();
            var peers = service.RetriveOneSet("Devices", true).ChildNodesList[0].ChildNodesList[1];
            // The test expects the unresolvable gone entry to be dropped, leaving Meter with its
            // full fields.
            Assert.Equal("Meter", Names(peers));
            Assert.Equal("20", Value(peers.ChildNodesList[0], "Address"));
            // Null and empty set names are expected to give null, not an empty node.
            Assert.Null(service.RetriveOneSet(null, true));
            Assert.Null(service.RetriveOneSet("", true));
        }

        [Fact]
        public void RetriveOneSetRecordsKeepsTheListedUuids()
        {
            Assert.Equal("Meter", Names(Open().RetriveOneSetRecords("Devices", new List<string> { "d2" }, false)));
        }

        [Fact]
        public void RetrieveRecordsFromOneSetKeepsTheParentsRecords()
        {
            // Only d2 has parent c2.
            Assert.Equal("Meter", Names(Open().RetrieveRecordsFromOneSet("Devices", "Configs", "c2", false)));
        }

        [Fact]
        public void RetrieveStructureGivesOneRecordOfTheSetsFields()
        {
            // Single fails unless the structure node holds exactly one child.
            var structure = Open().RetrieveStructure("Devices").ChildNodesList.Single() as Record;
            Assert.Null(structure.UUID);
            Assert.Equal("Address,Peers", Names(structure));
            Assert.Equal("Devices", (structure.ChildNodesList[1] as Reference).RefSetName);
        }

        [Fact]
        public void AddRecordsCreatesTheSetAndIsReadBack()
        {
            var service = Open();
            var line = new Record { UUID = "l1", Name = "Feeder" };
            line.ChildNodesList.Add(new Field { Name = "Length", Value = "5" });
            // Lines is not in the file, so its Set element is created before the record is
            // appended.
            service.AddRecords(new List<DBNode> { line }, "Lines", "Set");
            var lines = service.RetriveOneSet("Lines", false);
            Assert.Equal("Feeder", Names(lines));
            Assert.Equal("5", Value(lines.ChildNodesList[0], "Length"));
        }

        [Fact]
        public void ModifyRecordsSetsAFieldAndAParent()
        {
            var service = Open();
            service.ModifyRecords(new List<DBUpdate> { new DBUpdate { SetName = "Devices", UUID = "d1", FieldName = "Address", Value = "11" } },
                new List<RelationshipMap> { new RelationshipMap { SetName = "Devices", UUID = "d2", ParentUUID = "c1" } });
            var underNorth = service.RetrieveRecordsFromOneSet("Devices", "Configs", "c1", false);
            // With d2 moved to c1 both devices are under c1, in file order.
            Assert.Equal("Relay,Meter", Names(underNorth));
            Assert.Equal("11", Value(underNorth.ChildNodesList[0], "Address"));
        }

        [Fact]
        public void DeleteRecordsRemovesTheRecord()
        {
            var service = Open();
            service.DeleteRecords(new List<RecordSummary> { new RecordSummary { SetName = "Devices", UUID = "d1" } });
            // Deleting d1 leaves d2; the Peers reference inside d1 goes with it.
            Assert.Equal("Meter", Names(service.RetriveOneSet("Devices", false)));
        }

        [Fact]
        public void RetreiveConfigsListSummarisesTheConfigs()
        {
            // Summaries keep file order and carry the set name Configs.
            Assert.Equal(new[] { "Configs c1 North", "Configs c2 South" },
                Open().RetreiveConfigsList().Select(c => c.SetName + " " + c.UUID + " " + c.Name));
        }

        [Fact]
        public void GetRecordUuidsFormSetPoolSummarisesTheSet()
        {
            Assert.Equal(new[] { "d1", "d2" }, Open().GetRecordUuidsFormSetPool("Devices").Select(s => s.UUID));
        }

        [Fact]
        public void RetrieveRecordsSummaryFromOneSetSummarisesTheParentsRecords()
        {
            // p1 is the only Ports record whose parent is d1.
            Assert.Equal(new[] { "p1" }, Open().RetrieveRecordsSummaryFromOneSet("Ports", "Devices", "d1").Select(s => s.UUID));
        }

        [Fact]
        public void GetConfigurationFieldesValueFollowsThePath()
        {
            var service = Open();
            // Each key is a slash-separated path of sets from the config down: Devices/Ports is
            // expected to lead from c1 through d1 to p1, giving Speed 9600, and Devices to d1's
            // Address 10.
            var path = new Dictionary<string, List<string>> { { "Devices/Ports", new List<string> { "Speed" } }, { "Devices", new List<string> { "Address" } } };
            var values = service.GetConfigurationFieldesValue(path, "c1");
            Assert.Equal("9600", values["Speed"]);
            Assert.Equal("10", values["Address"]);
            // Parity exists on no port, so the lookup must throw exactly Exception, as
            // Assert.Throws does not accept subclasses.
            path["Devices/Ports"].Add("Parity");
            Assert.Throws<Exception>(() => service.GetConfigurationFieldesValue(path, "c1"));
        }

        [Fact]
        public void FindRecordVisitorCollectsTheListedRecords()
        {
            // AcceptInternal visits the nested d2 and gone records under Peers as well, but only
            // d1 is expected in lstDBNodes.
            var visitor = new FindRecordVisitor("Devices", new List<string> { "d1" });
            Open().RetriveOneSet("Devices", false).AcceptInternal(visitor);
            Assert.Equal("Relay", visitor.lstDBNodes.Single().Name);
        }
    }
}
