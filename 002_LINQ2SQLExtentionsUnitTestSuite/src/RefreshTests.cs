/*
 * Checks that a context's cached invoice can go stale and that DataContext.Refresh with
 * OverwriteCurrentValues reloads it. MultipleEntities refreshes a whole table, and SingleEntity
 * refreshes one entity. Each test writes invoices through EntityOperationRegister.Execute. It then
 * loads one invoice into two contexts, changes Description to "v2" on one copy and executes a
 * register on the other context. It asserts that the copies differ until the refresh.
 */
using NUnit.Framework;
using System;
using System.Linq.Expressions;
using PriviNex.LINQ2SQLExtensions;
using System.Data.Linq;

namespace LINQ2SQLExtentionsUnitTestSuite
{
    [TestFixture]
    public class RefreshTests
    {
        [Test]
        public void MultipleEntities()
        {
            var ctx = DataContextFactory.INSTANCE.GetNewDataContext();
            ctx.ClearAllData();
            var i1 = new Invoice { Raised = DateTime.Now, InvoiceID = "INV001",  Description = "v1" };
            var i2 = new Invoice { Raised = DateTime.Now, InvoiceID = "INV002",  Description = "v1" };
            var i3 = new Invoice { Raised = DateTime.Now, InvoiceID = "INV003",  Description = "v1" };

            var eor = new EntityOperationRegister(ctx);
            eor.Register(i1);
            eor.Register(i2);
            eor.Register(i3);
            // The assignment inside the call makes ctx the fresh context the operations were
            // executed on, not the one the register was built with.
            eor.Execute(ctx = DataContextFactory.INSTANCE.GetNewDataContext());

            i1 = (Invoice)i1.GetOnContext(ctx);
            var ctx2 = DataContextFactory.INSTANCE.GetNewDataContext();
            var i1ctx2 = (Invoice)i1.GetOnContext(ctx2);

            // The two contexts have separate identity caches, so the same row gives two distinct
            // objects with equal values.
            Assert.AreNotEqual(i1ctx2, i1);
            Assert.AreEqual(i1ctx2.Description, i1.Description);

            eor = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            i1.Description = "v2";
            eor.Register(i1);
            // The register was built on yet another context but executes against ctx2, the context
            // holding the other copy.
            eor.Execute(ctx2);

            Assert.AreNotEqual(i1ctx2.Description, i1.Description);

            // The Table serves as the enumerable of entities, so every invoice it returns has its
            // current values replaced from the database.
            ctx.Refresh(RefreshMode.OverwriteCurrentValues, ctx.Invoices);

            Assert.AreEqual(i1ctx2.Description, i1.Description);
        }

        [Test]
        public void SingleEntity()
        {
            var ctx = DataContextFactory.INSTANCE.GetNewDataContext();
            ctx.ClearAllData();
            var i1 = new Invoice { Raised = DateTime.Now, InvoiceID = "INV001", Description = "v1" };

            var eor = new EntityOperationRegister(ctx);
            eor.Register(i1);
            eor.Execute(ctx = DataContextFactory.INSTANCE.GetNewDataContext());

            i1 = (Invoice)i1.GetOnContext(ctx);
            var ctx2 = DataContextFactory.INSTANCE.GetNewDataContext();
            var i1ctx2 = (Invoice)i1.GetOnContext(ctx2);

            Assert.AreNotEqual(i1ctx2, i1);
            Assert.AreEqual(i1ctx2.Description, i1.Description);

            eor = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            i1.Description = "v2";
            eor.Register(i1);
            eor.Execute(ctx2);

            Assert.AreNotEqual(i1ctx2.Description, i1.Description);

            ctx.Refresh(RefreshMode.OverwriteCurrentValues, i1);

            Assert.AreEqual(i1ctx2.Description, i1.Description);
        }
    }
}
