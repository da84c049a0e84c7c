using System;
using System.Collections.Generic;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// Makes the catalog and footprint stores of the active database mode. A store is made once
    /// per mode and connection context and handed out again for the same context, so the LISP
    /// functions and the catalog grid share the connection of the primary catalog.
    /// </summary>
    public class CatalogStoreFactory
    {
        private static CatalogStoreFactory _instance;
        private readonly List<CatalogStore> _catalogStores = new List<CatalogStore>();
        private readonly List<FootprintStore> _footprintStores = new List<FootprintStore>();
        private readonly Dictionary<DbStoreMode, CatalogStoreKind> _kinds = new Dictionary<DbStoreMode, CatalogStoreKind>();

        private CatalogStoreFactory()
        {
        }

        public static CatalogStoreFactory Instance
        {
            get { return _instance ?? (_instance = new CatalogStoreFactory()); }
        }

        public DbStoreMode DbMode { get; set; } = DbStoreMode.Access;

        /// <summary>The catalog the browser shows: a .mdb path, or a connection string in SQL Server mode.</summary>
        public string PrimaryDbConnString { get; set; }

        /// <summary>The footprint database: a .mdb path, or a connection string in SQL Server mode.</summary>
        public string FootprintDbConnString { get; set; }

        public ICatalogStore ActiveCatStore
        {
            get { return CreateCatalogStore(DbMode, PrimaryDbConnString); }
        }

        public IFootprintStore ActiveFootprintStore
        {
            get { return CreateFootprintStore(DbMode, FootprintDbConnString); }
        }

        public IQueryBuilder ActiveQueryBuilder
        {
            get { return Kind(DbMode).Builder; }
        }

        public ICatalogStore CreateCatalogStore(string connectionContext)
        {
            return CreateCatalogStore(DbMode, connectionContext);
        }

        public ICatalogStore CreateCatalogStore(DbStoreMode mode, string connectionContext)
        {
            CatalogStoreKind kind = Kind(mode);
            CatalogStore store = _catalogStores.Find(s => s.DbStore.GetType() == kind.StoreType && s.DbStore.ConnectionContext == connectionContext);
            if (store == null)
            {
                store = new CatalogStore(kind.NewDbStore(connectionContext), kind.Builder);
                _catalogStores.Add(store);
            }
            return store;
        }

        public IFootprintStore CreateFootprintStore(string connectionContext)
        {
            return CreateFootprintStore(DbMode, connectionContext);
        }

        public IFootprintStore CreateFootprintStore(DbStoreMode mode, string connectionContext)
        {
            CatalogStoreKind kind = Kind(mode);
            FootprintStore store = _footprintStores.Find(s => s.DbStore.GetType() == kind.StoreType && s.DbStore.ConnectionContext == connectionContext);
            if (store == null)
            {
                store = new FootprintStore(kind.NewDbStore(connectionContext), kind.Builder);
                _footprintStores.Add(store);
            }
            return store;
        }

        /// <summary>A validator that compares a database with the template database at templatePath.</summary>
        public AceDatabaseValidator CreateAceDatabaseValidator(string templatePath)
        {
            return CreateAceDatabaseValidator(DbMode, templatePath);
        }

        public AceDatabaseValidator CreateAceDatabaseValidator(DbStoreMode mode, string templatePath)
        {
            CatalogStoreKind kind = Kind(mode);
            return new AceDatabaseValidator(string.IsNullOrEmpty(templatePath) ? null : kind.NewDbStore(templatePath));
        }

        private CatalogStoreKind Kind(DbStoreMode mode)
        {
            CatalogStoreKind kind;
            if (!_kinds.TryGetValue(mode, out kind))
            {
                kind = mode == DbStoreMode.SQLServer
                    ? new CatalogStoreKind(typeof(SqlServerDbStore), new SqlServerQueryBuilder(), c => new SqlServerDbStore(c))
                    : new CatalogStoreKind(typeof(AccessDbStore), new AccessQueryBuilder(), c => new AccessDbStore(c));
                _kinds[mode] = kind;
            }
            return kind;
        }

        private class CatalogStoreKind
        {
            internal CatalogStoreKind(Type storeType, QueryBuilder builder, Func<string, DbStore> newDbStore)
            {
                StoreType = storeType;
                Builder = builder;
                NewDbStore = newDbStore;
            }

            internal Type StoreType { get; }
            internal QueryBuilder Builder { get; }
            internal Func<string, DbStore> NewDbStore { get; }
        }
    }
}
