/*
 * Checks optimistic concurrency when two data contexts hold the same invoice. One context commits
 * a Description change. The other then submits its own conflicting change, and the test inspects
 * the conflict reported by SubmitChanges before resolving it and submitting again.
 */
using System;
using System.Linq;
using System.Data.Linq;
using NUnit.Framework;

namespace PriviNex.LINQ2SQLExtensions.UnitTests
{
    [TestFixture]
    public class ConcurrencyTests
    {
        [Test]
        public void SimpleCustomResolution()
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

            TestClassesDataContext context2 = DataContextFactory.INSTANCE.GetNewDataContext();
            // inv2 is loaded into context2 before context commits "Test", so inv2's original
            // Description stays null.
            Invoice inv2 = (Invoice)inv1.GetOnContext(context2);

            inv1.Description = "Test";
            context.SubmitChanges();

            Assert.AreEqual(null, inv2.Description);
            inv2.Description = "Test2";

            // SubmitChanges here returns a DataChanges result that lists conflicts, and the test
            // reads that list. The expected single member conflict has original null, database
            // "Test" and current "Test2".
            DataChanges changes = context2.SubmitChanges();

            Assert.AreEqual(1, changes.Conflicts.Count);
            ObjectChangeConflict conflict = changes.Conflicts[0];
            Assert.AreEqual(1, conflict.MemberConflicts.Count);
            MemberChangeConflict memberconflict = conflict.MemberConflicts[0];
            Assert.AreEqual(null, memberconflict.OriginalValue);
            Assert.AreEqual("Test", memberconflict.DatabaseValue);
            Assert.AreEqual("Test2", memberconflict.CurrentValue);
            // KeepChanges keeps "Test2" as the value to write, and the following SubmitChanges
            // sends it.
            memberconflict.Resolve(RefreshMode.KeepChanges);

            context2.SubmitChanges();

            #endregion
        }

    
    }
}
