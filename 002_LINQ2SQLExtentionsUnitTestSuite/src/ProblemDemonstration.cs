/*
 * Compares plain LINQ to SQL behaviour with EntityOperationRegister in NUnit tests. Each test
 * clears the data and inserts invoice INV001 through the first context, then creates two items. In
 * the solution tests, the items hang off a copy of the invoice loaded into a second context and
 * are registered with a register built on that context. Whether they reach the first context
 * depends on Execute. The problem test assigns the items straight to the invoice tracked by the
 * first context.
 */
using System;
using System.Linq.Expressions;
using System.Linq;
using System.Data.Linq;
using NUnit.Framework;
using PriviNex.LINQ2SQLExtensions;

namespace LINQ2SQLExtentionsUnitTestSuite
{
    [TestFixture]
    public class ProblemDemonstration
    {
        [Test]
        public void CommitChangesSolution()
        {
            var dataContext = DataContextFactory.INSTANCE.GetNewDataContext();
            dataContext.ClearAllData();

            var invoice = new Invoice { Raised = DateTime.Now, InvoiceID = "INV001" };
            dataContext.Invoices.InsertOnSubmit(invoice);
            dataContext.SubmitChanges();

            var assocCtx = DataContextFactory.INSTANCE.GetNewDataContext();
            var gsctx2 = new EntityOperationRegister(assocCtx);
            var invoice1CTX2 = new InvoiceItem();
            var invoice2CTX2 = new InvoiceItem();
            gsctx2.Register(invoice1CTX2);
            gsctx2.Register(invoice2CTX2);
            // Loads a separate copy of INV001 into assocCtx, so the item assignments below change
            // only that context's object graph.
            var invoiceCtx2 = (Invoice) invoice.GetOnContext(assocCtx);
            invoice1CTX2.Invoice = invoice2CTX2.Invoice = invoiceCtx2;
            // The inner assignment gives the second item 100, and its result doubled gives the
            // first item 200.
            invoice1CTX2.Value = (invoice2CTX2.Value = 100) * 2;

            // Applies the registered operations to the first context; the assertion expects both
            // items saved after it submits.
            gsctx2.Execute(dataContext);
            dataContext.SubmitChanges();

            Assert.IsTrue(dataContext.InvoiceItems.Count() == 2);
        }

        [Test]
        public void DiscardChangesProblem()
        {
            var dataContext = DataContextFactory.INSTANCE.GetNewDataContext();
            dataContext.ClearAllData();

            var invoice = new Invoice { Raised = DateTime.Now, InvoiceID = "INV001" };
            dataContext.Invoices.InsertOnSubmit(invoice);
            dataContext.SubmitChanges();

            var invoice1CTX2 = new InvoiceItem();
            // Adding the item to an invoice tracked by dataContext puts it in that invoice's
            // EntitySet, so SubmitChanges inserts it without any InsertOnSubmit call.
            invoice1CTX2.Invoice = invoice;
            invoice1CTX2.Value = 100;

            var invoice2CTX2 = new InvoiceItem();
            invoice2CTX2.Invoice = invoice;
            invoice2CTX2.Value = 200;
            
            dataContext.SubmitChanges();

            Assert.AreEqual(2, dataContext.InvoiceItems.Count());
        }

        [Test]
        public void DiscardChangesSolution()
        {
            var dataContext = DataContextFactory.INSTANCE.GetNewDataContext();
            dataContext.ClearAllData();

            var invoice = new Invoice { Raised = DateTime.Now, InvoiceID = "INV001" };
            dataContext.Invoices.InsertOnSubmit(invoice);
            dataContext.SubmitChanges();

            var assCtx = DataContextFactory.INSTANCE.GetNewDataContext();
            var gsctx2 = new EntityOperationRegister(assCtx);
            var invoice1CTX2 = new InvoiceItem();
            var invoice2CTX2 = new InvoiceItem();
            gsctx2.Register(invoice1CTX2);
            gsctx2.Register(invoice2CTX2);
            var invoiceCtx2 = (Invoice)invoice.GetOnContext(assCtx);
            invoice1CTX2.Invoice = invoice2CTX2.Invoice = invoiceCtx2;
            invoice1CTX2.Value = (invoice2CTX2.Value = 100) * 2;
            // Execute is never called, so this submit is expected to save no items.
            dataContext.SubmitChanges();

            Assert.IsTrue(dataContext.InvoiceItems.Count() == 0);
        }
    }
}
