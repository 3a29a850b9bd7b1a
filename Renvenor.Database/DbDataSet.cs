using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using ACVS.Enterprise.Common.Services;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using SoftwareHouse.CrossFire.Common.ObjectDefinitions;
using Renvenor.Database.Extensions;

namespace Renvenor.Database
{
    /// <summary>
    /// Generic database dataset
    /// </summary>
    /// <typeparam name="TEntity">Any class derived from DataServiceObject </typeparam>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Requires all the necessary database types hence, preset to high.")]
    public partial class DbDataSet<TEntity> : IDbDataSet<TEntity> where TEntity : DataServiceObject, new()
    {
        /// <summary>
        /// Object Collection
        /// </summary>
        private IList<TEntity> entityCollection;

        /// <summary>
        /// is database closed
        /// </summary>
        private bool islastDisconnected;

        /// <summary>
        /// A single lock guards entityCollection and the server calls made against it.
        /// </summary>
        private readonly object locker = new object();

        private readonly bool isCachingEnabled;

        private CoreApplicationServer responsibleServer;

        #region Events

        public event EventHandler<ObjectCreatedEventArgs> ObjectCreatedEvent;

        public event EventHandler<ObjectChangedEventArgs> ObjectChangedEvent;

        public event EventHandler<ObjectDeletedEventArgs> ObjectDeletedEvent;

        public event EventHandler<ObjectDeletingEventArgs> ObjectDeletingEvent;

        #endregion

        /// <summary>
        /// DbDataSet Constructor
        /// </summary>
        public DbDataSet()
        {
            // get the coreApplicationServer Uri depeding on DbContext state
            responsibleServer = (DbContext.ApplicationServer != null) ? DbContext.ApplicationServer : ApplicationServerClient.Instance.ApplicationServer;

            entityCollection = new List<TEntity>();
            // This is read once. Changing DbContext.IsCacheEnabled later does not affect an
            // existing set.
            isCachingEnabled = DbContext.IsCacheEnabled;

            //register callbacks
            ClientServerConnection.Instance.RegisterTypeClientCallback(
                responsibleServer.ApplicationServerUri,
                typeof(ObjectCreatedEventArgs),
                new[] { typeof(TEntity).FullName },
                OnObjectCreated);

            ClientServerConnection.Instance.RegisterTypeClientCallback(
                responsibleServer.ApplicationServerUri,
                typeof(ObjectChangedEventArgs),
                new[] { typeof(TEntity).FullName },
                OnObjectChanged);

            ClientServerConnection.Instance.RegisterTypeClientCallback(
                responsibleServer.ApplicationServerUri,
                typeof(ObjectDeletedEventArgs),
                new[] { typeof(TEntity).FullName },
                OnObjectDeleted);

            ClientServerConnection.Instance.RegisterTypeClientCallback(
                responsibleServer.ApplicationServerUri,
                typeof(ObjectDeletingEventArgs),
                new[] { typeof(TEntity).FullName },
                ObjectDeleting);

            //get data from database if presents
            lock (locker)
            {
                // The cache is filled once at construction, even when caching is off. In that case
                // later reads reload it anyway.
                entityCollection = this.GetCollectionFromDataBase();
            }
        }

        #region IList<TEntity> & ICollection<TEntity>

        /// <summary>
        /// Gets or sets the <typeparamref name="{TEntity}"/> at the specified index.
        /// </summary>
        /// <value></value>
        public TEntity this[int index]
        {
            get
            {
                // check connection state
                if (IsConnected())
                {
                    lock (locker)
                    {
                        if (!isCachingEnabled || islastDisconnected)
                        {
                            // With caching off, or after a lost connection, the item is fetched
                            // from the server by Take(index, 1), which still sees the flag and
                            // clears it.
                            var taken = this.Take(index, 1);
                            if (taken != null)
                            {
                                return taken.FirstOrDefault();
                            }
                        }

                        if (entityCollection != null)
                        {
                            // The cached path indexes the list directly, so an index past the end
                            // throws ArgumentOutOfRangeException from List.
                            return entityCollection[index];
                        }

                        return default(TEntity);
                    }
                }

                // Setting this flag makes the next successful call bypass the cache and read from
                // the server, because the cache may have missed changes while the connection was
                // down.
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No CCURE database connection.") });
            }

            // setter
            set
            {
                // Assigning through the indexer does not replace the item at that position. It
                // adds or updates the value on the server like Add, and the index is ignored.
                this.Add(value);
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the <typeparamref name="{TEntity}"/>.
        /// </summary>
        /// <value></value>
        public int Count
        {
            get
            {
                // check connection state
                if (IsConnected())
                {
                    lock (locker)
                    {
                        if (!isCachingEnabled || islastDisconnected)
                        {
                            islastDisconnected = false;
                            entityCollection = this.GetCollectionFromDataBase();
                        }

                        // A load that gave no collection counts as no records.
                        return entityCollection != null ? entityCollection.Count() : 0;
                    }
                }

                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No CCURE database connection.") });
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <typeparamref name="{TEntity}"/> is read-only.
        /// </summary>
        /// <value>true if the <typeparamref name="{TEntity}"/> is read-only; otherwise, false.</value>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Adds to the database and to a Colleciton. 
        /// </summary>
        /// <param name="item">The object to add to the <typeparamref name="{TEntity}"/>.</param>
        /// <exception cref="System.ArgumentNullException">item is a null</exception>
        /// <exception cref="DbDataSetException">The database is not connected. </exception>
        public void Add(TEntity item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // check connection state
            if (IsConnected())
            {
                TEntity targetObject = null;

                // check if object exists in db, if so update both collection and db
                if (item.ObjectKey != null && ((ObjectIdentifier)item.ObjectKey).Values != null && ((ObjectIdentifier)item.ObjectKey).Values[0] != null)
                {
                    targetObject = ClientServerConnectionManager.FindObject<TEntity>(this.responsibleServer, item.ObjectKey);
                }

                if (targetObject == null)
                {
                    targetObject = ClientServerConnectionManager.CreateObject<TEntity>(this.responsibleServer);
                }

                if (targetObject != null)
                {
                    // copy data
                    this.Clone(targetObject, item);
                    if (targetObject == null)
                    {
                        throw new ApplicationException("Object cloning failed");
                    }

                    lock (locker)
                    {
                        //// write to database
                        ServerResult result = ClientServerConnectionManager.PersistObject(responsibleServer, targetObject);
                        // A result with a Fault is raised as an exception. A null result is
                        // neither an error nor a success, and the cache is left unchanged.
                        if (result != null && result.Fault != null)
                        {
                            throw new DbDataSetException(result);
                        }

                        if (result != null)
                        {
                            //// retrieve inserted object and update collection
                            var objectKey = result.OperationResult as ObjectKey;
                            if (objectKey != null)
                            {
                                TEntity savedObject = null;
                                if (objectKey != null && ((ObjectIdentifier)objectKey).Values != null && ((ObjectIdentifier)objectKey).Values[0] != null)
                                {
                                    savedObject = ClientServerConnectionManager.FindObject<TEntity>(responsibleServer, objectKey);
                                }

                                if (savedObject != null)
                                {
                                    // The lock is already held here. Monitor locks are re-entrant
                                    // on the same thread, so this nested lock does not block.
                                    lock (locker)
                                    {
                                        if (entityCollection == null)
                                        {
                                            entityCollection = new List<TEntity>();
                                        }

                                        // update your cache
                                        if (!entityCollection.Any(c => c.ObjectID == savedObject.ObjectID))
                                        {
                                            entityCollection.Add(savedObject);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    islastDisconnected = true;
                    // This branch runs when the server neither found nor created an object, which
                    // is reported as a connection problem.
                    throw new DbDataSetException(new ServerResult { Exception = new Exception("No CCURE database connection.Ensure all services are started.") });
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No CCURE database connection.Ensure all services are started") });
            }
        }

        /// <summary>
        /// Added the specified item and gets the added item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">item</exception>
        /// <exception cref="DbDataSetException"></exception>
        /// <exception cref="System.ApplicationException">Object cloning failed</exception>
        /// <exception cref="System.Exception">No CCURE database connection.Ensure all services are started</exception>
        public TEntity AddAndGet(TEntity item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // check connection state
            if (IsConnected())
            {
                TEntity targetObject = null;

                // check if object exists in db, if so update both collection and db
                if (item.ObjectKey != null && ((ObjectIdentifier)item.ObjectKey).Values != null && ((ObjectIdentifier)item.ObjectKey).Values[0] != null)
                {
                    targetObject = ClientServerConnectionManager.FindObject<TEntity>(this.responsibleServer, item.ObjectKey);
                }

                if (targetObject == null)
                {
                    targetObject = ClientServerConnectionManager.CreateObject<TEntity>(this.responsibleServer);
                }

                if (targetObject != null)
                {
                    // copy data
                    this.Clone(targetObject, item);
                    if (targetObject == null)
                    {
                        throw new ApplicationException("Object cloning failed");
                    }

                    lock (locker)
                    {
                        //// write to database
                        ServerResult result = ClientServerConnectionManager.PersistObject(responsibleServer, targetObject);
                        if (result != null && result.Fault != null)
                        {
                            throw new DbDataSetException(result);
                        }

                        if (result != null)
                        {
                            //// retrieve inserted object and update collection
                            var objectKey = result.OperationResult as ObjectKey;
                            if (objectKey != null)
                            {
                                TEntity savedObject = null;
                                if (objectKey != null && ((ObjectIdentifier)objectKey).Values != null && ((ObjectIdentifier)objectKey).Values[0] != null)
                                {
                                    savedObject = ClientServerConnectionManager.FindObject<TEntity>(responsibleServer, objectKey);
                                }

                                if (savedObject != null)
                                {
                                    lock (locker)
                                    {
                                        if (entityCollection == null)
                                        {
                                            entityCollection = new List<TEntity>();
                                        }

                                        // update your cache
                                        if (!entityCollection.Any(c => c.ObjectID == savedObject.ObjectID))
                                        {
                                            entityCollection.Add(savedObject);
                                        }
                                    }

                                    // The server's re-read copy is returned, not the argument.
                                    // default is returned when the persist call gives no key or
                                    // the record cannot be re-read.
                                    return savedObject;
                                }
                            }
                        }
                    }
                }
                else
                {
                    islastDisconnected = true;
                    throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.Ensure all services are started") });
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.Ensure all services are started") });
            }

            return default(TEntity);
        }

        /// <summary>
        /// Removes all items from the <typeparamref name="{TEntity}"/>.
        /// </summary>
        /// <exception cref="DbDataSetException">No database connection. </exception>
        public void Clear()
        {
            // check connection state
            if (IsConnected())
            {
                lock (locker)
                {
                    if (!isCachingEnabled || islastDisconnected)
                    {
                        islastDisconnected = false;
                        entityCollection = this.GetCollectionFromDataBase();
                    }

                    // remove
                    if (entityCollection != null)
                    {
                        // Every cached item is deleted on the server through Remove, which takes
                        // the same re-entrant lock. With caching off, the list is reloaded first
                        // so that all server records are included.
                        entityCollection.ForEach(e => this.Remove(e));
                    }
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }
        }

        /// <summary>
        /// Determines whether the <typeparamref name="{TEntity}"/> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <typeparamref name="{TEntity}"/>.</param>
        /// <returns>
        /// true if item is found in the <typeparamref name="{TEntity}"/>; otherwise, false.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">item</exception>
        /// <exception cref="DbDataSetException">No database connection. </exception>
        public bool Contains(TEntity item)
        {
            // check connection state
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Contains, Remove and Update all require a key with a Values array, because the
            // server calls and comparisons work on ObjectKey.
            if (item != null && item.ObjectKey == null)
            {
                throw new ArgumentNullException("ObjectKey is null");
            }

            if (item != null && item.ObjectKey != null && ((ObjectIdentifier)item.ObjectKey).Values == null)
            {
                throw new ArgumentNullException("ObjectID is null");
            }

            // check connection state
            if (IsConnected())
            {
                lock (locker)
                {
                    if (!isCachingEnabled || islastDisconnected)
                    {
                        islastDisconnected = false;
                        entityCollection = this.GetCollectionFromDataBase();
                    }

                    // check if contains
                    if (entityCollection != null)
                    {
                        ////it finds c.ObjectKey == item.ObjectKey) when object key contains a null value
                        ////for example, when: ObjectKey: FormItemKey <Values>object[1] {null} </Values> 
                        return entityCollection.Contains(item);
                    }
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }

            return false;
        }

        /// <summary>
        /// Copies the elements of the <typeparamref name="{TEntity}"/> to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from <typeparamref name="{TEntity}"/>. The Array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        /// <exception cref="System.ArgumentNullException">array</exception>
        /// <exception cref="DbDataSetException">No database connection. </exception>
        [SuppressMessage("Microsoft.Performance", "CA1502:AvoidExcessiveComplexity", Justification = "It's okay.")]
        public void CopyTo(TEntity[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // check connection state
            if (IsConnected())
            {
                lock (locker)
                {
                    if (!isCachingEnabled || islastDisconnected)
                    {
                        islastDisconnected = false;
                        entityCollection = this.GetCollectionFromDataBase();
                    }

                    // check if contains
                    if (entityCollection != null)
                    {
                        int i = arrayIndex;
                        entityCollection.ForEach(
                            e =>
                            {
                                // Copying stops once the array is full. Items beyond the array's
                                // length are not copied.
                                if (i < array.Count())
                                {
                                    array[i++] = e;
                                }
                            });
                    }
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }
        }

        #endregion

        #region IEnumerable<TEntity> Members

        public IEnumerator<TEntity> GetEnumerator()
        {
            // check connection state
            if (IsConnected())
            {
                lock (locker)
                {
                    if (!isCachingEnabled || islastDisconnected)
                    {
                        islastDisconnected = false;
                        entityCollection = this.GetCollectionFromDataBase();
                    }

                    if (entityCollection != null)
                    {
                        // The enumerator is over the live cached list. It is created under the
                        // lock, but enumeration continues after the lock is released.
                        return entityCollection.GetEnumerator();
                    }
                }
            }

            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }

            return null;
        }

        #endregion

        #region IList<TEntity> Members

        /// <summary>
        /// Determines the index of a specific item in the <typeparamref name="{TEntity}"/>.
        /// </summary>
        /// <param name="item">The object to locate in the <typeparamref name="{TEntity}"/>.</param>
        /// <returns>
        /// The index of item if found in the list; otherwise, -1.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">item</exception>
        /// <exception cref="DbDataSetException">No database connection. </exception>
        public int IndexOf(TEntity item)
        {
            // check connection state
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            
            if (item != null && item.ObjectKey == null)
            {
                throw new ArgumentNullException("ObjectKey is null");
            }

            // check connection state
            if (IsConnected())
            {
                lock (locker)
                {
                    if (!isCachingEnabled || islastDisconnected)
                    {
                        islastDisconnected = false;
                        entityCollection = this.GetCollectionFromDataBase();
                    }

                    // check if contains
                    if (entityCollection != null)
                    {
                        // IndexOf returns -1 when the item is not found in the freshly loaded or
                        // cached list.
                        return entityCollection.ToList().IndexOf(item);
                    }
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }

            return -1;
        }

        /// <summary>
        /// Inserts an item to the <typeparamref name="{TEntity}"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert into the <typeparamref name="{TEntity}"/>.</param>
        /// <exception cref="System.ArgumentNullException">item</exception>
        /// <exception cref="System.NotSupportedException">Inserting at a position is not supported.</exception>
        public void Insert(int index, TEntity item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item != null && item.ObjectKey == null)
            {
                throw new ArgumentNullException("ObjectKey is null");
            }

            // Positional insert has no server counterpart, so after argument checks this always
            // throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <typeparamref name="{TEntity}"/>.
        /// </summary>
        /// <param name="item">The object to remove from the <typeparamref name="{TEntity}"/>.</param>
        /// <returns>
        /// true if item was successfully removed from the <typeparamref name="{TEntity}"/>; otherwise, false. This method also returns false if item is not found in the original <typeparamref name="{TEntity}"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">item</exception>
        /// <exception cref="DbDataSetException">No database connection. </exception>
        public bool Remove(TEntity item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item != null && item.ObjectKey == null)
            {
                throw new ArgumentNullException("ObjectKey is null");
            }

            if (item != null && item.ObjectKey != null && ((ObjectIdentifier)item.ObjectKey).Values == null)
            {
                throw new ArgumentNullException("ObjectID is null");
            }

            // check connection state
            if (IsConnected())
            {
                lock (locker)
                {
                    // write to database
                    ServerResult serverResult = ClientServerConnectionManager.DeleteObject(responsibleServer, item.ObjectKey);
                    if (serverResult != null && serverResult.Fault != null)
                    {
                        throw new DbDataSetException(serverResult);
                    }

                    // update collection
                    if (entityCollection != null)
                    {
                        entityCollection.Remove(item);
                    }
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }

            // true is returned whenever the server reports no fault, even if the item was not in
            // the cache.
            return true;
        }

        /// <summary>
        /// Removes the <typeparamref name="{TEntity}"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">index value must be greater than 0</exception>
        /// <exception cref="DbDataSetException">No database connection. </exception>
        public void RemoveAt(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index value must be greater than 0");
            }

            // check connection state
            if (IsConnected())
            {
                lock (locker)
                {
                    if (!isCachingEnabled || islastDisconnected)
                    {
                        islastDisconnected = false;
                        entityCollection = this.GetCollectionFromDataBase();
                    }

                    // retrieve item
                    if (entityCollection != null)
                    {
                        //// retrieve item
                        var item = entityCollection.ElementAtOrDefault(index);
                        if (item != null)
                        {
                            //// remove item from collection
                            this.Remove(item);
                        }
                    }
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // check connection state
            if (IsConnected())
            {
                lock (locker)
                {
                    if (!isCachingEnabled || islastDisconnected)
                    {
                        islastDisconnected = false;
                        entityCollection = this.GetCollectionFromDataBase();
                    }

                    if (entityCollection != null)
                    {
                        return entityCollection.GetEnumerator();
                    }
                }
            }

            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }

            return null;
        }
        #endregion

        #region IDbDataSet<TEntity> Members

        /// <summary>
        /// Returns records begging with a specified start index and count.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="count">The count.</param>
        /// <returns>Collection of records</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// start value must be greater than 0
        /// or
        /// count value must be greater than 0
        /// </exception>
        /// <exception cref="DbDataSetException">No database connection. </exception>
        public IEnumerable<TEntity> Take(int start, int count)
        {
            // Both Take overloads and the indexer share the same validation pattern: start may be
            // zero, but count must be at least one, since it becomes the page size below.
            if (start < 0)
            {
                throw new ArgumentOutOfRangeException("start value must be greater than 0");
            }

            if (count < 1)
            {
                throw new ArgumentOutOfRangeException("count value must be greater than 0");
            }

            // check connection state
            if (IsConnected())
            {
                lock (locker)
                {
                    // With caching off, or after a lost connection, the page is fetched from the
                    // server and the cache is not touched. Clearing the flag here means the next
                    // call may use the cache again.
                    if (!isCachingEnabled || islastDisconnected)
                    {
                        islastDisconnected = false;

                        // The first page of start + count records holds the wanted ones after
                        // start, whatever start is.
                        return this.GetPagedCollectionFromDatabase(start + count, 1)?.Skip(start);
                    }

                    if (entityCollection != null)
                    {
                        // Cached path: this is plain LINQ paging over the list loaded earlier, so
                        // it reflects the server only as of the last reload.
                        return entityCollection.Skip(start).Take(count);
                    }
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }

            return null;
        }

        /// <summary>
        /// Takes the specified count.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns>Collection of records</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">count value must be greater than 0</exception>
        /// <exception cref="DbDataSetException">No database connection. </exception>
        public IEnumerable<TEntity> Take(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count value must be greater than 0");
            }

            // check connection state
            if (IsConnected())
            {
                lock (locker)
                {
                    if (!isCachingEnabled || islastDisconnected)
                    {
                        islastDisconnected = false;
                        return this.GetPagedCollectionFromDatabase(count, 1);
                    }

                    if (entityCollection != null)
                    {
                        return entityCollection.Take(count);
                    }
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }

            return null;
        }

        /// <summary>
        /// Updates the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <exception cref="System.ArgumentNullException">item</exception>
        /// <exception cref="DbDataSetException">No database connection. </exception>
        [SuppressMessage("Microsoft.Performance", "CA1502:AvoidExcessiveComplexity", Justification = "It's okay!")]
        public void Update(TEntity item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item != null && item.ObjectKey == null)
            {
                throw new ArgumentNullException("ObjectKey is null");
            }

            if (item != null && item.ObjectKey != null && ((ObjectIdentifier)item.ObjectKey).Values == null)
            {
                throw new ArgumentNullException("ObjectID is null");
            }

            // check connection state
            if (IsConnected())
            {
                List<string> props;
                List<object> values;

                // Properties declared on IObject are excluded so that only the entity's own
                // declared fields are sent to the server.
                PropertyInfo[] excludedSource = typeof(IObject).GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
                PropertyInfo[] sourceProps = item.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
                if (sourceProps.Count() > 0)
                {
                    #region Code for db update (without event)

                    props = new List<string>();
                    values = new List<object>();

                    // A property whose getter throws is skipped with both its name and its value.
                    // This keeps props and values the same length, which the check before
                    // UpdateObject relies on.
                    sourceProps.ForEach(
                        e =>
                            {
                                try
                                {
                                    if (!excludedSource.Any(prop => prop.Name == e.Name))
                                    {
                                        values.Add(e.GetValue(item));
                                        props.Add(e.Name);
                                    }
                                }
                                catch
                                {
                                    // Catch whatever exception was generated when setting the value and continue - Facilitate Update operation in spite of read-only props
                                }
                            });

                    lock (locker)
                    {
                        //// Write to database
                        if (props != null && values != null && props.Count == values.Count)
                        {
                            // The update is sent by field names and values against the existing
                            // key, rather than by persisting a copied object as Add does.
                            ServerResult serverResult = ClientServerConnectionManager.UpdateObject(responsibleServer, item.ObjectKey, props.ToArray(), values.ToArray());
                            if (serverResult != null && serverResult.Fault != null)
                            {
                                throw new DbDataSetException(serverResult);
                            }

                            //// Update Collection
                            var collectionItem = entityCollection?.FirstOrDefault(o => o.ObjectID == item.ObjectID);
                            if (collectionItem != null)
                            {
                                int collectionItemPosition = entityCollection.IndexOf(collectionItem);
                                entityCollection.RemoveAt(collectionItemPosition);
                                entityCollection.Insert(collectionItemPosition, item);
                            }
                        }
                    }

                    #endregion
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }
        }

        #endregion

        #region Functions

        public IEnumerable<TEntity> FindBy(ExpressionProprtiesList<TEntity> properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            if (IsConnected())
            {
                var values = new List<object>();
                if (properties.Count() > 0)
                {
                    // This builds a parameterised filter such as "Name=? AND Site=?", with the
                    // values kept in the same order as the '?' placeholders.
                    var whereClause = new StringBuilder();

                    properties.ForEach(e =>
                    {
                        try
                        {
                            // Only selectors of the form x => x.Property are accepted; a value-type
                            // property comes wrapped in a conversion to object. Any other lambda
                            // body fails the cast, and the catch below refuses the whole search.
                            // Because the value is added only after the cast succeeds, values and
                            // placeholders always stay paired.
                            var member = (MemberExpression)((e.Item1.Body as UnaryExpression)?.Operand ?? e.Item1.Body);
                            values.Add(e.Item2);
                            whereClause.Append(string.Format("{0}=?", member.Member.Name));
                            whereClause.Append(" AND ");
                        }
                        catch (Exception ex)
                        {
                            throw new ArgumentException("Only property selectors can be searched.", "properties", ex);
                        }
                    });

                    // The length check guarantees at least one condition was appended.
                    if (whereClause != null && whereClause.Length >= 5)
                    {
                        // remove the ending and from the string
                        whereClause.Remove(whereClause.Length - 5, 5);

                        var coll = ClientServerConnectionManager.FindCollection<TEntity>(responsibleServer, whereClause.ToString(), values.ToArray());
                        // No matches yield null rather than an empty sequence, so callers must
                        // check for null.
                        if (coll != null && coll.Count() > 0)
                        {
                            return coll.Cast<TEntity>();
                        }
                    }
                }
            }
            else
            {
                islastDisconnected = true;
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }

            return null;
        }
        #endregion
        #region callbacks
        /// <summary>
        /// Called when [object created].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ObjectCreatedEventArgs"/> instance containing the event data.</param>
        private void OnObjectCreated(object sender, EventArgs e)
        {
            // The handler is invoked directly, with EventArgs cast to the expected type. A
            // mismatched argument type throws InvalidCastException here.
            if (ObjectCreatedEvent != null)
            {
                ObjectCreatedEvent(sender, (ObjectCreatedEventArgs)e);
            }
        }

        /// <summary>
        /// Called when [object deleted].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ObjectDeletedEventArgs"/> instance containing the event data.</param>
        private void OnObjectDeleted(object sender, EventArgs e)
        {
            if (ObjectDeletedEvent != null)
            {
                ObjectDeletedEvent(sender, (ObjectDeletedEventArgs)e);
            }
        }

        /// <summary>
        /// Called when [object changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ObjectChangedEventArgs"/> instance containing the event data.</param>
        private void OnObjectChanged(object sender, EventArgs e)
        {
            if (ObjectChangedEvent != null)
            {
                ObjectChangedEvent(sender, (ObjectChangedEventArgs)e);
            }
        }

        /// <summary>
        /// Object deleting event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ObjectDeleting(object sender, EventArgs e)
        {
            this.OnObjectDeleting(sender, e);
        }

        /// <summary>
        /// Called when [object deleting].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ObjectDeletingEventArgs"/> instance containing the event data.</param>
        private void OnObjectDeleting(object sender, EventArgs e)
        {
            if (ObjectDeletingEvent != null)
            {
                ObjectDeletingEvent(sender, (ObjectDeletingEventArgs)e);
            }
        }

        #endregion

        #region Copy Object

        /// <summary>
        /// Copies properties from source to destination
        /// </summary>
        /// <param name="destination">Must not be null</param>
        /// <param name="source">Must not be null</param>
        /// <exception cref="System.ArgumentException">Source or destination is not defined</exception>
        /// <exception cref="DbDataSetException"></exception>
        [SuppressMessage("Microsoft.Performance", "CA1502:AvoidExcessiveComplexity", Justification="Reviewed and it is of acceptable quality.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed and it is of acceptable quality.")]
        private void Clone(TEntity destination, TEntity source)
        {
            if (destination == null)
            {
                throw new ArgumentException("destination");
            }

            if (source == null)
            {
                throw new ArgumentException("source");
            }

            if (IsConnected())
            {
                var excludedSource = typeof(IObject).GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
                var sortedSourceProperties = source.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);

                if (sortedSourceProperties != null && sortedSourceProperties.Count() > 0)
                {
                    sortedSourceProperties.ForEach(
                        p =>
                        {
                            try
                            {
                                PropertyInfo destProp = destination.GetType().GetProperty(p.Name);
                                if (destProp != null)
                                {
                                // skip read only and IObject properties
                                if (excludedSource != null && !excludedSource.Any(prop => prop.Name == destProp.Name) && destProp.CanWrite)
                                    {
                                        // copy data
                                        destProp.SetValue(destination, p.GetValue(source));
                                    }
                                }
                            }
                            catch
                            {
                                // Catch whatever exception was generated when setting the value and continue - Facilitate Save operation in spite of read-only props
                            }
                        });
                }
            }

            else
            {
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Gets the number of records for the current CCURE data object
        /// </summary>
        /// <returns></returns>
        private int GetCount()
        {
            if (IsConnected())
            {
                // query set up
                                CollectionCriteria filterCriteria = new CollectionCriteria() { TypeFullName = typeof(TEntity).ToString(), CollectionOptions = CollectionOptions.CountOnly };
                DataServiceCollection resultCollection = ClientServerConnectionManager.FindCollection(responsibleServer, filterCriteria);

                // evaluate
                if (resultCollection != null)
                {
                    return resultCollection.Count; // calculated in ClientServerConnectionManager
                }
            }
            else
            {
                throw new DbDataSetException(new ServerResult { Exception = new Exception("No database connection.") });
            }

            return 0;
        }

        /// <summary>
        /// Gets the collection from data base.
        /// </summary>
        /// <returns></returns>
        private IList<TEntity> GetCollectionFromDataBase()
        {
            // Null criteria and arguments request every record of this type. A null result from
            // the server leaves the caller with null instead of an empty list.
            var coll = ClientServerConnectionManager.FindCollection<TEntity>(this.responsibleServer, null, null);
            if (coll != null)
            {
                IEnumerable<TEntity> enumeratedCollection = coll.Cast<TEntity>();
                if (enumeratedCollection != null)
                {
                    return enumeratedCollection.ToList();
                }
            }

            return null;
        }

        private IList<TEntity> GetPagedCollectionFromDatabase(int pageSize, int pageNumber)
        {
            // query set up
                        CollectionCriteria filterCriteria = new CollectionCriteria() { TypeFullName = typeof(TEntity).ToString(), PageSize = pageSize, PageNumber = pageNumber };
            DataServiceCollection resultCollection = ClientServerConnectionManager.FindCollection(responsibleServer, filterCriteria);

            if (resultCollection != null)
            {
                IEnumerable<TEntity> enumeratedCollection = resultCollection.Cast<TEntity>();
                if (enumeratedCollection != null)
                {
                    return enumeratedCollection.ToList();
                }
            }

            return null;
        }

        /// <summary>
        /// Determines whether this instance is connected.
        /// </summary>
        /// <returns></returns>
        private bool IsConnected()
        {
            try
            {
                // ClientBridgingSuspended, the raw state value -1, and any exception thrown while
                // reading the state are all treated as not connected.
                return ClientServerConnection.Instance.CurrentConnectivityState != ClientConnectivityState.ClientBridgingSuspended &&
                    (int)(ClientServerConnection.Instance.CurrentConnectivityState) != -1;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
