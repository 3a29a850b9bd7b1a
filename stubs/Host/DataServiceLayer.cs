// Stand-in for the absent host framework: data service objects and collections. An object keeps
// its values in a property bag, which the in-memory store in ClientServerConnection saves and loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.ObjectDefinitions;

namespace SoftwareHouse.CrossFire.Common.DataServiceLayer
{
    public enum ObjectState { New, Existing }

    public interface IDataServiceObject
    {
        ObjectKey ObjectKey { get; }
    }

    public interface IDataServiceCollection : IEnumerable, IDisposable
    {
        bool LoadContainerOnEnumeration { get; set; }
    }

    /// <summary>
    /// Items enumerated through the collection interfaces load their containers while
    /// LoadContainerOnEnumeration is true.
    /// </summary>
    public class DataServiceCollection : List<DataServiceObject>, IDataServiceCollection, IEnumerable<DataServiceObject>
    {
        public bool LoadContainerOnEnumeration { get; set; } = true;

        IEnumerator<DataServiceObject> IEnumerable<DataServiceObject>.GetEnumerator()
        {
            foreach (DataServiceObject item in this.ToArray())
            {
                if (LoadContainerOnEnumeration)
                {
                    item.Load(true);
                }
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<DataServiceObject>)this).GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class DataServiceObject : IDataServiceObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// A new object starts with the DefaultValue of each persistent property, then runs
        /// Initialize(false).
        /// </summary>
        public DataServiceObject()
        {
            State = ObjectState.New;
            Container = new List<DataServiceObject>();
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                var persistent = property.GetCustomAttribute<PersistentPropertyAttribute>();
                if (persistent != null && persistent.DefaultValue != null)
                {
                    values[persistent.ColumnName] = persistent.DefaultValue;
                }
            }
            Initialize(false);
        }

        public ObjectKey ObjectKey { get; internal set; }

        public int ObjectID
        {
            get { return this["ObjectID"] != null ? (int)this["ObjectID"] : 0; }
        }

        public ObjectState State { get; internal set; }

        public IList<DataServiceObject> Container { get; private set; }

        /// <summary>
        /// Gives null for a value that was never set.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                values.TryGetValue(propertyName, out value);
                return value;
            }
            set
            {
                values[propertyName] = value;
            }
        }

        /// <summary>
        /// The store's version of the object when it was loaded; a save of an older version fails.
        /// </summary>
        internal int LoadedVersion { get; set; }

        internal Dictionary<string, object> Values
        {
            get { return values; }
        }

        protected virtual void Initialize(bool loadContainer)
        {
        }

        protected virtual void Validate(IDataServiceObject currentOperator)
        {
        }

        public virtual void CopyTo(IDataServiceObject newObject)
        {
        }

        protected virtual void Delete()
        {
        }

        internal void Load(bool loadContainer)
        {
            Initialize(loadContainer);
        }

        internal void RunValidate()
        {
            Validate(null);
        }

        internal void RunDelete()
        {
            Delete();
        }

        public override bool Equals(object obj)
        {
            var other = obj as DataServiceObject;
            return other != null && (ReferenceEquals(this, other) || (ObjectKey != null && ObjectKey.Equals(other.ObjectKey)));
        }

        public override int GetHashCode()
        {
            return ObjectKey != null ? ObjectKey.GetHashCode() : 0;
        }
    }

    public class DataServiceException : Exception
    {
        public DataServiceException(string message) : base(message)
        {
        }
    }

    public interface IDataServiceEngine
    {
    }

    public enum CollectionOptions { None, CountOnly }

    public class CollectionCriteria
    {
        public string TypeFullName { get; set; }
        public CollectionOptions CollectionOptions { get; set; }
        public int PageSize { get; set; }
        public int PageNumber { get; set; }
    }
}
