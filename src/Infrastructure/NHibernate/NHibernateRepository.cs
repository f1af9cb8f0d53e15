/*
 * A generic repository that runs get, list, save, delete and update for entity type T against the
 * NHibernate session taken from the DatabaseSession.
 */
#region using directives

using System;
using System.Collections.Generic;
using IncuBird.Infrastructure.Base;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.Repositories;

#endregion

namespace IncuBird.Infrastructure.NHibernate {

  public class NHibernateRepository<T> : NHibernateBase, IRepository<T>
    where T : EntityBase {
    public NHibernateRepository(DatabaseSession session) : base(session) { }

    public T FindBy(
      Object key) {
      // Session.Get returns null when no row has the key, so callers must handle a null result.
      return Transact(delegate { return (T) Session.Get(typeof (T), key); });
    }

    public IList<T> FindAll() {
      return Session.CreateCriteria(typeof (T)).List<T>();
    }

    public void Add(
      T item) {
      Session.Save(item);
    }

    /// <summary>
    /// An explicit interface implementation, so Remove can be called only through an
    /// IRepository&lt;T&gt; reference.
    /// </summary>
    void IRepository<T>.Remove(
      T item) {
      Session.Delete(item);
    }

    public void Update(
      T item) {
      Session.Update(item);
    }
  }
}
