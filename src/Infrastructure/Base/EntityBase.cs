/*
 * Abstract base for persisted entities, holding an object-typed Id that only derived classes can
 * set, plus audit fields for who created and modified the entity and when. Validate does nothing
 * here; derived entities override it, as SystemUser's is called before authentication.
 */
using System;

namespace IncuBird.Infrastructure.Base
{
    /// <summary>
    /// Base class for persisted entities, providing an Id and audit fields.
    /// </summary>
    public abstract class EntityBase
    {
        /// <summary>
        /// Typed as object so derived entities can use whatever key type they need; null until
        /// assigned.
        /// </summary>
        private object id;
        private string createdBy;
        private DateTime createdDate;
        private string modifiedBy;
        private DateTime modifiedDate;
        public virtual void Validate() { }

        public virtual object Id
        {
            get { return id; }
            protected set { id = value; }
        }

        /// <summary>
        /// Chains to the id constructor with null, so a new entity starts without an Id.
        /// </summary>
        protected EntityBase() : this(null)
        {
        }

        protected EntityBase(object id)
        {
            Id = id;
        }

        public virtual string CreatedBy
        {
            get { return createdBy; }
            set { createdBy = value; }
        }

        public virtual DateTime CreatedDate
        {
            get { return createdDate; }
            set { createdDate = value; }
        }

        public virtual string ModifiedBy
        {
            get { return modifiedBy; }
            set { modifiedBy = value; }
        }

        public virtual DateTime ModifiedDate
        {
            get { return modifiedDate; }
            set { modifiedDate = value; }
        }
    }
}
