/*
 * NUnit tests for an extended LINQ to SQL data context. One test checks that a second context can
 * delete an invoice another context already deleted, with no conflicts reported. The other test
 * subscribes the private handlers to the context's change events. The handlers count firings and
 * keep the reported entity in fixture fields, which the test then asserts after an insert, an
 * update and a delete.
 */
using System;
using System.Linq;
using NUnit.Framework;
using PriviNex.LINQ2SQLExtensions;

namespace LINQ2SQLExtentionsUnitTestSuite
{
    /// <summary>
    /// Testing of SubmitChanges Method and other methods provided by the extended data context
    /// </summary>
    [TestFixture]
    public class ExtendedDataContextTests
    {
        /// <summary>
        /// Hold element 0 of the entity list from the most recent event of each kind, so it can be
        /// compared with the test's invoice.
        /// </summary>
        private Entity _insertedEntity, _updatedEntity,
            _deletedEntity;
        /// <summary>
        /// Firing counts for each event, checked against exact totals in Events.
        /// </summary>
        private int _onUpdatedCount, _onInsertedCount, _onDeletedCount;
        private int _onPreSubmitCount, _onPostSubmitCount;

        private void context_OnPreSubmitChanges(object sender, EventArgs e)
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
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearAllData();
            var ent = new Invoice
                          {
                              Raised = DateTime.Now,
                              InvoiceID = "INV001"
                          };
            context.Invoices.InsertOnSubmit(ent);
            context.SubmitChanges();
            ent = context.Invoices.First();
            context.Invoices.DeleteOnSubmit(ent);

            var context2 = DataContextFactory.INSTANCE.GetNewDataContext();
            // The second context gets its own handle on the invoice before the first context
            // submits its delete.
            ent = (Invoice)ent.GetOnContext(context2);

            // The row is removed here, so context2's delete targets a row that is already gone.
            // The test expects zero conflicts rather than a failure.
            context.SubmitChanges();
            context2.Invoices.DeleteOnSubmit(ent);
            Assert.AreEqual(0, context2.SubmitChanges().Conflicts.Count);

        }

        [Test]
        public void Events()
        {
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearAllData();

            context.OnEntitiesDeleted += context_OnEntitiesDeleted;
            context.OnEntitiesInserted+= context_OnEntitiesInserted;
            context.OnEntitiesUpdated+= context_OnEntitiesUpdated;
            context.OnPostSubmitChanges += context_OnPostSubmitChanges;
            context.OnPreSubmitChanges+= context_OnPreSubmitChanges;

            var ent = new Invoice
            {
                Raised = DateTime.Now,
                InvoiceID = "INV001"
            };
            context.Invoices.InsertOnSubmit(ent);
            context.SubmitChanges();

            // Editing the attached invoice makes the next submit an update.
            ent.Description = "New Desc";
            context.SubmitChanges();

            context.Invoices.DeleteOnSubmit(ent);
            context.SubmitChanges();

            // The event arguments must carry the very invoice instance the test changed.
            Assert.AreEqual(_deletedEntity, ent);
            Assert.AreEqual(_insertedEntity, ent);
            Assert.AreEqual(_updatedEntity, ent);

            Assert.AreEqual(1, _onDeletedCount);
            Assert.AreEqual(1, _onInsertedCount);
            Assert.AreEqual(1, _onUpdatedCount);

            // Three SubmitChanges calls raise the pre and post events once each, giving 3.
            Assert.AreEqual(3, _onPreSubmitCount);
            Assert.AreEqual(3, _onPostSubmitCount);
        }
    }
}
