/*
 * These tests check ManagedDataContext's SubmitChangesAndResolveConflicts and the DataChanges it
 * returns. Each test starts from a database file holding invoices A and B, both described "start".
 * Conflicts come from two contexts over one file: the first reads, edits and commits, then the
 * second submits from stale originals. The results are checked in the returned DataChanges, in the
 * entities and in a fresh context's read of the file.
 */
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using NUnit.Framework;
using PriviNex.LINQ2SQLExtentions;

namespace PriviNex.Tests
{
    [TestFixture]
    public class ManagedDataContextTests
    {
        private string _file;

        [SetUp]
        public void SetUp()
        {
            _file = TestDataContext.NewDatabase();
            var context = new TestDataContext(_file);
            context.Invoices.InsertAllOnSubmit(new[]
            {
                new Invoice { InvoiceID = "A", Description = "start" },
                new Invoice { InvoiceID = "B", Description = "start" }
            });
            // Seeding uses the plain SubmitChanges, so no events or DataChanges are involved.
            context.SubmitChanges();
        }

        [Test]
        public void SubmitReportsEachChangeAndRaisesTheEventsInOrder()
        {
            var context = new TestDataContext(_file);
            var updated = context.Invoices.Single(i => i.InvoiceID == "A");
            var deleted = context.Invoices.Single(i => i.InvoiceID == "B");
            var inserted = new Invoice { InvoiceID = "C", Description = "new" };
            updated.Description = "changed";
            context.Invoices.DeleteOnSubmit(deleted);
            context.Invoices.InsertOnSubmit(inserted);

            var events = new List<string>();
            DataChanges submitted = null;
            context.OnEntitiesDeleted += (s, e) => events.Add("deleted " + ((Invoice)e.Entities.Single()).InvoiceID);
            context.OnEntitiesUpdated += (s, e) => events.Add("updated " + ((Invoice)e.Entities.Single()).InvoiceID);
            context.OnEntitiesInserted += (s, e) => events.Add("inserted " + ((Invoice)e.Entities.Single()).InvoiceID);
            context.OnSubmitChanges += (s, e) => { events.Add("submitted"); submitted = e.DataChanges; };

            var changes = context.SubmitChangesAndResolveConflicts();

            // The expected order is deletes, updates and inserts, then the submit event last with
            // the whole DataChanges.
            CollectionAssert.AreEqual(new[] { "deleted B", "updated A", "inserted C" , "submitted" }, events);
            Assert.AreSame(changes, submitted);
            CollectionAssert.AreEqual(new[] { deleted }, changes.Deletes);
            CollectionAssert.AreEqual(new[] { updated }, changes.Updates);
            CollectionAssert.AreEqual(new[] { inserted }, changes.Inserts);
            CollectionAssert.IsEmpty(changes.Conflicts);
            // ToList runs the query first, so the string joining in Select happens in memory.
            CollectionAssert.AreEqual(new[] { "A changed", "C new" },
                new TestDataContext(_file).Invoices.OrderBy(i => i.InvoiceID).ToList().Select(i => i.InvoiceID + " " + i.Description));

            // A second submit with nothing pending gives empty lists and raises none of the
            // events, which is why the count stays at 4.
            var nothing = context.SubmitChangesAndResolveConflicts();
            Assert.AreEqual(0, nothing.Inserts.Count + nothing.Updates.Count + nothing.Deletes.Count);
            Assert.AreEqual(4, events.Count);
        }

        [TestCase(RefreshMode.KeepCurrentValues, "mine")]
        [TestCase(RefreshMode.OverwriteCurrentValues, "theirs")]
        public void AnEditMadeMeanwhileIsAConflictResolvedAsAsked(RefreshMode refreshMode, string resolved)
        {
            var first = new TestDataContext(_file);
            var second = new TestDataContext(_file);
            var theirs = first.Invoices.Single(i => i.InvoiceID == "A");
            var mine = second.Invoices.Single(i => i.InvoiceID == "A");
            theirs.Description = "theirs";
            // The second context read A as "start" before this commit, so its update further down
            // no longer matches the row.
            first.SubmitChanges();

            mine.Description = "mine";
            // With KeepCurrentValues, "mine" is kept and written. With OverwriteCurrentValues, the
            // database's "theirs" replaces it. The test cases above pair each mode with the
            // expected result.
            var changes = second.SubmitChangesAndResolveConflicts(refreshMode);

            var conflict = changes.Conflicts.Single();
            Assert.AreSame(mine, conflict.Object);
            var member = conflict.MemberConflicts.Single();
            Assert.AreEqual("Description", member.Member.Name);
            Assert.AreEqual("start", member.OriginalValue);
            Assert.AreEqual("theirs", member.DatabaseValue);
            // the current value is read from the entity, which the resolution has set
            Assert.AreEqual(resolved, member.CurrentValue);
            Assert.IsTrue(conflict.IsResolved);
            Assert.AreEqual(resolved, mine.Description);
            Assert.AreEqual(resolved, new TestDataContext(_file).Invoices.Single(i => i.InvoiceID == "A").Description);
            // A resolved conflict is still listed as an update.
            CollectionAssert.AreEqual(new[] { mine }, changes.Updates);
        }

        [Test]
        public void AnEditBesideTheOneInConflictIsWrittenWithTheResolvedOne()
        {
            var first = new TestDataContext(_file);
            var second = new TestDataContext(_file);
            var theirs = first.Invoices.Single(i => i.InvoiceID == "A");
            var mine = second.Invoices.Single(i => i.InvoiceID == "A");
            var beside = second.Invoices.Single(i => i.InvoiceID == "B");
            theirs.Description = "theirs";
            first.SubmitChanges();

            mine.Description = "mine";
            beside.Description = "beside";
            // B has no conflict, yet the expected file shows it written in the same submit as the
            // resolved A.
            var changes = second.SubmitChangesAndResolveConflicts();

            Assert.AreSame(mine, changes.Conflicts.Single().Object);
            CollectionAssert.AreEqual(new[] { "A mine", "B beside" },
                new TestDataContext(_file).Invoices.OrderBy(i => i.InvoiceID).ToList().Select(i => i.InvoiceID + " " + i.Description));
        }

        [Test]
        public void ARowDeletedMeanwhileIsReportedAsADelete()
        {
            var first = new TestDataContext(_file);
            var second = new TestDataContext(_file);
            var mine = second.Invoices.Single(i => i.InvoiceID == "A");
            first.Invoices.DeleteOnSubmit(first.Invoices.Single(i => i.InvoiceID == "A"));
            first.SubmitChanges();

            mine.Description = "mine";
            var changes = second.SubmitChangesAndResolveConflicts();

            Assert.IsTrue(changes.Conflicts.Single().IsDeleted);
            // The row is gone, so the edited entity is listed under Deletes, and Updates stays
            // empty.
            CollectionAssert.AreEqual(new[] { mine }, changes.Deletes);
            CollectionAssert.IsEmpty(changes.Updates);
        }

        /// <summary>
        /// The subclass shows whether the typed getters include subclasses of the type asked for.
        /// </summary>
        private class LineItem : InvoiceItem { }

        [Test]
        public void TypedGettersKeepTheTypeAndItsSubclasses()
        {
            var changes = new DataChanges();
            var invoice = new Invoice();
            var item = new InvoiceItem();
            var lineItem = new LineItem();
            // Every list gets the same three objects in the same order.
            foreach (var list in new[] { changes.Inserts, changes.Updates, changes.Deletes })
                list.AddRange(new object[] { item, invoice, lineItem });

            // Items come back in list order, item and then lineItem, and the Invoice is left out.
            CollectionAssert.AreEqual(new[] { item, lineItem }, changes.GetInserts<InvoiceItem>());
            CollectionAssert.AreEqual(new[] { item, lineItem }, changes.GetUpdates<InvoiceItem>());
            // Asking for the subclass leaves out the base InvoiceItem.
            CollectionAssert.AreEqual(new[] { lineItem }, changes.GetDeletes<LineItem>());
            CollectionAssert.AreEqual(new[] { invoice }, changes.GetDeletes<Invoice>());
        }
    }
}
