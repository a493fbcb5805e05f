using System.Collections.Generic;
using BL.Constructor.Interface;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// A node of a set's tree: the set itself, its records, and their fields and references.
    /// </summary>
    public class DBNode
    {
        public string Name { get; set; }
        public List<DBNode> ChildNodesList { get; } = new List<DBNode>();

        /// <summary>
        /// Visits the children before the node itself, so a visitor may replace a node's children.
        /// </summary>
        public void AcceptInternal(DBNodeVisitor visitor, object context = null)
        {
            foreach (var child in ChildNodesList)
            {
                child.AcceptInternal(visitor, context);
            }
            Accept(visitor, context);
        }

        public virtual object Accept(DBNodeVisitor visitor, object context)
        {
            return null;
        }
    }

    public class Record : DBNode
    {
        public string UUID { get; set; }

        public override object Accept(DBNodeVisitor visitor, object context)
        {
            return visitor.VisitRecord(this, context);
        }
    }

    public class Field : DBNode
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// Points into the set RefSetName; its children are records that hold only the UUIDs it points at.
    /// </summary>
    public class Reference : DBNode
    {
        public string RefSetName { get; set; }

        public override object Accept(DBNodeVisitor visitor, object context)
        {
            return visitor.VisitReference(this, context);
        }
    }

    public class DBUpdate
    {
        public string SetName { get; set; }
        public string UUID { get; set; }
        public string FieldName { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Puts a record under another parent record; a null ParentUUID takes it from its parent.
    /// </summary>
    public class RelationshipMap
    {
        public string SetName { get; set; }
        public string UUID { get; set; }
        public string ParentUUID { get; set; }
    }

    public class RecordSummary
    {
        public string SetName { get; set; }
        public string UUID { get; set; }
        public string Name { get; set; }
    }

    public class SetSummary : RecordSummary
    {
    }

    public class ConfigurationSummary : RecordSummary
    {
    }
}
