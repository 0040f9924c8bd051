/*
 * NUnit tests that drive EntityOperationRegister through insert, update and delete of Parent and
 * Child rows, each test in several stages. Every register is built on its own fresh data context
 * from DataContextFactory.INSTANCE, but its work is applied by passing a second context to
 * Execute. That second context is emptied with ClearTestData at the start of each test and later
 * queried for the asserts. Later stages create a new register and call Get on an entity the
 * previous register persisted, then change, associate or delete it and call Execute again.
 */
namespace PriviNex.LINQ2SQLExtensions.UnitTests
{
    using System;
    using System.Linq;

    using NUnit.Framework;

    using PriviNex.LINQ2SQLExtensions;

    /// <summary>
    /// Every test opens with the same steps: a register on one context, a separate asserting
    /// context cleared of test data, then a Parent inserted and executed. So counts start from an
    /// empty table and each test stands alone.
    /// </summary>
    [TestFixture]
    public class DataContextTests
    {
        /// <summary>
        /// The simplest path: Register, then Insert, then Execute writes one Parent row.
        /// </summary>
        [Test]
        public void NewParent()
        {
            // Execute
            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            // Clearing happens on the context that is later passed to Execute, not on the
            // register's own context. The asserts therefore see only rows written in this test.
            context.ClearTestData();

            // Register returns the entity, so it can be handed straight to Insert.
            var parent = reg.Register(new Parent { Name = "New" });
            reg.Insert(parent);
            reg.Execute(context);
            
            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Parents.SingleOrDefault(p => p.Name == "New"));
        }

        /// <summary>
        /// Checks that rows reached only through an association are written. The child in the
        /// second stage is never passed to Insert, and the new parent in the third stage is reached
        /// by reassigning the child's Parent.
        /// </summary>
        [Test]
        public void NewParentByAssociation()
        {
            // Execute
            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();

            var parent = reg.Register(new Parent { Name = "New" });
            reg.Insert(parent);
            reg.Execute(context);
            
            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Parents.SingleOrDefault(p => p.Name == "New"));

            var reg2 = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            // Get brings the parent persisted by the first register into this second register, so
            // the child below can point at it.
            parent = reg2.Get(parent);

            var child = new Child { Parent = parent, Name = "New" };
            // Only Register is called for the child, with no Insert. The expected Childs count of
            // 1 shows Execute writes it because of its link to the fetched parent.
            reg2.Register(child);
            reg2.Execute(context);

            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.AreEqual(1, context.Childs.Count());

            var reg3 = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            child = reg3.Get(child);

            // A blank Parent, with Name left unset, is registered and inserted. Then the existing
            // child is moved onto it, so Execute must add the second parent and update the child's
            // reference, leaving 2 parents and still 1 child.
            parent = new Parent();

            reg3.Register(parent);
            reg3.Insert(parent);

            child.Parent = parent;

            reg3.Execute(context);

            // Assert state
            Assert.AreEqual(2, context.Parents.Count());
            Assert.AreEqual(1, context.Childs.Count());
        }

        /// <summary>
        /// An entity that was registered and then deleted, without ever being inserted or
        /// persisted, must leave no row behind.
        /// </summary>
        [Test]
        public void DeleteNewButNotInserted()
        {
            // Execute
            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();

            var parent = reg.Register(new Parent { Name = "New" });
            reg.Delete(parent);
            reg.Execute(context);
            
            // Assert state
            Assert.AreEqual(0, context.Parents.Count());
        }

        [Test]
        public void DeleteNewAndInsertedPreExecute()
        {
            // Execute
            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();

            var parent = reg.Register(new Parent { Name = "New" });
            reg.Insert(parent);
            // Insert followed by Delete on the same unsaved entity before Execute is expected to
            // cancel out to zero rows.
            reg.Delete(parent);
            reg.Execute(context);
            
            // Assert state
            Assert.AreEqual(0, context.Parents.Count());
        }

        /// <summary>
        /// An update needs no further register call after Get. Changing a property of the fetched
        /// entity is enough for Execute to write it.
        /// </summary>
        [Test]
        public void EditParent()
        {
            // Execute
            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();

            var parent = reg.Register(new Parent { Name = "New" });
            reg.Insert(parent);
            reg.Execute(context);
                      
            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Parents.SingleOrDefault(p => p.Name == "New"));

            var reg2 = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            parent = reg2.Get(parent);

            // Only the Name changes here. The assert looks up "Edit" to confirm the existing row
            // was updated, with the count still 1 rather than 2.
            parent.Name = "Edit";
            reg2.Execute(context);

            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Parents.SingleOrDefault(p => p.Name == "Edit"));
        }

        /// <summary>
        /// Deletes a row that an earlier register persisted. The entity must first be brought into
        /// the new register with Get before Delete.
        /// </summary>
        [Test]
        public void DeleteParent()
        {
            // Execute
            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();

            var parent = reg.Register(new Parent { Name = "New" });
            reg.Insert(parent);
            reg.Execute(context);
                      
            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Parents.SingleOrDefault(p => p.Name == "New"));

            var reg2 = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            reg2.Delete(reg2.Get(parent));
            reg2.Execute(context);

            // Assert state
            Assert.AreEqual(0, context.Parents.Count());
        }

        /// <summary>
        /// Assigns a lookup row taken from a different context to the parent. Unlike the other
        /// tests, this register is built on a context kept in a variable, context2, so the
        /// Nationality can be queried from that same context.
        /// </summary>
        [Test]
        public void PopulateAssociation()
        {
            // Execute
            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();

            var parent = reg.Register(new Parent { Name = "New" });
            reg.Insert(parent);
            reg.Execute(context);
                      
            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Parents.SingleOrDefault(p => p.Name == "New"));

            var context2 = DataContextFactory.INSTANCE.GetNewDataContext();
            var reg2 = new EntityOperationRegister(context2);

            parent = reg2.Get(parent);
            // The Nationality object comes from context2, the register's own context, while
            // Execute below writes through context.
            parent.Nationality = context2.Nationalities.SingleOrDefault(n => n.Text == "British");
            reg2.Execute(context);

            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            parent = context.Parents.SingleOrDefault(p => p.Name == "New");
            Assert.IsNotNull(parent);
            // The stored reference is compared against the "British" row as loaded through the
            // asserting context. This confirms the association was saved, not just set in memory.
            Assert.AreEqual(context.Nationalities.SingleOrDefault(c => c.Text == "British"), parent.Nationality);
        }

        /// <summary>
        /// Adds a Child to a parent persisted by an earlier register. The child is registered but
        /// not inserted, and is saved through its Parent link.
        /// </summary>
        [Test]
        public void NewChild()
        {
            // Execute
            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();

            var parent = reg.Register(new Parent { Name = "New" });
            reg.Insert(parent);
            reg.Execute(context);
            
            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Parents.SingleOrDefault(p => p.Name == "New"));

            var reg2 = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            parent = reg2.Get(parent);
            // The child is built inline with Parent set to the fetched parent, so the two are
            // linked before Register sees it.
            reg2.Register(new Child { Parent = parent, Name = "New" });
            reg2.Execute(context);

            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.AreEqual(1, context.Childs.Count());
            Assert.IsNotNull(context.Childs.SingleOrDefault(c => c.Name == "New"));
        }

        /// <summary>
        /// Three registers in turn: the first persists the parent, the second the child, and the
        /// third fetches the child with Get and renames it.
        /// </summary>
        [Test]
        public void EditChild()
        {
            // Execute
            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();

            var parent = reg.Register(new Parent { Name = "New" });
            reg.Insert(parent);
            reg.Execute(context);
                      
            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Parents.SingleOrDefault(p => p.Name == "New"));

            var reg2 = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            parent = reg2.Get(parent);
            var child = reg2.Register(new Child { Parent = parent, Name = "New" });
            reg2.Execute(context);

            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.AreEqual(1, context.Childs.Count());
            Assert.IsNotNull(context.Childs.SingleOrDefault(c => c.Name == "New"));

            var reg3 = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            // Get is given the child instance returned by reg2. The rename then applies to the
            // copy this third register handles.
            child = reg3.Get(child);
            child.Name = "Edit";
            reg3.Execute(context);

            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Childs.SingleOrDefault(c => c.Name == "Edit"));
        }

        /// <summary>
        /// A child that is registered and linked to a persisted parent, then deleted before any
        /// Execute, must produce no Childs row.
        /// </summary>
        [Test]
        public void DeleteNotPersistedChild()
        {
            // Execute
            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();

            var parent = reg.Register(new Parent { Name = "New" });
            reg.Insert(parent);
            reg.Execute(context);
                      
            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Parents.SingleOrDefault(p => p.Name == "New"));

            var reg2 = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            parent = reg2.Get(parent);
            var child = reg2.Register(new Child { Parent = parent, Name = "New" });
            // The child is taken out of the parent's Childs collection as well as deleted. At
            // Execute, the fetched parent then no longer holds it in that collection.
            parent.Childs.Remove(child);
            reg2.Delete(child);
            reg2.Execute(context);

            // Assert state
            Assert.AreEqual(0, context.Childs.Count());
        }

        /// <summary>
        /// Same staging as EditChild, with the registers named in a different order: reg3 persists
        /// the parent, reg adds the child, and reg2 deletes it.
        /// </summary>
        [Test]
        public void DeleteChild()
        {
            // Execute
            var reg3 = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            var context = DataContextFactory.INSTANCE.GetNewDataContext();
            context.ClearTestData();

            var parent = reg3.Register(new Parent { Name = "New" });
            reg3.Insert(parent);
            reg3.Execute(context);
                      
            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Parents.SingleOrDefault(p => p.Name == "New"));

            var reg = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            parent = reg.Get(parent);
            var child = reg.Register(new Child { Parent = parent, Name = "New" });
            reg.Execute(context);

            // Assert state
            Assert.AreEqual(1, context.Parents.Count());
            Assert.IsNotNull(context.Childs.SingleOrDefault(c => c.Name == "New"));

            var reg2 = new EntityOperationRegister(DataContextFactory.INSTANCE.GetNewDataContext());
            // Get and Delete are chained on the new register, matching DeleteParent. The child is
            // fetched into reg2 first, then deleted there, and the parent row is left in place.
            reg2.Delete(reg2.Get(child));
            reg2.Execute(context);

            // Assert state
            Assert.AreEqual(0, context.Childs.Count());
        }
    }
}
