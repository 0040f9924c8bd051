/*
 * Tests the extended data context in two ways. Deleting a row that another context has already
 * deleted should report no conflicts. The submit-level and per-entity events should fire the
 * expected number of times. Only the Events test subscribes the handlers below, so the counters
 * and captured entities come from its three submits: one insert, one update and one delete.
 */
using System;
using System.Linq;
using NUnit.Framework;

namespace PriviNex.LINQ2SQLExtensions.UnitTests
{
    [TestFixture]
    public class ExtendedDataContextTests
    {
        /// <summary>
        /// Each holds the entity at index 0 of the last matching event's list.
        /// </summary>
        Entity _insertedEntity;
        Entity _updatedEntity;
        Entity _deletedEntity;

        int _onUpdatedCount;
        int _onInsertedCount;
        int _onDeletedCount;

        /// <summary>
        /// Raised once per SubmitChanges call, so Events expects 3 of each.
        /// </summary>
        int _onPreSubmitCount;
        int _onPostSubmitCount;

        void context_OnPreSubmitChanges(object sender, EventArgs e)
        {
            _onPreSubmitCount++;
        }

        private void context_OnPostSubmitChanges(object sender, DataChangesEventArgs e)
        {
            _onPostSubmitCount++;
        }

        private void context_OnEntitiesUpdated(object sender, EntitiesEventArgs e)
        {
            _onUpdatedCount++;
            // Reading index 0 throws if the event list is empty. In Events each submit changes
            // exactly one invoice.
            _updatedEntity = e.Entities[0];
        }

        private void context_OnEntitiesInserted(object sender, EntitiesEventArgs e)
        {
            _onInsertedCount++;
            _insertedEntity = e.Entities[0];
        }

        private void context_OnEntitiesDeleted(object sender, EntitiesEventArgs e)
        {
            _onDeletedCount++;
            _deletedEntity = e.Entities[0];
        }

        [Test]
        public void DeleteDeletedEntity()
        {
            #region INITIALIZE DATABASE
            TestClassesDataContext context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();
            #endregion

            #region Scenario 01
            Invoice inv1 = new Invoice()
            {
                Raised = DateTime.Now,
                InvoiceID = "INV001"
            };

            context.Invoices.InsertOnSubmit(inv1);
            context.SubmitChanges();
            // Reads the invoice back through the query. After ClearTestData it is the only row.
            inv1 = context.Invoices.First();
            context.Invoices.DeleteOnSubmit(inv1);

            var context2 = DataContextFactory.INSTANCE.GetNewDataContext();

            // inv2 is fetched into context2 before context commits the delete, so context2 still
            // tracks a row that is gone by the time it submits.
            Invoice inv2 = (Invoice)inv1.GetOnContext(context2);

            context.SubmitChanges();

            context2.Invoices.DeleteOnSubmit(inv2);

            // Deleting the already deleted row must produce zero conflicts rather than a
            // concurrency conflict.
            Assert.AreEqual(0, context2.SubmitChanges().Conflicts.Count);


            #endregion
        }

        [Test]
        public void Events() 
        {
            #region INITIALIZE DATABASE
            TestClassesDataContext context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();
            #endregion

            // All five handlers are attached before any submit, so every event from the three
            // submits below is counted.
            context.OnEntitiesDeleted += new EventHandler<EntitiesEventArgs>(context_OnEntitiesDeleted);
            context.OnEntitiesInserted += new EventHandler<EntitiesEventArgs>(context_OnEntitiesInserted);
            context.OnEntitiesUpdated += new EventHandler<EntitiesEventArgs>(context_OnEntitiesUpdated);
            context.OnPostSubmitChanges += new EventHandler<DataChangesEventArgs>(context_OnPostSubmitChanges);
            context.OnPreSubmitChanges += new EventHandler<EventArgs>(context_OnPreSubmitChanges);

            #region Scenario 01
            Invoice inv1 = new Invoice()
            {
                Raised = DateTime.Now,
                InvoiceID = "INV001"
            };

            context.Invoices.InsertOnSubmit(inv1);
            context.SubmitChanges();
            
            inv1.Description = "New Desc";
            context.SubmitChanges();

            context.Invoices.DeleteOnSubmit(inv1);
            context.SubmitChanges();

            // Each per-entity event should deliver the same tracked instance inv1, not a copy.
            Assert.AreEqual(_deletedEntity, inv1);
            Assert.AreEqual(_insertedEntity, inv1);
            Assert.AreEqual(_updatedEntity, inv1);

            Assert.AreEqual(1, _onDeletedCount);
            Assert.AreEqual(1, _onInsertedCount);
            Assert.AreEqual(1, _onUpdatedCount);
            // The pre and post events fire for every SubmitChanges call, so 3 here, while each
            // per-entity event fires once.
            Assert.AreEqual(3, _onPreSubmitCount);
            Assert.AreEqual(3, _onPostSubmitCount);

            #endregion

        
        }
    }
}
