using System.Collections.Generic;

namespace Renvenor.Database
{
    /// <summary>
    /// A list of database records that also pages and updates them on the server.
    /// </summary>
    /// <typeparam name="TEntity">The record type</typeparam>
    public interface IDbDataSet<TEntity> : IList<TEntity>
    {
        IEnumerable<TEntity> Take(int start, int count);

        IEnumerable<TEntity> Take(int count);

        void Update(TEntity item);
    }
}
