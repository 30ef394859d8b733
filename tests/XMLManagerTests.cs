/*
 * Tests XMLManager.SaveToXML by saving small trees to a temp file and reading back the root SES
 * element. One test checks the order and attributes of the item, priority and coupling elements.
 * The other checks that copies shown for a pruned multiple decomposition are left out of the file.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace NewSES_Editor_WPF.Tests
{
    public class XMLManagerTests : TreeTestBase
    {
        /// <summary>
        /// Saves to a new temp file, loads its root element and deletes the file in finally, even
        /// if the save or load fails.
        /// </summary>
        private static XElement save(Entity root)
        {
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(new XMLManager().SaveToXML(file, root));
                return XDocument.Load(file).Root;
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SaveToXMLWritesItemsThenPrioritiesAndCouplingsOfEachRelation()
        {
            Entity root = makeEntity("CAR");
            Relation relation = makeRelation(root, RelType.DECOMPOSITION);
            Entity engine = makeEntity(relation, "ENGINE");
            Relation multiple = makeRelation(engine, RelType.MULTIPLE);
            Entity piston = makeEntity(multiple, "PISTON");
            piston.setModelType(Model.BROADCAST);
            piston.setMembers(4);
            // The items give ENGINE's name as ENGINES, with an "S" added because its relation is a
            // multiple decomposition, so the priority and coupling use that name.
            relation.addPriority(1, "ENGINES");
            relation.addCoupling("CAR", "start", "ENGINES", "in");

            XElement ses = save(root);

            Assert.Equal("SES", ses.Name.LocalName);
            // The decomposition's item is followed by its priority and coupling before the next
            // entity's item; the multiple relation has neither, so its items run on.
            Assert.Equal(new[] { "item", "item", "priority", "coupling", "item", "item", "item" },
                ses.Elements().Select(e => e.Name.LocalName));
            XElement[] items = ses.Elements("item").ToArray();
            // Relation items are named after the parent entity plus "_dec" or "_mdec" and have the
            // type "aspect" or "multiple". The root entity's parent is given as "root".
            Assert.Equal(new[] { "entity", "aspect", "entity", "multiple", "entity" },
                items.Select(e => (string)e.Attribute("type")));
            Assert.Equal(new[] { "root", "CAR", "CAR", "ENGINES", "ENGINES" },
                items.Select(e => (string)e.Attribute("parent")));
            Assert.Equal(new[] { "CAR", "CAR_dec", "ENGINES", "ENGINES_mdec", "PISTON" },
                items.Select(e => (string)e.Attribute("name")));
            // CAR and ENGINES are saved as CM, and PISTON keeps BROADCAST and is the only item
            // with members. Depth counts entity levels 1, 2 and 3 and is left off relations.
            Assert.Equal(new[] { "CM", null, "CM", null, "BROADCAST" },
                items.Select(e => (string)e.Attribute("model")));
            Assert.Equal(new[] { "1", null, "2", null, "3" },
                items.Select(e => (string)e.Attribute("depth")));
            Assert.Equal(new[] { null, null, null, null, "4" },
                items.Select(e => (string)e.Attribute("members")));

            XElement priority = ses.Element("priority");
            // The priority is a "list" whose parent is the relation's item name and whose
            // "selected" holds the number given to addPriority.
            Assert.Equal(new[] { "list", "CAR_dec", "ENGINES", "1" },
                new[] { "type", "parent", "name", "selected" }.Select(a => (string)priority.Attribute(a)));
            XElement coupling = ses.Element("coupling");
            // The first coupling of a relation gets index 1 and selected 0, with its parent set to
            // the relation's item name.
            Assert.Equal(new[] { "line", "CAR_dec", "1", "CAR", "start", "ENGINES", "in", "0" },
                new[] { "type", "parent", "index", "source", "outport", "destin", "inport", "selected" }
                    .Select(a => (string)coupling.Attribute(a)));
        }

        [Fact]
        public void SaveToXMLSkipsTheCopiesOfShownSiblings()
        {
            Entity root = makeEntity("CAR");
            Relation multiple = makeRelation(root, RelType.MULTIPLE);
            Entity wheel = makeEntity(multiple, "WHEEL");
            // The child relation is saved as WHEEL_dec, and no items for a copy follow it.
            makeRelation(wheel, RelType.DECOMPOSITION);
            wheel.setMembers(2);
            multiple.IsPruned = true;
            multiple.buildChildSibling();
            // With 2 members and the relation pruned, a copy of WHEEL is shown beside it while the
            // tree is saved.
            multiple.showSibling();

            XElement ses = save(root);

            // Only the four items of the tree itself are written, and none for the shown copy.
            Assert.Equal(new[] { "CARS", "CARS_mdec", "WHEEL", "WHEEL_dec" },
                ses.Elements("item").Select(e => (string)e.Attribute("name")));
            // Saving leaves the siblings shown, and saving again after hiding them gives the same
            // XML.
            Assert.False(multiple.HideSibling);
            multiple.hideSibling();
            Assert.Equal(ses.ToString(), save(root).ToString());
        }
    }
}
