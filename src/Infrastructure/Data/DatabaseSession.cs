/*
 * Opens one NHibernate session and starts a transaction on it in the constructor, so each instance
 * pairs one session with one transaction for its whole life. Callers commit or roll back
 * explicitly, and the repository classes take an instance in their constructors. Dispose rolls
 * back a transaction that is still active, disposes it, then disposes the session.
 */
#region using directives

using System;
using IncuBird.Infrastructure.NHibernate.Helpers;
using NHibernate;

#endregion

namespace IncuBird.Infrastructure.Data {
  public class DatabaseSession : IDisposable {
    private readonly ISession hibernateSession;
    private readonly ITransaction hibernateTransaction;

    public ISession HibernateSession {
      get { return hibernateSession; }
    }

    public DatabaseSession() {
      hibernateSession = NHibernateHelper.OpenSession();
      try {
        hibernateTransaction = hibernateSession.BeginTransaction();
      }
      catch (Exception) {
        hibernateSession.Dispose();
        throw;
      }
    }

    public void Commit() {
      hibernateTransaction.Commit();
    }

    public void Rollback() {
      hibernateTransaction.Rollback();
    }

    public bool IsTransactionActive {
      get { return hibernateTransaction.IsActive; }
    }

    private void CleanupTransaction() {
      if (hibernateTransaction == null)
        return;

      try {
        // Only a transaction still active is rolled back; one already committed or rolled back is
        // just disposed.
        if (hibernateTransaction.IsActive)
          try {
            hibernateTransaction.Rollback();
          }
          catch (Exception) {
            throw;
          }
      }
      finally {
        hibernateTransaction.Dispose();
      }
    }

    private void CleanupSession() {
      if (hibernateSession != null)
        hibernateSession.Dispose();
    }

    public void Dispose() {
      // The transaction is cleaned up before the session, and the finally makes sure the session
      // is disposed even if the rollback throws.
      try {
        CleanupTransaction();
      }
      finally {
        CleanupSession();
      }
    }
  }
}
