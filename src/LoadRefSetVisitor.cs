/*
 * Expands references in a node tree. For each Reference met during a walk, its child records are
 * swapped for the full records of the referenced set, which is read once per set name and kept in
 * a per-visitor cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BL.Constructor.Interface;
using Pritatro.CommonCPS.Server.EntityModel;
using Pritatro.CommonCPS.Server.CommonDBConstants;
namespace DB.DataAdapter
{
    public class LoadRefSetVisitor : DBNodeVisitor
    {
        private PACType curPac;

        /// <summary>
        /// Maps each set name to that set's records keyed by UUID, and lasts as long as the
        /// visitor.
        /// </summary>
        private Dictionary<string, Dictionary<string, DBNode>> cache = new Dictionary<string, Dictionary<string, DBNode>>();

        public LoadRefSetVisitor(PACType pacType)
        {
            curPac = pacType;
        }

        public override object VisitReference(DBNode node, object context)
        {
            // Every child must be a Record, or reading its UUID throws.
            FindRefRecord(node, (node as Reference).RefSetName, node.ChildNodesList.Select(r => (r as Record).UUID).ToList());
            return null;
        }

        private void FindRefRecord(DBNode node, string refSetName, List<string> lstUUID)
        {
            if (!cache.Keys.Contains(refSetName))
            {
                // The set is read without recursion, so references inside these records stay
                // unexpanded. Calling Instance also resets DataAccessService's static provider.
                DBNode refSet = DataAccessService.Instance(curPac).RetriveOneSet(refSetName, false);
                Dictionary<string, DBNode> recordCache = new Dictionary<string, DBNode>();
                foreach (Record r in refSet.ChildNodesList)
                {
                    // Records with an empty UUID are skipped, and a repeated UUID makes Add throw.
                    if(!string.IsNullOrEmpty(r.UUID))
                        recordCache.Add(r.UUID, r);
                }
                cache.Add(refSetName, recordCache);
            }

            node.ChildNodesList.Clear();

            // Children are rebuilt in the original UUID order and unknown UUIDs are dropped.
            // Cached records are shared by every reference that points at them.
            foreach (var uuid in lstUUID)
            {
                if (cache[refSetName].ContainsKey(uuid))
                {
                    node.ChildNodesList.Add(cache[refSetName][uuid]);
                }            
            }
        }
    }
}
