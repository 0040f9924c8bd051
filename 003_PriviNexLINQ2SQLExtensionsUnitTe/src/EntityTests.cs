/*
 * NUnit tests of the Entity extension methods GetOnContext and IsVirgin, run against Invoice. Each
 * test takes its own context from DataContextFactory and calls ClearTestData before anything else.
 * It then either inserts and submits an invoice or leaves it unsaved, and checks what the
 * extension method returns. Every test builds its invoice with the same InvoiceID, INV001, so the
 * tests depend on that clearing step running first.
 */
using System;
using NUnit.Framework;

namespace PriviNex.LINQ2SQLExtensions.UnitTests
{
    /// <summary>
    /// Tests for PriviNex.LINQ2SQLExtensions.Entity
    /// </summary>
    [TestFixture]
    public class EntityTests
    {
        /// <summary>
        /// Ensure GetOnContext returns an Entity with a different ID if we ask for the sam Primary Key in a different context
        /// </summary>
        [Test]
        public void GetOnContext_New()
        {
            TestClassesDataContext dataContextOne = DataContextFactory.INSTANCE.GetNewDataContext();
            dataContextOne.ClearTestData();

            Invoice invoice = new Invoice
            {
                Raised = DateTime.Now,
                InvoiceID = "INV001",
            };

            dataContextOne.Invoices.InsertOnSubmit(invoice);
            dataContextOne.SubmitChanges();

            // The invoice is looked up on a second, newly made context, so the test expects a
            // non-null result that is not equal to the instance dataContextOne inserted.
            Entity actual =  invoice.GetOnContext(DataContextFactory.INSTANCE.GetNewDataContext());
            
            Assert.IsNotNull(actual);
            Assert.AreNotEqual(invoice, actual);
        }

        /// <summary>
        /// Ensure GetOnContext returns an Entity with the same ID if we ask for the sam Primary Key
        /// </summary>
        [Test]
        public void GetOnContext_Same()
        {

            TestClassesDataContext dataContextOne = DataContextFactory.INSTANCE.GetNewDataContext();

            dataContextOne.ClearTestData();

            Invoice invoice = new Invoice
            {
                Raised = DateTime.Now,
                InvoiceID = "INV001",
            };

            dataContextOne.Invoices.InsertOnSubmit(invoice);
            dataContextOne.SubmitChanges();
            // Asking on the same context that inserted the invoice is expected to give back that
            // very instance.
            Assert.AreEqual(invoice, invoice.GetOnContext(dataContextOne));
        }

        [Test]
        public void IsNotVirgin()
        {
            TestClassesDataContext dataContextOne = DataContextFactory.INSTANCE.GetNewDataContext();

            dataContextOne.ClearTestData();

            Invoice invoice = new Invoice
            {
                Raised = DateTime.Now,
                InvoiceID = "INV001",
            };

            dataContextOne.Invoices.InsertOnSubmit(invoice);
            dataContextOne.SubmitChanges();
            // Once SubmitChanges has run, the invoice is expected to count as saved, so IsVirgin
            // returns false.
            Assert.IsFalse(invoice.IsVirgin(dataContextOne));
        }

        [Test]
        public void VirginGetOnContext()
        {
            TestClassesDataContext dataContextOne = DataContextFactory.INSTANCE.GetNewDataContext();

            dataContextOne.ClearTestData();

            Invoice invoice = new Invoice
            {
                Raised = DateTime.Now,
                InvoiceID = "INV001",
            };
            // The invoice is never inserted or submitted, so GetOnContext is expected to find
            // nothing and return null.
            Assert.IsNull(invoice.GetOnContext(dataContextOne));
        }

    }
}
