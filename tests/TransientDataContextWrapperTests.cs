/*
 * Tests TransientDataContextWrapper on a new database per test that holds one invoice, A. Edits
 * are recorded on _recorder through the wrapper. Execute replays them on a second TestDataContext
 * and returns the inserts, updates and deletes it applied, and the checks read back through a
 * further context, so only submitted rows are seen. The Private and Stack helpers read the
 * wrapper's operation stack by reflection, to count what was recorded and to check that Execute
 * empties it. New entities are registered while still empty, then filled and persisted, an order
 * the helpers and tests keep.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using NUnit.Framework;
using PriviNex.LINQ2SQLExtentions;

namespace PriviNex.Tests
{
    /// <summary>
    /// Changes are recorded through a wrapper on one context, replayed by Execute on a second and
    /// read back from a third.
    /// </summary>
    [TestFixture]
    public class TransientDataContextWrapperTests
    {
        private string _file;
        private TestDataContext _recorder;
        private TransientDataContextWrapper _wrapper;

        [SetUp]
        public void SetUp()
        {
            _file = TestDataContext.NewDatabase();
            var context = new TestDataContext(_file);
            // A separate context inserts and submits A, so _recorder starts with nothing tracked.
            context.Invoices.InsertOnSubmit(new Invoice { InvoiceID = "A", Description = "start" });
            context.SubmitChanges();
            _recorder = new TestDataContext(_file);
            _wrapper = new TransientDataContextWrapper(_recorder);
        }

        private DataChanges Execute()
        {
            return _wrapper.Execute(new TestDataContext(_file));
        }

        private List<Invoice> Invoices()
        {
            return new TestDataContext(_file).Invoices.OrderBy(i => i.InvoiceID).ToList();
        }

        private Invoice Loaded(string invoiceID)
        {
            return _recorder.Invoices.Single(i => i.InvoiceID == invoiceID);
        }

        private void PersistNew(string invoiceID, string description)
        {
            var invoice = new Invoice();
            _wrapper.RegisterNew(invoice);
            invoice.InvoiceID = invoiceID;
            invoice.Description = description;
            _wrapper.Persist(invoice);
        }

        private static T Private<T>(object owner, string field)
        {
            // Reads a non-public instance field by name; if the name is wrong, GetField returns
            // null and this throws NullReferenceException.
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private DataContextOperationStack Stack()
        {
            return Private<DataContextOperationStack>(_wrapper, "_operationStack");
        }

        [Test]
        public void ANewEntityIsInsertedWithItsValues()
        {
            PersistNew("B", "new");

            var changes = Execute();

            Assert.AreEqual("B", ((Invoice)changes.Inserts.Single()).InvoiceID);
            Assert.AreEqual("new", Invoices()[1].Description);
            // Execute consumes the recorded operations.
            Assert.IsFalse(Stack().HasOperations);
        }

        [Test]
        public void EditsOfALoadedEntityAreReplayedAsAnUpdateAndRecordedOnceEach()
        {
            var invoice = Loaded("A");
            _wrapper.RegisterForChanges(invoice);
            // Registering twice still leaves one queued operation for the single edit, as the
            // count below checks.
            _wrapper.RegisterForChanges(invoice);
            invoice.Description = "changed";

            Assert.AreEqual(1, Private<Queue<DataContextOperationStack.EntityOperation>>(Stack(), "_operationQueue").Count);

            var changes = Execute();

            Assert.AreEqual("changed", ((Invoice)changes.Updates.Single()).Description);
            Assert.AreEqual("changed", Invoices().Single().Description);
        }

        [Test]
        public void ANewChildOfARegisteredParentIsInsertedThroughTheAssociation()
        {
            var invoice = Loaded("A");
            _wrapper.RegisterForChanges(invoice);
            var item = new InvoiceItem();
            _wrapper.RegisterNew(item);
            item.Description = "line";
            // Only the association is set, and the Invoice setter fills InvoiceID; the item is
            // never passed to Persist, yet it is expected to be inserted.
            item.Invoice = invoice;

            Execute();

            var stored = new TestDataContext(_file).InvoiceItems.Single();
            Assert.AreEqual("A", stored.InvoiceID);
            Assert.AreEqual("line", stored.Description);
            // A non-zero key shows that the database generated it and that it was read back.
            Assert.AreNotEqual(0, stored.InvoiceItemID);
        }

        [Test]
        public void NewEntitiesSentAcrossASerializationBoundaryAreEachInserted()
        {
            var serializer = new DataContractSerializer(typeof(InvoiceItem[]));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new[] { new InvoiceItem(), new InvoiceItem() });
            stream.Position = 0;
            // The entity types declare no DataMember, so both received items come back with
            // default fields, including the same key of 0, and no context has seen them.
            var received = (InvoiceItem[])serializer.ReadObject(stream);
            for (var i = 0; i < received.Length; i++)
            {
                _wrapper.RegisterNew(received[i]);
                received[i].InvoiceID = "A";
                received[i].Description = "sent " + i;
                _wrapper.Persist(received[i]);
            }

            Execute();

            // Ordering by the generated key shows that both rows went in, in the order they were
            // persisted.
            CollectionAssert.AreEqual(new[] { "sent 0", "sent 1" },
                new TestDataContext(_file).InvoiceItems.OrderBy(i => i.InvoiceItemID).Select(i => i.Description));
        }

        [Test]
        public void DeleteRemovesTheRow()
        {
            _wrapper.Delete(Loaded("A"));

            var changes = Execute();

            Assert.AreEqual("A", ((Invoice)changes.Deletes.Single()).InvoiceID);
            CollectionAssert.IsEmpty(Invoices());
        }

        [Test]
        public void AFailingSubmitRollsBackAllThatExecuteDid()
        {
            PersistNew("B", "valid");
            var loaded = Loaded("A");
            _wrapper.RegisterForChanges(loaded);
            loaded.Description = "changed";
            // Description is NOT NULL in the table
            var invalid = new Invoice();
            _wrapper.RegisterNew(invalid);
            invalid.InvoiceID = "C";
            _wrapper.Persist(invalid);

            // Execute throws on the insert of C; afterwards the insert of B and the update of A
            // must both be gone too, and the stack must be empty.
            Assert.Catch(() => Execute());

            Assert.AreEqual("A start", string.Join(", ", Invoices().Select(i => i.InvoiceID + " " + i.Description)));
            Assert.IsFalse(Stack().HasOperations);
        }

        [Test]
        public void PersistWithoutRegisterNewFailsOnExecute()
        {
            _wrapper.Persist(new Invoice { InvoiceID = "B", Description = "unregistered" });

            // Persist accepts the unregistered entity, and the failure appears only at Execute, as
            // a KeyNotFoundException, with nothing written.
            Assert.Throws<KeyNotFoundException>(() => Execute());
            Assert.AreEqual(1, Invoices().Count);
        }
    }
}
