/*
 * Base for repository classes that work through the NHibernate session held by a DatabaseSession.
 * Transact runs work inside the session's current transaction when one is active; otherwise it
 * opens a transaction, runs the work and commits it.
 */
using System;
using NHibernate;

namespace IncuBird.Infrastructure.NHibernate
{
    public abstract class NHibernateBase
    {
        protected ISession Session { get; set; }

        public NHibernateBase(IncuBird.Infrastructure.Data.DatabaseSession session)
        {
            Session = session.HibernateSession;
        }

        protected virtual TResult Transact<TResult>(Func<TResult> func)
        {
            if (!Session.Transaction.IsActive)
            {
                TResult result;

                using (ITransaction tx = Session.BeginTransaction())
                {
                    // If func throws here, Commit is not reached and the transaction is disposed
                    // uncommitted.
                    result = func();
                    tx.Commit();
                }

                return result;
            }

            // Inside an already active transaction nothing is committed here; the code that owns
            // that transaction commits it.
            return func();
        }

        protected virtual void Transact(Action action)
        {
            // The action overload reuses the generic one, returning a placeholder false that is
            // discarded.
            Transact(() =>
            {
                action();
                return false;
            });
        }
    }
}
