/*
 * Records the ObjectIds of objects appended, erased or modified in one AutoCAD database between
 * BeginMonitoring and EndMonitoring by handling that database's events. Ids pile up with repeats,
 * and DirtyEntitIds hands them out without duplicates. Only one database is watched at a time; a
 * second BeginMonitoring is ignored until EndMonitoring runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    public class DatabaseMonitor
    {
        #region private fields

        private Autodesk.AutoCAD.DatabaseServices.Database m_database;
        /// <summary>
        /// Can hold the same id several times, for example once when appended and again when
        /// modified.
        /// </summary>
        private Collection<ObjectId> m_dirtyEntityIds = new Collection<ObjectId>();
        #endregion

        #region constructors
        public DatabaseMonitor() { }
        #endregion

        #region public properties

        /// <summary>
        /// Distinct runs on every enumeration, so each read reflects the current contents.
        /// </summary>
        public IEnumerable<ObjectId> DirtyEntitIds { get { return m_dirtyEntityIds.Distinct(); } }
        #endregion

        #region public methods
        public void BeginMonitoring(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            // Returning early keeps handlers from being attached twice to the same or another
            // database.
            if (m_database != null) return;
            if (db == null) return;

            m_database = db;
            // Ids are cleared only when monitoring starts, so they stay readable after
            // EndMonitoring.
            ClearEntities();

            m_database.ObjectAppended += new ObjectEventHandler(ObjectAppendedHandler);
            m_database.ObjectErased += new ObjectErasedEventHandler(ObjectErasedHandler);
            m_database.ObjectModified += new ObjectEventHandler(ObjectModifiedHandler);
        }

        public void EndMonitoring()
        {
            if (m_database == null) return;

            // A new delegate for the same instance method compares equal to the one added, so this
            // removes the earlier subscription.
            m_database.ObjectAppended -= new ObjectEventHandler(ObjectAppendedHandler);
            m_database.ObjectErased -= new ObjectErasedEventHandler(ObjectErasedHandler);
            m_database.ObjectModified -= new ObjectEventHandler(ObjectModifiedHandler);

            m_database = null;
        }

        public void ClearEntities()
        {
            m_dirtyEntityIds.Clear();
        }
        #endregion

        #region private methods
        private void ObjectAppendedHandler(object sender, ObjectEventArgs e)
        {
            // Every database object is recorded, not just entities; callers filter the ids.
            m_dirtyEntityIds.Add(e.DBObject.Id);
        }

        private void ObjectErasedHandler(object sender, ObjectErasedEventArgs e)
        {
            m_dirtyEntityIds.Add(e.DBObject.Id);
        }

        private void ObjectModifiedHandler(object sender, ObjectEventArgs e)
        {
            m_dirtyEntityIds.Add(e.DBObject.Id);
        }
        #endregion

    }
}
