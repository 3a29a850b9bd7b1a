using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ACVS.Enterprise.Common.Services;
using Renvenor.Database;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;
using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.DataServiceLayer;
using Watchdog.NextGenConnectedProgram.Common.Objects;
using Xunit;

namespace Watchdog.Tests
{
    public class DatabaseTests
    {
        private static readonly CoreApplicationServer Server = ApplicationServerClient.Instance.ApplicationServer;
        private readonly DbDataSet<VideoServerObject> set;

        public DatabaseTests()
        {
            Store.Connect();
            set = new DbDataSet<VideoServerObject>();
        }

        private static int[] StoredIds()
        {
            return ((DataServiceCollection)ClientServerConnection.Instance.FindCollection(typeof(VideoServerObject), null)).Select(s => s.ObjectID).ToArray();
        }

        private static ExpressionProprtiesList<VideoServerObject> Where(string name, string userId)
        {
            return new ExpressionProprtiesList<VideoServerObject>
            {
                Tuple.Create<Expression<Func<VideoServerObject, object>>, object>(s => s.Name, name),
                Tuple.Create<Expression<Func<VideoServerObject, object>>, object>(s => s.UserID, userId)
            };
        }

        [Fact]
        public void DataSet_AddsCountsIndexesAndFindsAServer()
        {
            int before = set.Count;

            VideoServerObject added = set.AddAndGet(new VideoServerObject { ServerCamerasOnly = true, IsSecureConnection = false });

            Assert.Equal(before + 1, set.Count);
            Assert.True(added.ServerCamerasOnly && !added.IsSecureConnection);
            Assert.Equal(before, set.IndexOf(added));
            Assert.Equal(added.ObjectKey, set[before].ObjectKey);
            bool contained = set.Contains(added);
            Assert.True(contained);
        }

        [Fact]
        public void Add_CreatesANewServerOrSavesAStoredOne()
        {
            int before = set.Count;

            set.Add(new VideoServerObject { ServerCamerasOnly = true });
            VideoServerObject added = set[before];
            added.ServerCamerasOnly = false;
            set.Add(added);

            Assert.Equal(before + 1, set.Count);
            Assert.False(set[before].ServerCamerasOnly);
        }

        [Fact]
        public void TakeAndCopyTo_FollowTheStoreOrder()
        {
            for (int i = 0; i < 4; i++)
            {
                set.Add(new VideoServerObject());
            }
            int[] ids = StoredIds();
            var copy = new VideoServerObject[3];

            set.CopyTo(copy, 1);

            Assert.Equal(ids.Take(3), set.Take(3).Select(s => s.ObjectID));
            Assert.Equal(ids.Skip(2).Take(2), set.Take(2, 2).Select(s => s.ObjectID));
            Assert.Equal(ids.Skip(1).Take(2), set.Take(1, 2).Select(s => s.ObjectID));
            Assert.Null(copy[0]);
            Assert.Equal(ids.Take(2), copy.Skip(1).Select(s => s.ObjectID));
        }

        [Fact]
        public void Update_WritesTheDeclaredPropertiesToTheStore()
        {
            VideoServerObject server = set.AddAndGet(new VideoServerObject { ServerCamerasOnly = false });
            server.ServerCamerasOnly = true;

            set.Update(server);

            Assert.True(((VideoServerObject)ClientServerConnection.Instance.FindObject(server.ObjectKey)).ServerCamerasOnly);
        }

        [Fact]
        public void Update_WritesTheOtherPropertiesWhenAGetterThrows()
        {
            var probes = new DbDataSet<Probe>();
            Probe probe = probes.AddAndGet(new Probe());
            probe.Level = 5;

            probes.Update(probe);

            Assert.Equal(5, ((Probe)ClientServerConnection.Instance.FindObject(probe.ObjectKey)).Level);
        }

        [Fact]
        public void CachedIndexer_ReadsTheStoreAgainAfterALostConnection()
        {
            DbContext.IsCacheEnabled = true;
            DbDataSet<VideoServerObject> cached;
            try
            {
                cached = new DbDataSet<VideoServerObject>();
            }
            finally
            {
                DbContext.IsCacheEnabled = false;
            }
            VideoServerObject added = Store.Server(1);
            int last = StoredIds().Length - 1;
            ClientServerConnection.Instance.Dispose();
            try
            {
                Assert.Throws<DbDataSetException>(() => cached[last]);
            }
            finally
            {
                Store.Connect();
            }

            Assert.Equal(added.ObjectKey, cached[last].ObjectKey);
        }

        [Fact]
        public void RemoveAndRemoveAt_DeleteFromTheStore()
        {
            VideoServerObject first = set.AddAndGet(new VideoServerObject());
            VideoServerObject second = set.AddAndGet(new VideoServerObject());
            int before = set.Count;

            Assert.True(set.Remove(first));
            set.RemoveAt(set.IndexOf(second));

            Assert.Equal(before - 2, set.Count);
            bool contained = set.Contains(first);
            Assert.False(contained);
            Assert.Equal(-1, set.IndexOf(second));
            Assert.DoesNotContain(second.ObjectID, StoredIds());
        }

        [Fact]
        public void Clear_RemovesEveryServer()
        {
            set.Add(new VideoServerObject());

            set.Clear();

            Assert.Empty(StoredIds());
        }

        [Fact]
        public void FindBy_MatchesEverySelectedPropertyOrGivesNull()
        {
            VideoServerObject server = Store.Server(1);

            Assert.Equal(new[] { server.ObjectKey }, set.FindBy(Where(server.Name, "admin")).Select(s => s.ObjectKey));
            Assert.Null(set.FindBy(Where(server.Name, "guest")));
            var disabled = Where(server.Name, "admin");
            disabled.Add(Tuple.Create<Expression<Func<VideoServerObject, object>>, object>(s => s.Enabled, false));
            Assert.Null(set.FindBy(disabled));
            disabled.Add(Tuple.Create<Expression<Func<VideoServerObject, object>>, object>(s => s.Name.ToUpper(), "X"));
            Assert.Throws<ArgumentException>(() => set.FindBy(disabled));
        }

        [Fact]
        public void StoreChanges_RaiseTheFourEvents()
        {
            var raised = new List<string>();
            set.ObjectCreatedEvent += (s, e) => raised.Add("created");
            set.ObjectChangedEvent += (s, e) => raised.Add("changed");
            set.ObjectDeletingEvent += (s, e) => raised.Add("deleting");
            set.ObjectDeletedEvent += (s, e) => raised.Add("deleted");

            VideoServerObject server = set.AddAndGet(new VideoServerObject());
            set.Update(server);
            set.Remove(server);

            Assert.Equal(new[] { "created", "changed", "deleting", "deleted" }, raised.Distinct());
        }

        [Fact]
        public void Members_ThrowWhileTheConnectionIsSuspended()
        {
            VideoServerObject server = set.AddAndGet(new VideoServerObject());
            var members = new Dictionary<string, Action>
            {
                { "Add", () => set.Add(new VideoServerObject()) },
                { "AddAndGet", () => set.AddAndGet(new VideoServerObject()) },
                { "Count", () => set.Count.ToString() },
                { "indexer", () => set[0].ToString() },
                { "Contains", () => set.Contains(server) },
                { "IndexOf", () => set.IndexOf(server) },
                { "CopyTo", () => set.CopyTo(new VideoServerObject[1], 0) },
                { "Take(count)", () => set.Take(1) },
                { "Take(start, count)", () => set.Take(0, 1) },
                { "Update", () => set.Update(server) },
                { "Remove", () => set.Remove(server) },
                { "RemoveAt", () => set.RemoveAt(0) },
                { "Clear", () => set.Clear() },
                { "FindBy", () => set.FindBy(Where(server.Name, "admin")) }
            };
            var silent = new List<string>();

            ClientServerConnection.Instance.Dispose();
            try
            {
                foreach (KeyValuePair<string, Action> member in members)
                {
                    if (!(Record.Exception(member.Value) is DbDataSetException))
                    {
                        silent.Add(member.Key);
                    }
                }
            }
            finally
            {
                Store.Connect();
            }

            Assert.Empty(silent);
        }

        [Fact]
        public void Manager_CreatesSavesFindsUpdatesAndDeletesInTheStore()
        {
            var created = ClientServerConnectionManager.CreateObject<VideoServerObject>(Server);
            created.Name = Guid.NewGuid().ToString();
            var key = (ObjectKey)ClientServerConnectionManager.PersistObject(Server, created).OperationResult;
            var byName = new object[] { created.Name };

            Assert.Equal(key, ClientServerConnectionManager.FindObject<VideoServerObject>(Server, "Name = ?", byName).ObjectKey);
            ClientServerConnectionManager.UpdateObject(Server, key, new[] { "UserID" }, new object[] { "operator" });
            Assert.Equal("operator", ClientServerConnectionManager.FindCollection<VideoServerObject>(Server, "Name = ?", byName).Cast<VideoServerObject>().Single().UserID);
            ClientServerConnectionManager.DeleteObject(Server, key);
            Assert.Null(ClientServerConnectionManager.FindObject<VideoServerObject>(Server, key));
        }

        [Fact]
        public void Manager_RefusesNoServerAndNullWhereArguments()
        {
            var noArg = new object[] { null };

            Assert.Throws<ArgumentNullException>(() => ClientServerConnectionManager.FindCollection<VideoServerObject>(null, null, null));
            Assert.Throws<ArgumentNullException>(() => ClientServerConnectionManager.FindObject<VideoServerObject>(null, null, null));
            Assert.Throws<ArgumentNullException>(() => ClientServerConnectionManager.PersistObject(null, new VideoServerObject()));
            Assert.Throws<ArgumentNullException>(() => ClientServerConnectionManager.FindCollection<VideoServerObject>(Server, "Name = ?", null));
            Assert.Throws<ArgumentNullException>(() => ClientServerConnectionManager.FindObject<VideoServerObject>(Server, "Name = ?", null));
            Assert.Throws<ArgumentNullException>(() => ClientServerConnectionManager.FindCollection<VideoServerObject>(Server, "Name = ?", noArg));
            Assert.Throws<ArgumentNullException>(() => ClientServerConnectionManager.FindObject<VideoServerObject>(Server, "Name = ?", noArg));
        }

        [Fact]
        public void Manager_TurnsAStoreFaultIntoAnException()
        {
            var missing = new ObjectKey(typeof(VideoServerObject), int.MaxValue);

            Exception fault = Assert.Throws<Exception>(() => ClientServerConnectionManager.UpdateObject(Server, missing, new[] { "Name" }, new object[] { "x" }));
            Assert.Equal("Object not found.", fault.Message);
            Assert.Throws<Exception>(() => ClientServerConnectionManager.DeleteObject(Server, missing));
            Assert.Throws<Exception>(() => ClientServerConnectionManager.PersistObject(Server, null));
        }

        [Fact]
        public void Manager_ReturnsTheObjectChangedFaultOfPersist()
        {
            ObjectKey key = Store.Server(1).ObjectKey;
            var older = ClientServerConnectionManager.FindObject<VideoServerObject>(Server, key);
            var newer = ClientServerConnectionManager.FindObject<VideoServerObject>(Server, key);
            newer.UserID = "newer";
            ClientServerConnectionManager.PersistObject(Server, newer);
            older.UserID = "older";

            ServerResult result = ClientServerConnectionManager.PersistObject(Server, older);

            Assert.Contains("Cannot save.The object has changed since you last loaded it", result.Fault.Message);
            Assert.Equal("newer", ClientServerConnectionManager.FindObject<VideoServerObject>(Server, key).UserID);
        }

        public class Probe : DataServiceObject
        {
            public int Level
            {
                get { return (int)(this["Level"] ?? 0); }
                set { this["Level"] = value; }
            }

            // Throws while no note is set.
            public int NoteLength
            {
                get { return ((string)this["Note"]).Length; }
            }
        }
    }
}
