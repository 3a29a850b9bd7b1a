/*
 * Wraps calls to a remote data service engine in static helpers that find, create, update, persist
 * and delete objects on a given application server. Each method checks its arguments first. It
 * then sends a named operation and an argument array through the ClientServerConnection singleton,
 * inside one shared lock, so only one request from this class is in flight at a time. A returned
 * fault is logged and rethrown as a plain Exception, except one concurrency fault in
 * PersistObject. A null result gives null; otherwise the operation result is cast to the expected
 * type.
 */
using ACVS.Enterprise.Common.Services;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using System;
using System.Diagnostics;
using System.Linq;


namespace Renvenor.Database
{
    public class ClientServerConnectionManager
    {
        /// <summary>
        /// Shared by every method here. It serializes each request together with its fault check
        /// and logging, so one call's fault is logged before another call's request is sent.
        /// </summary>
        private static readonly object lockObject= new object();
        /// <summary>
        /// Sends "FindCollection" with the type name of T, the where clause and its arguments. When
        /// whereClause is null or empty, args is not checked and is passed on as given, even null.
        /// Otherwise args must be non-null and hold no null element, though an empty array is
        /// accepted. For example, a non-empty clause with args { 5, null } throws
        /// ArgumentNullException for args.
        /// </summary>
        public static DataServiceCollection FindCollection<T>(CoreApplicationServer server, string whereClause, object[] args)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            if (!String.IsNullOrEmpty(whereClause))
            {
                if (args == null)
                {
                    throw new ArgumentNullException("args");
                }
                else if (args != null && args.Count() > 0)
                {
                    if (args.Any(a => a == null))
                    {
                        throw new ArgumentNullException("args");
                    }
                }
            }

            ServerResult serverResult = null;
            lock (lockObject)
            {
                // T reaches the server only as the name string from typeof(T).ToString(); no
                // instance of T is made here.
                serverResult = ClientServerConnection.Instance.ServiceRequest(server.ApplicationServerUri, typeof(IDataServiceEngine).FullName, "FindCollection", new object[] { typeof(T).ToString(), whereClause, args });
                if (serverResult != null)
                {
                    if (serverResult.Fault != null)
                    {
                        ErrorLogger.WriteToDefaultLog(serverResult.Fault.ToString(), EventLogEntryType.Error);
                        // The rethrown Exception carries only the fault message; the full fault
                        // text appears only in the default log.
                        throw new Exception(serverResult.Fault.Message);
                    }
                }
            }
            // A request that returned nothing yields null to the caller rather than an exception.
            if (serverResult == null)
            {
                return null;
            }
            // The as cast yields null when the result is of another type, so a null return can
            // mean either no result or a type mismatch.
            return serverResult.OperationResult as DataServiceCollection;
        }
        /// <summary>
        /// Same flow as the generic overload, but the whole query travels as one CollectionCriteria
        /// object, which is checked only for null.
        /// </summary>
        public static DataServiceCollection FindCollection(CoreApplicationServer server, CollectionCriteria criteria)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (criteria == null)
            {
                throw new ArgumentNullException("criteria");
            }
            ServerResult serverResult = null;
            lock (lockObject)
            {

                serverResult = ClientServerConnection.Instance.ServiceRequest(server.ApplicationServerUri, typeof(IDataServiceEngine).FullName, "FindCollection", new object[] { criteria });
                if (serverResult != null)
                {
                    if (serverResult.Fault != null)
                    {
                        ErrorLogger.WriteToDefaultLog(serverResult.Fault.ToString(), EventLogEntryType.Error);
                        throw new Exception(serverResult.Fault.Message);
                    }
                }
            }

            if (serverResult == null)
            {
                return null;
            }
            return serverResult.OperationResult as DataServiceCollection;
        }

        /// <summary>
        /// Fetches a single object of T through "Find". Argument checks match
        /// FindCollection&lt;T&gt;: args is checked only when whereClause is non-empty.
        /// </summary>
        public static T FindObject<T>(CoreApplicationServer server, string whereClause, object[] args) where T : class
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            if (!String.IsNullOrEmpty(whereClause))
            {
                if (args == null)
                {
                    throw new ArgumentNullException("args");
                }
                else if (args != null && args.Count() > 0)
                {
                    if (args.Any(a => a == null))
                    {
                        throw new ArgumentNullException("args");
                    }
                }
            }

            ServerResult serverResult = null;
            lock (lockObject)
            {

                // The trailing false is sent as a fourth argument; its effect is decided by the
                // server.
                serverResult = ClientServerConnection.Instance.ServiceRequest(server.ApplicationServerUri, typeof(IDataServiceEngine).FullName, "Find", new object[] { typeof(T).ToString(), whereClause, args, false });
                if (serverResult != null)
                {
                    if (serverResult.Fault != null)
                    {
                        ErrorLogger.WriteToDefaultLog(serverResult.Fault.ToString(), EventLogEntryType.Error);
                        throw new Exception(serverResult.Fault.Message);
                    }
                }
            }

            if (serverResult == null)
            {
                return null;
            }
            // Null here means either nothing came back or the result was not a T.
            return serverResult.OperationResult as T;
        }
        /// <summary>
        /// Looks up by primary key through "FindByPrimaryKey". T is not sent, so the server selects
        /// the object from the key alone, and the final cast turns a result of any other type into
        /// null.
        /// </summary>
        public static T FindObject<T>(CoreApplicationServer server, ObjectKey key) where T : class
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            ServerResult serverResult = null;
            lock (lockObject)
            {

                serverResult = ClientServerConnection.Instance.ServiceRequest(server.ApplicationServerUri, typeof(IDataServiceEngine).FullName, "FindByPrimaryKey", new object[] { key, false });
                if (serverResult != null)
                {

                    if (serverResult.Fault != null)
                    {
                        ErrorLogger.WriteToDefaultLog(serverResult.Fault.ToString(), EventLogEntryType.Error);
                        throw new Exception(serverResult.Fault.Message);
                    }
                }
            }
            if (serverResult == null)
            {
                return null;
            }
            return serverResult.OperationResult as T;
        }
        /// <summary>
        /// Asks the server to create a new object of the type named by T. Returns it cast to T, or
        /// null when no result or a different type came back.
        /// </summary>
        public static T CreateObject<T>(CoreApplicationServer server) where T : class
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            ServerResult serverResult = null;
            lock (lockObject)
            {

                serverResult = ClientServerConnection.Instance.ServiceRequest(server.ApplicationServerUri, typeof(IDataServiceEngine).FullName, "Create", new object[] { typeof(T).ToString() });
                if (serverResult != null)
                {

                    if (serverResult.Fault != null)
                    {
                        ErrorLogger.WriteToDefaultLog(serverResult.Fault.ToString(), EventLogEntryType.Error);
                        throw new Exception(serverResult.Fault.Message);
                    }
                }
            }
            // The null-conditional operator covers the null-result case in the same expression as
            // the cast.
            return serverResult?.OperationResult as T;
        }
        /// <summary>
        /// Sends property names and values as two parallel arrays for the given key. Only server is
        /// checked here, so the other arguments reach the server as given. The raw ServerResult is
        /// returned, leaving the caller to read the operation result itself.
        /// </summary>
        public static ServerResult UpdateObject(CoreApplicationServer server, ObjectKey objectKeyToUpdate, string[] propertyNames, object[] propertyValues)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            ServerResult serverResult = null;
            lock (lockObject)
            {

                serverResult = ClientServerConnection.Instance.ServiceRequest(server.ApplicationServerUri, typeof(IDataServiceEngine).FullName, "UpdateObject", new object[] { objectKeyToUpdate, propertyNames, propertyValues });
                if (serverResult != null)
                {
                    if (serverResult.Fault != null)
                    {
                        ErrorLogger.WriteToDefaultLog(serverResult.Fault.ToString(), EventLogEntryType.Error);
                        throw new Exception(serverResult.Fault.Message);
                    }
                }
            }
            return serverResult;
        }
        /// <summary>
        /// Saves a whole object. For the one concurrency fault tested below it does not throw. It
        /// returns the ServerResult with Fault still set, so callers must check Fault to learn that
        /// the save did not happen.
        /// </summary>
        public static ServerResult PersistObject(CoreApplicationServer server, IDataServiceObject objectToSave)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            ServerResult serverResult = null;
            lock (lockObject)
            {

                serverResult = ClientServerConnection.Instance.ServiceRequest(server.ApplicationServerUri, typeof(IDataServiceEngine).FullName, "PersistObject", new object[] { objectToSave });
                if (serverResult != null)
                {

                    if (serverResult.Fault != null)
                    {
                        // We should avoid this specific error because it is a concurrency error that will prevent a re-save with changes after a user re-loads the object
                        if (!serverResult.Fault.Message.Contains("Cannot save.The object has changed since you last loaded it"))
                        {
                            ErrorLogger.WriteToDefaultLog(serverResult.Fault.ToString(), EventLogEntryType.Error);
                            throw new Exception(serverResult.Fault.Message);
                        }
                        else
                        {
                            // Still recorded in the log, but at Information level rather than
                            // Error.
                            ErrorLogger.WriteToDefaultLog(serverResult.Fault.ToString(), EventLogEntryType.Information);
                        }
                    }
                }
            }
            return serverResult;
        }

        /// <summary>
        /// Deletes the object with the given key, with the same fault handling as UpdateObject. The
        /// ServerResult is returned for the caller to inspect.
        /// </summary>
        public static ServerResult DeleteObject(CoreApplicationServer server, ObjectKey objectKeyToDelete)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            ServerResult serverResult = null;
            lock (lockObject)
            {

                serverResult = ClientServerConnection.Instance.ServiceRequest(server.ApplicationServerUri, typeof(IDataServiceEngine).FullName, "DeleteObject", new object[] { objectKeyToDelete });
                if (serverResult != null)
                {

                    if (serverResult.Fault != null)
                    {
                        ErrorLogger.WriteToDefaultLog(serverResult.Fault.ToString(), EventLogEntryType.Error);
                        throw new Exception(serverResult.Fault.Message);
                    }
                }
            }
            return serverResult;
        }
    }
}
