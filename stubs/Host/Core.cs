// Stand-in for the absent host framework: keys, results, logging and type lookup.
using System;
using System.Diagnostics;
using System.Linq;

namespace SoftwareHouse.CrossFire.Common.Core
{
    [Serializable]
    public class ObjectIdentifier
    {
        public object[] Values { get; set; }
    }

    /// <summary>
    /// Identifies a stored object by its class and key values; two keys are equal when both are.
    /// </summary>
    [Serializable]
    public class ObjectKey : ObjectIdentifier
    {
        public ObjectKey(Type classType, params object[] values)
        {
            ClassType = classType;
            Values = values;
        }

        public Type ClassType { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as ObjectKey;
            return other != null && other.ClassType == ClassType && (Values ?? new object[0]).SequenceEqual(other.Values ?? new object[0]);
        }

        public override int GetHashCode()
        {
            return (ClassType == null ? 0 : ClassType.GetHashCode()) ^ (Values != null && Values.Length > 0 && Values[0] != null ? Values[0].GetHashCode() : 0);
        }
    }

    public delegate void TraceLevelUpdatedEventHandler(string assemblyName, string switchName, int level);

    /// <summary>
    /// Stands in for the host's event log: each entry is written to standard output.
    /// </summary>
    public class ErrorLogger : IDisposable
    {
        public ErrorLogger(bool traceEnabled)
        {
        }

        public event TraceLevelUpdatedEventHandler TraceLevelUpdatedEvent;

        public static void WriteToDefaultLog(string message, EventLogEntryType type)
        {
            Console.WriteLine("{0}: {1}", type, message);
        }

        public void Dispose()
        {
            TraceLevelUpdatedEvent = null;
        }
    }

    public class ServerResult
    {
        public Exception Fault { get; set; }

        public Exception Exception { get; set; }

        public object OperationResult { get; set; }
    }

    public class TypeManager
    {
        public static TypeManager Instance { get; } = new TypeManager();

        public Type this[string fullName]
        {
            get
            {
                return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            }
        }
    }

    public class ObjectCreatedEventArgs : EventArgs
    {
    }

    public class ObjectChangedEventArgs : EventArgs
    {
    }

    public class ObjectDeletedEventArgs : EventArgs
    {
    }

    public class ObjectDeletingEventArgs : EventArgs
    {
    }
}
