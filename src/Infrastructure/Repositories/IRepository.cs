/*
 * Declares the operations every repository offers for any EntityBase type: find one by key, find
 * all, add, remove and update.
 */
using System.Collections.Generic;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Infrastructure.Repositories
{
    public interface IRepository<T> where T : EntityBase
    {
        T FindBy(object key);
        IList<T> FindAll();
        void Add(T item);
        void Remove(T item);
        void Update(T item);
    }
}
