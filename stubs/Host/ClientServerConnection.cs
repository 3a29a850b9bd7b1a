// Stand-in for the absent host framework: the connection to the host's application server, here
// a small in-memory object store. Objects are kept as property bags keyed by class and ObjectID,
// and every find returns a fresh instance filled from its bag.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;

namespace SoftwareHouse.CrossFire.Common.ClientInterfaceLayer
{
    public enum ClientConnectivityState { NotConnected = -1, Connected = 0, ClientBridgingSuspended = 1 }

    public class ClientServerConnection : IDisposable
    {
        private const string ChangedFault = "Cannot save.The object has changed since you last loaded it";

        private readonly object storeLock = new object();
        private readonly Dictionary<Type, SortedDictionary<int, Dictionary<string, object>>> tables = new Dictionary<Type, SortedDictionary<int, Dictionary<string, object>>>();
        private readonly Dictionary<ObjectKey, int> versions = new Dictionary<ObjectKey, int>();
        private readonly Dictionary<Type, int> lastIds = new Dictionary<Type, int>();
        private readonly List<Tuple<Type, string[], EventHandler>> callbacks = new List<Tuple<Type, string[], EventHandler>>();

        public static ClientServerConnection Instance { get; } = new ClientServerConnection();

        public static event EventHandler LostServerCommunication;

        public ClientConnectivityState CurrentConnectivityState { get; private set; } = ClientConnectivityState.NotConnected;

        public bool HeartBeat { get; set; }

        public bool ConnectToServer()
        {
            CurrentConnectivityState = ClientConnectivityState.Connected;
            return true;
        }

        /// <summary>
        /// Suspends the connection; the stored objects stay for a later ConnectToServer.
        /// </summary>
        public void Dispose()
        {
            CurrentConnectivityState = ClientConnectivityState.ClientBridgingSuspended;
        }

        public object CreateObject(Type type)
        {
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Finds by key and loads the object's container.
        /// </summary>
        public object FindObject(ObjectKey key)
        {
            DataServiceObject found = Find(key);
            if (found != null)
            {
                found.Load(true);
            }
            return found;
        }

        public object FindObject(Type type, int objectId)
        {
            return Find(new ObjectKey(type, objectId));
        }

        public object FindObject(Type type, string where, params object[] args)
        {
            return Select(type, where, args).FirstOrDefault();
        }

        public object FindCollection(Type type, string where, params object[] args)
        {
            var collection = new DataServiceCollection();
            collection.AddRange(Select(type, where, args));
            return collection;
        }

        /// <summary>
        /// Validates and saves the object. A new one gets the next ObjectID of its class (an ID is
        /// never given twice) and its ObjectKey; the key is the OperationResult.
        /// </summary>
        public ServerResult PersistObject(IDataServiceObject dataServiceObject, object currentOperator)
        {
            var item = (DataServiceObject)dataServiceObject;
            item.RunValidate();
            bool created;
            lock (storeLock)
            {
                SortedDictionary<int, Dictionary<string, object>> table = Table(item.GetType());
                created = item.ObjectKey == null;
                if (created)
                {
                    int objectId;
                    lastIds.TryGetValue(item.GetType(), out objectId);
                    lastIds[item.GetType()] = ++objectId;
                    item["ObjectID"] = objectId;
                    item.ObjectKey = new ObjectKey(item.GetType(), objectId);
                    item.State = ObjectState.Existing;
                }
                else if (Version(item.ObjectKey) != item.LoadedVersion)
                {
                    return new ServerResult { Fault = new Exception(ChangedFault) };
                }
                table[item.ObjectID] = new Dictionary<string, object>(item.Values);
                item.LoadedVersion = versions[item.ObjectKey] = Version(item.ObjectKey) + 1;
            }
            Raise(created ? (EventArgs)new ObjectCreatedEventArgs() : new ObjectChangedEventArgs(), item.GetType());
            return new ServerResult { OperationResult = item.ObjectKey };
        }

        public ServerResult UpdateObject(ObjectKey key, string[] propertyNames, object[] propertyValues)
        {
            lock (storeLock)
            {
                Dictionary<string, object> bag = Bag(key);
                if (bag == null)
                {
                    return new ServerResult { Fault = new Exception("Object not found.") };
                }
                for (int i = 0; i < propertyNames.Length; i++)
                {
                    bag[propertyNames[i]] = propertyValues[i];
                }
                versions[key] = Version(key) + 1;
            }
            Raise(new ObjectChangedEventArgs(), key.ClassType);
            return new ServerResult();
        }

        /// <summary>
        /// Runs the object's own Delete first, then drops it.
        /// </summary>
        public ServerResult DeleteObject(ObjectKey key)
        {
            DataServiceObject item = Find(key);
            if (item == null)
            {
                return new ServerResult { Fault = new Exception("Object not found.") };
            }
            Raise(new ObjectDeletingEventArgs(), key.ClassType);
            item.RunDelete();
            lock (storeLock)
            {
                Table(key.ClassType).Remove(item.ObjectID);
                versions.Remove(key);
            }
            Raise(new ObjectDeletedEventArgs(), key.ClassType);
            return new ServerResult();
        }

        /// <summary>
        /// Runs the data engine's methods by name, with the arguments ClientServerConnectionManager
        /// sends.
        /// </summary>
        public ServerResult ServiceRequest(string applicationServerUri, string serviceName, string methodName, object[] args)
        {
            try
            {
                if (serviceName != typeof(IDataServiceEngine).FullName)
                {
                    throw new NotSupportedException("Unknown service " + serviceName);
                }
                switch (methodName)
                {
                    case "FindCollection":
                        var criteria = args[0] as CollectionCriteria;
                        if (criteria == null)
                        {
                            return new ServerResult { OperationResult = FindCollection(TypeOf(args[0]), (string)args[1], (object[])args[2]) };
                        }
                        var all = (DataServiceCollection)FindCollection(TypeOf(criteria.TypeFullName), null);
                        if (criteria.CollectionOptions == CollectionOptions.CountOnly)
                        {
                            return new ServerResult { OperationResult = all };
                        }
                        var page = new DataServiceCollection();
                        page.AddRange(all.Skip((criteria.PageNumber - 1) * criteria.PageSize).Take(criteria.PageSize));
                        return new ServerResult { OperationResult = page };
                    case "Find":
                        return new ServerResult { OperationResult = FindObject(TypeOf(args[0]), (string)args[1], (object[])args[2]) };
                    case "FindByPrimaryKey":
                        return new ServerResult { OperationResult = FindObject((ObjectKey)args[0]) };
                    case "Create":
                        return new ServerResult { OperationResult = CreateObject(TypeOf(args[0])) };
                    case "UpdateObject":
                        return UpdateObject((ObjectKey)args[0], (string[])args[1], (object[])args[2]);
                    case "PersistObject":
                        return PersistObject((IDataServiceObject)args[0], null);
                    case "DeleteObject":
                        return DeleteObject((ObjectKey)args[0]);
                    default:
                        throw new NotSupportedException("Unknown method " + methodName);
                }
            }
            catch (Exception ex)
            {
                return new ServerResult { Fault = ex };
            }
        }

        public void RegisterTypeClientCallback(string applicationServerUri, Type eventArgsType, string[] typeFullNames, EventHandler callback)
        {
            lock (storeLock)
            {
                callbacks.Add(Tuple.Create(eventArgsType, typeFullNames, callback));
            }
        }

        private void Raise(EventArgs args, Type classType)
        {
            List<Tuple<Type, string[], EventHandler>> matching;
            lock (storeLock)
            {
                matching = callbacks.Where(c => c.Item1 == args.GetType() && c.Item2.Contains(classType.FullName)).ToList();
            }
            matching.ForEach(c => c.Item3(this, args));
        }

        private static Type TypeOf(object typeFullName)
        {
            Type type = TypeManager.Instance[(string)typeFullName];
            if (type == null)
            {
                throw new DataServiceException("Unknown type " + typeFullName);
            }
            return type;
        }

        private SortedDictionary<int, Dictionary<string, object>> Table(Type type)
        {
            SortedDictionary<int, Dictionary<string, object>> table;
            if (!tables.TryGetValue(type, out table))
            {
                table = tables[type] = new SortedDictionary<int, Dictionary<string, object>>();
            }
            return table;
        }

        /// <summary>
        /// The stored values of the key's object, or null; the caller holds the store's lock.
        /// </summary>
        private Dictionary<string, object> Bag(ObjectKey key)
        {
            Dictionary<string, object> bag = null;
            if (key != null && key.ClassType != null && key.Values != null && key.Values.Length > 0 && key.Values[0] is int)
            {
                Table(key.ClassType).TryGetValue((int)key.Values[0], out bag);
            }
            return bag;
        }

        private int Version(ObjectKey key)
        {
            int version;
            versions.TryGetValue(key, out version);
            return version;
        }

        private DataServiceObject Find(ObjectKey key)
        {
            lock (storeLock)
            {
                Dictionary<string, object> bag = Bag(key);
                return bag == null ? null : Materialize(key.ClassType, (int)key.Values[0], bag);
            }
        }

        /// <summary>
        /// Where clauses take the form "A = ? and B = ?"; each ? is compared, in order, with the
        /// stored value of its property. No clause selects all objects of the class.
        /// </summary>
        private List<DataServiceObject> Select(Type type, string where, object[] args)
        {
            string[] names = string.IsNullOrEmpty(where) ? new string[0] : Regex.Split(where.Trim(), @"\s+and\s+", RegexOptions.IgnoreCase).Select(c => c.Split('=')[0].Trim()).ToArray();
            var found = new List<DataServiceObject>();
            lock (storeLock)
            {
                foreach (KeyValuePair<int, Dictionary<string, object>> row in Table(type))
                {
                    if (names.Select((name, i) => Same(row.Value.ContainsKey(name) ? row.Value[name] : null, args[i])).All(m => m))
                    {
                        found.Add(Materialize(type, row.Key, row.Value));
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// A fresh instance of a stored object, filled from its bag; the caller holds the lock.
        /// </summary>
        private DataServiceObject Materialize(Type type, int objectId, Dictionary<string, object> bag)
        {
            var item = (DataServiceObject)Activator.CreateInstance(type);
            foreach (KeyValuePair<string, object> value in bag)
            {
                item[value.Key] = value.Value;
            }
            item.ObjectKey = new ObjectKey(type, objectId);
            item.State = ObjectState.Existing;
            item.LoadedVersion = Version(item.ObjectKey);
            return item;
        }

        private static bool Same(object stored, object wanted)
        {
            return stored != null && wanted != null && Convert.ToString(stored, CultureInfo.InvariantCulture) == Convert.ToString(wanted, CultureInfo.InvariantCulture);
        }
    }
}
