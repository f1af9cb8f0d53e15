/*
 * NHibernate listener that stamps audit fields on entities derived from EntityBase just before
 * they are inserted or updated. Each stamp is written twice: into the event's state array, which
 * holds the values NHibernate writes, and onto the entity object itself, so the in-memory instance
 * matches the stored row. Inserts set the created and modified date and user; updates set only the
 * modified pair. The async variants run the synchronous handlers and wrap their results in
 * completed tasks.
 */
using System;
using System.Threading;
using IncuBird.Infrastructure.Base;
using NHibernate.Event;
using NHibernate.Persister.Entity;

namespace IncuBird.Infrastructure.NHibernate
{
    public class AuditEventListener : IPreUpdateEventListener, IPreInsertEventListener
    {
        #region IPreInsertEventListener implementation

        public bool OnPreInsert(PreInsertEvent @event)
        {
            EntityBase audit = @event.Entity as EntityBase;
	        // Entities not derived from EntityBase pass through untouched.
	        if (audit == null) return false;
	        // One timestamp is reused, so the created and modified dates of a new row are
	        // identical.
	        DateTime date = DateTime.Now;
            // The user comes from the current thread principal, so the audit values depend on the
            // principal set for the calling thread.
            string user = Thread.CurrentPrincipal.Identity.Name;
            Set(@event.Persister, @event.State, "CreatedDate", date);
            Set(@event.Persister, @event.State, "ModifiedDate", date);
            Set(@event.Persister, @event.State, "CreatedBy", user);
            Set(@event.Persister, @event.State, "ModifiedBy", user);
            audit.CreatedDate = date;
            audit.CreatedBy = user;
            audit.ModifiedDate = date;
            audit.ModifiedBy = user;
            // Returning false lets the insert proceed; true would veto it.
            return false;
        }

        public System.Threading.Tasks.Task<bool> OnPreInsertAsync(PreInsertEvent @event, CancellationToken cancellationToken)
        {
            return System.Threading.Tasks.Task.FromResult(OnPreInsert(@event));
        }

        #endregion

        #region IPreUpdateEventListener implementation

        public bool OnPreUpdate(PreUpdateEvent @event)
        {
            EntityBase audit = @event.Entity as EntityBase;
	        if (audit == null) return false;
	        DateTime date = DateTime.Now;
            string user = Thread.CurrentPrincipal.Identity.Name;
            Set(@event.Persister, @event.State, "ModifiedDate", date);
            Set(@event.Persister, @event.State, "ModifiedBy", user);
            audit.ModifiedDate = date;
            audit.ModifiedBy = user;
            return false;
        }

        public System.Threading.Tasks.Task<bool> OnPreUpdateAsync(PreUpdateEvent @event, CancellationToken cancellationToken)
        {
            return System.Threading.Tasks.Task.FromResult(OnPreUpdate(@event));
        }

        #endregion

        private void Set(IEntityPersister persister, object[] state, string propertyName, object value)
        {
            // A property absent from the persister's mapping is skipped, so entities that don't
            // map an audit column still save.
            int idx = Array.IndexOf(persister.PropertyNames, propertyName);
            if (idx == -1) 
                return;
            state[idx] = value;
        }
    }
}
