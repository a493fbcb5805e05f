/*
 * Base for visitors over DBNode trees: Record and Reference nodes call the matching Visit method,
 * and each default does nothing and returns null.
 */
using System;
using Pritatro.CommonCPS.Server.EntityModel;

namespace BL.Constructor.Interface
{
    public abstract class DBNodeVisitor : IDisposable
    {
        public virtual object VisitRecord(DBNode node, object context)
        {
            return null;
        }

        public virtual object VisitReference(DBNode node, object context)
        {
            return null;
        }

        public virtual void Dispose()
        {
        }
    }
}
