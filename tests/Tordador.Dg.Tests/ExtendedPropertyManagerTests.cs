/*
 * Saves, renames, deletes and reads extended properties through ExtendedPropertyManager on a
 * trigger, a key and a column of the test database. Each check reloads the object from scratch
 * through LoadDatabase, DatabaseObjectLoader.Load and ExtendedPropertyManager.Load, so the asserts
 * read what the database holds. Save uses each property's Name, Value and OldName. Delete removes
 * a property from the database and from the object's list.
 */
using System.Linq;
using Tordador.Dg.Bll;
using Tordador.Dg.Bo2;
using Xunit;
using static Tordador.Dg.Tests.SqlServerFixture;

namespace Tordador.Dg.Tests
{
    [Collection("SqlServer")]
    public class ExtendedPropertyManagerTests
    {
        [Fact]
        public void SaveUpdatesAddsAndRenamesAndDeleteDrops()
        {
            Trigger trigger = LoadTrigger();
            Assert.Equal("Audit", trigger.ExtendedProperties.Single(p => p.Name == "Description").Value);

            trigger.ExtendedProperties.Single().Value = "Audits inserts";
            // The apostrophe in the value must survive Save, as the later read checks.
            trigger.ExtendedProperties.Add(new ExtendedProperty { Name = "NewProperty1", Value = "it's new" });
            ExtendedPropertyManager.Save(trigger);

            ExtendedProperty added = trigger.ExtendedProperties[1];
            // Putting the current name into OldName before changing Name makes Save rename
            // NewProperty1 to Reviewer.
            added.OldName = added.Name;
            added.Name = "Reviewer";
            ExtendedPropertyManager.Save(trigger);

            var read = LoadTrigger().ExtendedProperties.ToDictionary(p => p.Name, p => p.Value);
            // Two entries show that the rename replaced NewProperty1 instead of adding a third
            // property.
            Assert.Equal(2, read.Count);
            Assert.Equal("Audits inserts", read["Description"]);
            Assert.Equal("it's new", read["Reviewer"]);

            Trigger again = LoadTrigger();
            // Delete takes the property and its owner; the in-memory list shrinks at once, and a
            // fresh load confirms the property is gone from the database too.
            ExtendedPropertyManager.Delete(again.ExtendedProperties.Single(p => p.Name == "Reviewer"), again);
            Assert.Single(again.ExtendedProperties);
            Assert.Equal(new[] { "Description" }, LoadTrigger().ExtendedProperties.Select(p => p.Name));
        }

        [Fact]
        public void KeyPropertyIsSavedAndReadAgain()
        {
            Key key = LoadKey();
            key.ExtendedProperties.Single().Value = "One name per department";
            ExtendedPropertyManager.Save(key);

            Assert.Equal("One name per department", LoadKey().ExtendedProperties.Single(p => p.Name == "Description").Value);
        }

        [Fact]
        public void ObjectWithoutPropertiesGetsAnEmptyPlaceholderOfItsDefaultName()
        {
            Table employee = Find<Table>(LoadDatabase().Tables, "Employee");
            DatabaseObjectLoader.Load(employee);
            Column id = Find<Column>(employee.Columns, "Id");
            // Column Id has no stored property, so Load adds one placeholder named MS_Description
            // with a null value that already names the column at level 2.
            ExtendedPropertyManager.Load(id);

            ExtendedProperty placeholder = id.ExtendedProperties.Single();
            Assert.Equal("MS_Description", placeholder.Name);
            Assert.Null(placeholder.Value);
            Assert.Equal("Id", placeholder.level2_object_name);
            // GetByName returns null for MS_Description even with the placeholder in the list.
            Assert.Null(ExtendedPropertyManager.GetByName("MS_Description", id));
        }

        private static Key LoadKey()
        {
            Table dept = Find<Table>(LoadDatabase().Tables, "Dept");
            DatabaseObjectLoader.Load(dept);
            Key key = Find<Key>(dept.Keys, "UQ_Dept_Name");
            ExtendedPropertyManager.Load(key);
            return key;
        }

        /// <summary>
        /// Reloads Employee from scratch so each call reflects the database; Single requires
        /// Employee to have exactly one trigger.
        /// </summary>
        private static Trigger LoadTrigger()
        {
            Table employee = Find<Table>(LoadDatabase().Tables, "Employee");
            DatabaseObjectLoader.Load(employee);
            var trigger = (Trigger)employee.Triggers.Single();
            ExtendedPropertyManager.Load(trigger);
            return trigger;
        }
    }
}
