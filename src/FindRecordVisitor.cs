/*
 * Gathers in lstDBNodes each Record reached during a walk whose UUID is in the given list.
 */
using System.Collections.Generic;
using BL.Constructor.Interface;
using Pritatro.CommonCPS.Server.EntityModel;
using Pritatro.CommonCPS.Server.CommonDBConstants;
namespace DB.DataAdapter
{
    public class FindRecordVisitor : DBNodeVisitor
    {
        public string _setName;
        public IList<string> _lstUUID;

        public List<DBNode> lstDBNodes = new List<DBNode>();

        public FindRecordVisitor(string setName, IList<string> lstUUID)
        {
            _setName = setName;
            _lstUUID = lstUUID;
        }

        public override object VisitRecord(DBNode node, object context)
        {
            if (node is Record)
            {
                // A UUID listed twice adds the same node twice. Results pile up across walks
                // because this class never clears lstDBNodes.
                foreach (var u in _lstUUID)
                {
                    if ((node as Record).UUID == u)
                    {
                        lstDBNodes.Add(node);
                    }
                }
            }
            return null;
        }

    }
}
