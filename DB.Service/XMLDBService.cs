/*
 * Stores a PAC type's sets in one XML document through LINQ to XML. Reads find Set elements by
 * name, then their Record elements, and build DBNode trees with ToNode; AddRecords builds elements
 * from DBNode trees with ToElement, whose element names match ToNode's cases so added records read
 * back alike. All lookups by set, uuid or parent go through the Sets, Records, Children and
 * FindRecord helpers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DB.Interface;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;

namespace DB.Service
{
    /// <summary>
    /// Keeps one PAC type's database in the file &lt;pacType&gt;.xml beside this assembly: Set elements
    /// holding a Structure and Record elements, which hold Field and Reference elements. Every call
    /// loads the file; every change saves it.
    /// </summary>
    public class XMLDBService : IDataProvider
    {
        private string dbPath;

        public XMLDBService(PACType pacType)
        {
            // Concatenating the enum gives its member name, so PACType.Control yields Control.xml
            // in the directory of the assembly holding this class.
            dbPath = Path.Combine(Path.GetDirectoryName(typeof(XMLDBService).Assembly.Location), pacType + ".xml");
        }

        /// <summary>
        /// References are left as they are in the file, whatever isRecursion says; the adapter
        /// resolves them.
        /// </summary>
        public DBNode RetriveRecords(string setName, string uiType, bool isRecursion)
        {
            // Returns a node named after the set whose children are its records; an unknown set
            // name gives a node with no children, since Sets yields nothing.
            return SetNode(setName, Records(XDocument.Load(dbPath), setName));
        }

        public DBNode RetriveRecords(string setName, List<string> uuids, string uiType, bool isRecursion)
        {
            // Output keeps file order, not the order of uuids, and listed uuids with no record are
            // skipped.
            return SetNode(setName, Records(XDocument.Load(dbPath), setName).Where(r => uuids.Contains((string)r.Attribute("uuid"))));
        }

        /// <summary>
        /// UUIDs are unique in a file, so parentSetName is not needed.
        /// </summary>
        public DBNode RetrieveRecordsFromOneSet(string setName, string parentSetName, string parentSetUuid, string uiType)
        {
            // Matching is by string equality on the parent attribute, so a null parentSetUuid
            // selects the records that have none.
            return SetNode(setName, Children(XDocument.Load(dbPath), setName, parentSetUuid));
        }

        public void ModifyRecords(List<DBUpdate> modifiedRecord, List<RelationshipMap> relationshipChanges)
        {
            var db = XDocument.Load(dbPath);
            foreach (var update in modifiedRecord)
            {
                // First throws InvalidOperationException when the record or the field is missing;
                // the file is saved only after both loops, so such a failure leaves it unchanged.
                FindRecord(db, update.SetName, update.UUID).Elements("Field")
                    .First(f => (string)f.Attribute("name") == update.FieldName).Value = update.Value;
            }
            foreach (var map in relationshipChanges)
            {
                // A null ParentUUID removes the parent attribute, since SetAttributeValue deletes
                // an attribute given null.
                FindRecord(db, map.SetName, map.UUID).SetAttributeValue("parent", map.ParentUUID);
            }
            db.Save(dbPath);
        }

        public void AddRecords(List<DBNode> nodes, string setName, string uiType)
        {
            var db = XDocument.Load(dbPath);
            // Records go into the first Set of this name; a missing set is created with the given
            // uiType at the end of the root.
            var set = Sets(db, setName).FirstOrDefault();
            if (set == null)
            {
                set = new XElement("Set", new XAttribute("name", setName), new XAttribute("uiType", uiType));
                db.Root.Add(set);
            }
            set.Add(nodes.Select(ToElement));
            db.Save(dbPath);
        }

        public void DeleteRecords(List<RecordSummary> records)
        {
            var db = XDocument.Load(dbPath);
            foreach (var record in records)
            {
                // Removing the element also removes its fields and references; a missing UUID
                // throws before anything is saved.
                FindRecord(db, record.SetName, record.UUID).Remove();
            }
            db.Save(dbPath);
        }

        /// <summary>
        /// One record without UUID whose children are the set's fields and references.
        /// </summary>
        public DBNode RetriveRecordStructure(string setName, string uiType)
        {
            var structure = new Record();
            // Takes the children of every Structure element in sets of this name, e.g. Field
            // Address and Reference Peers for Devices.
            structure.ChildNodesList.AddRange(Sets(XDocument.Load(dbPath), setName).Elements("Structure").Elements().Select(ToNode));
            var node = new DBNode { Name = setName };
            node.ChildNodesList.Add(structure);
            return node;
        }

        public List<ConfigurationSummary> RetreiveConfigNameList()
        {
            return Summaries<ConfigurationSummary>("Configs", Records(XDocument.Load(dbPath), "Configs"));
        }

        public List<SetSummary> GetSummaryFormSetPool(string setName)
        {
            return Summaries<SetSummary>(setName, Records(XDocument.Load(dbPath), setName));
        }

        public List<SetSummary> GetSummaryFormSetBySlaveUuid(string setName, string parentSetname, string recordUuid)
        {
            // Same parent match as RetrieveRecordsFromOneSet, but only uuid and name are read.
            return Summaries<SetSummary>(setName, Children(XDocument.Load(dbPath), setName, recordUuid));
        }

        private static IEnumerable<XElement> Sets(XDocument db, string setName)
        {
            // A Set without a name attribute casts to null, so it only matches a null setName.
            return db.Root.Elements("Set").Where(s => (string)s.Attribute("name") == setName);
        }

        private static IEnumerable<XElement> Records(XDocument db, string setName)
        {
            return Sets(db, setName).Elements("Record");
        }

        private static IEnumerable<XElement> Children(XDocument db, string setName, string parentUuid)
        {
            return Records(db, setName).Where(r => (string)r.Attribute("parent") == parentUuid);
        }

        private static XElement FindRecord(XDocument db, string setName, string uuid)
        {
            // Throws InvalidOperationException when no record matches, so ModifyRecords and
            // DeleteRecords stop before saving.
            return Records(db, setName).First(r => (string)r.Attribute("uuid") == uuid);
        }

        private static DBNode SetNode(string setName, IEnumerable<XElement> records)
        {
            var node = new DBNode { Name = setName };
            node.ChildNodesList.AddRange(records.Select(ToNode));
            return node;
        }

        private static List<T> Summaries<T>(string setName, IEnumerable<XElement> records) where T : RecordSummary, new()
        {
            // A missing uuid or name attribute gives a null member, because casting a null
            // XAttribute to string yields null.
            return records.Select(r => new T { SetName = setName, UUID = (string)r.Attribute("uuid"), Name = (string)r.Attribute("name") }).ToList();
        }

        private static DBNode ToNode(XElement element)
        {
            DBNode node;
            // Every element other than Record and Field becomes a Reference.
            switch (element.Name.LocalName)
            {
                case "Record":
                    node = new Record { UUID = (string)element.Attribute("uuid") };
                    break;
                case "Field":
                    // The field's value is its text, e.g. "10" for the Address of d1.
                    node = new Field { Value = element.Value };
                    break;
                default:
                    node = new Reference { RefSetName = (string)element.Attribute("set") };
                    break;
            }
            node.Name = (string)element.Attribute("name");
            // Recursing also reads nested records under a Reference; those carry only a uuid, so
            // their Name is null.
            node.ChildNodesList.AddRange(element.Elements().Select(ToNode));
            return node;
        }

        /// <summary>
        /// The element is named after the node's class; attributes whose value is null are left out.
        /// </summary>
        private static XElement ToElement(DBNode node)
        {
            // Only a Field passes its Value as content; for other nodes the null is ignored by
            // XElement. A plain DBNode would be written as a DBNode element and read back as a
            // Reference.
            var element = new XElement(node.GetType().Name, (node as Field)?.Value, node.ChildNodesList.Select(ToElement));
            element.SetAttributeValue("uuid", (node as Record)?.UUID);
            element.SetAttributeValue("name", node.Name);
            element.SetAttributeValue("set", (node as Reference)?.RefSetName);
            return element;
        }
    }

    /// <summary>
    /// Holds the provider used when the DBServiceProvider section names another service than the
    /// XML one; that path takes no PAC type, so it is the Protection database.
    /// </summary>
    public class DataServiceHandler
    {
        /// <summary>
        /// Created once with the class; every Instance call returns this object.
        /// </summary>
        private static DataServiceHandler handler = new DataServiceHandler();
        private IDataProvider provider = new XMLDBService(PACType.Protection);

        public static DataServiceHandler Instance()
        {
            return handler;
        }

        public IDataProvider GetDataProvider()
        {
            return provider;
        }
    }
}
