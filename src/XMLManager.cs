/*
 * Writes an entity tree to an XML file and rebuilds a tree from such a file. Saving walks the tree
 * depth first and writes a flat list inside a single SES element: one item element for each node
 * that is not a copy, each naming its parent entity, with a relation's priority and coupling
 * elements written right after its own item. Loading reads the elements in file order, so an
 * item's parent has to appear earlier in the file. Parents are looked up by name through
 * Entity.findEntityByName and through a map from each entity to its latest relation. Priorities
 * and couplings are held in DelayPriority and DelayCoupling objects bound to the last relation
 * read, and are applied only once the whole file is in; LoadPESFromXML then marks multiple
 * decompositions as pruned and builds their sibling copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace NewSES_Editor_WPF
{
    class XMLManager
    {
        /// <summary>
        /// Save to xml file with given file name.
        /// </summary>
        /// <param name="file_name"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        public bool SaveToXML(string file_name, Entity root)
        {
            // FileMode.Create overwrites an existing file. A null encoding makes XmlTextWriter
            // write UTF-8. The method always returns true; IO errors surface as exceptions, and the
            // file is closed either way.
            using FileStream fileStream = new FileStream(file_name, FileMode.Create);
            XmlTextWriter writer = new XmlTextWriter(fileStream, null);
            writer.Formatting = Formatting.Indented;

            // Every item, priority and coupling element sits directly inside the one SES element,
            // so the tree is kept only in the parent attributes.
            writer.WriteStartDocument();
            writer.WriteStartElement("SES");
            saveDFS(writer, root);
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();

            return true;
        }
        /// <summary>
        /// DFS searching for whole subtree.
        /// </summary>
        /// <param name="xml_writer"></param>
        /// <param name="node"></param>
        public void saveDFS(XmlTextWriter xml_writer, INode node)
        {
            Entity ent = node as Entity;
            Relation rel = node as Relation;
            // A node that has an Original is a copy. The return comes before the recursion, so
            // neither the copy nor anything under it is written.
            if (node.Original != null)
                return;

            xml_writer.WriteStartElement("item");
            String type = "";

            if (ent != null) type = "entity";
            else if(rel != null)
            {
                if (rel.Type == RelType.DECOMPOSITION) type = "aspect";
                else if(rel.Type == RelType.MULTIPLE) type = "multiple";
                else if (rel.Type == RelType.SPECIALIZATION) type = "specialization";
            }
            // Relation types are written as aspect, multiple or specialization. The loader treats
            // any type value it does not know as a multiple decomposition.
            xml_writer.WriteAttributeString("type", type);

            if (ent != null)
            {
                // The name test comes first. An entity named "Pump_CNTR" is written as CONTROLLED
                // even if its ModelType is ATOMIC.
                if (ent.getName().Contains("_CNTR"))
                    xml_writer.WriteAttributeString("model", "CONTROLLED");
                else if (ent.ModelType == Model.ATOMIC) xml_writer.WriteAttributeString("model", "AM");
                else if (ent.ModelType == Model.COUPLED) xml_writer.WriteAttributeString("model", "CM");
                else if (ent.ModelType == Model.BROADCAST) xml_writer.WriteAttributeString("model", "BROADCAST");
                else if (ent.ModelType == Model.CONTROLLED) xml_writer.WriteAttributeString("model", "CONTROLLED");
            }


            // Write parent node.
            if (node.getParent() == null)
            {
                // The loader maps "root" back to an empty parent name, which makes that entity the
                // root.
                xml_writer.WriteAttributeString("parent", "root");
            }
            else
            {
                // A relation names its owning entity. An entity skips its own relation and names
                // the grandparent entity; on load, that name is turned back into the relation
                // through the entity-to-relation map.
                if (rel != null) xml_writer.WriteAttributeString("parent", rel.getParent().getName());
                else if (ent != null) xml_writer.WriteAttributeString("parent", ent.getParent().getParent().getName());
            }
            xml_writer.WriteAttributeString("name", node.getName());
            // Write node name
            // add to multiple attirbute
            if (ent != null)
            {
                // Members are written only for BROADCAST and CONTROLLED models. When the attribute
                // is absent the loader uses 1.
                if (ent.ModelType == Model.BROADCAST || ent.ModelType == Model.CONTROLLED)
                    xml_writer.WriteAttributeString("members", ent.Members.ToString());
            }

            if (ent != null)
            {
                // Depth is recomputed here and stored on the entity: the root gets 1, and each
                // entity gets one more than its grandparent entity. This relies on the
                // grandparent's Depth already being set, which the depth-first order ensures
                // because a parent is written before its children.
                if (ent.getParent() == null)
                    ent.Depth = 1;
                else
                    ent.Depth = (ent.getParent().getParent() as Entity).Depth + 1;

                xml_writer.WriteAttributeString("depth", ent.Depth.ToString());
            }

            // The item is closed before any child is written, so the output stays flat rather than
            // nested.
            xml_writer.WriteEndElement();


            // For coupling and priority
            if (rel != null)
            {
                // Priorities are written in ascending Priority order. The loader ignores the
                // "selected" value and numbers priorities by file order, so only the sort order
                // carries over.
                foreach (CPriority cp in rel.Priority.OrderBy(i => i.Priority))
                {
                    xml_writer.WriteStartElement("priority");
                    xml_writer.WriteAttributeString("type", "list");
                    xml_writer.WriteAttributeString("parent", rel.getName());
                    xml_writer.WriteAttributeString("name", cp.Name);
                    xml_writer.WriteAttributeString("selected", cp.Priority.ToString());
                    xml_writer.WriteEndElement();
                }

                // The index is 1-based and "selected" is always "0"; the loader reads neither and
                // keeps couplings in file order.
                for (int i = 0; i < rel.Coupling.Count; i++)
                {
                    CCoupling cp = rel.Coupling[i];
                    xml_writer.WriteStartElement("coupling");
                    xml_writer.WriteAttributeString("type", "line");
                    xml_writer.WriteAttributeString("parent", rel.getName());
                    xml_writer.WriteAttributeString("index", (i + 1).ToString());
                    xml_writer.WriteAttributeString("source", cp.Source);
                    xml_writer.WriteAttributeString("outport", cp.Outport);
                    xml_writer.WriteAttributeString("destin", cp.Destination);
                    xml_writer.WriteAttributeString("inport", cp.Inport);
                    xml_writer.WriteAttributeString("selected", "0");
                    xml_writer.WriteEndElement();
                }
            }
            // Children follows the sibling toggle, so a copy stands here for its Original, and
            // each real child is written once.
            foreach (INode child in node.Children.Select(c => c.Original ?? c).Distinct())
                saveDFS(xml_writer, child);
        }
        // ------------------ Load from XML file. ----------
        public bool LoadPESFromXML(string file_name, out Entity root)
        {
            // This also fails when the file parses but contains no root-level item, which leaves
            // root null.
            if (!LoadFromXML(file_name, out root) || root == null)
                return false;
            PESProcessing(root);
            return true;
        }
        /// <summary>
        /// Post-order: children are processed before their multiple relation builds siblings, so
        /// the sibling clones copy subtrees that have already been processed.
        /// </summary>
        private void PESProcessing(INode node)
        {
            Entity ent = node as Entity;
            Relation rel = node as Relation;
            if (ent != null)
            {
                foreach (Relation r in ent.Children)
                    PESProcessing(r);
            }
            else if (rel != null)
            {
                foreach (Entity child in rel.Children)
                    PESProcessing(child);
                if (rel.Type == RelType.MULTIPLE)
                {
                    // With IsPruned set, Relation.Children returns the sibling copies once
                    // siblings are shown.
                    rel.IsPruned = true;
                    rel.buildChildSibling();
                }
            }

        }
        /// <summary>
        /// Load from xml with given name.
        /// </summary>
        /// <param name="file_name"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        public bool LoadFromXML(string file_name, out Entity root)
        {
            // Maps each entity to the last relation loaded under it. Because a relation's item
            // comes before its children's items, the map holds the right relation at the moment
            // each child entity is read.
            Dictionary<Entity, Relation> dict = new Dictionary<Entity, Relation>();
            root = null;

            using XmlTextReader xml_reader = new XmlTextReader(file_name);
            // With no resolver, no external DTDs or entities are fetched while reading.
            xml_reader.XmlResolver = null;

            INode node = null;
            List<DelayCoupling> list_coupling = new List<DelayCoupling>();
            List<DelayPriority> list_priority = new List<DelayPriority>();

            Relation prevRelation = null;

            bool flag = true;

            while (flag)
            {
                try
                {
                    // Read returns false at the end of the input, which ends the loop; only
                    // element nodes are handled below.
                    flag = xml_reader.Read();   // go to next element
                    if (!flag)
                        break;
                    if (xml_reader.NodeType == XmlNodeType.Element)
                    {
                        if (xml_reader.Name == "item")
                        {
                            // These are the values used when an attribute is missing:
                            // decomposition type, atomic model, one member and empty names.
                            NODETYPE type = NODETYPE.DECOMPOSITION;
                            Model model = Model.ATOMIC;
                            String name = "";
                            String parent_name = "";
                            int member = 1;
                            while (xml_reader.MoveToNextAttribute())
                            {
                                if (xml_reader.Name == "type")
                                {
                                    // Any type value other than the three listed, including
                                    // "multiple", becomes MULTIPLEDECOMPOSITION.
                                    if (xml_reader.Value == "entity") type = NODETYPE.ENTITY;
                                    else if (xml_reader.Value == "specialization") type = NODETYPE.SPECIALIZATION;
                                    else if (xml_reader.Value == "aspect") type = NODETYPE.DECOMPOSITION;
                                    else type = NODETYPE.MULTIPLEDECOMPOSITION;
                                }
                                else if (xml_reader.Name == "name")
                                {
                                    name = xml_reader.Value;

                                    // Any validation failure logs a message and abandons the whole
                                    // load by returning false.
                                    if (string.IsNullOrEmpty(name))
                                    {
                                        MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                        main_window.printLog("A node cannot have blank name");
                                        return false;
                                    }
                                }
                                else if (xml_reader.Name == "parent")
                                {
                                    // "root", or a missing parent attribute, leaves parent_name
                                    // empty, which marks the item as the root entity.
                                    if (xml_reader.Value == "root")
                                    {
                                        parent_name = "";
                                    }
                                    else
                                    {
                                        parent_name = xml_reader.Value;

                                        if (string.IsNullOrEmpty(parent_name))
                                        {
                                            MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                            main_window.printLog("A node cannot have blank name");
                                            return false;
                                        }
                                    }
                                }
                                else if (xml_reader.Name == "selected")
                                {
                                    // The "selected" attribute is skipped for items.
                                    continue;
                                }
                                else if (xml_reader.Name == "model")
                                {
                                    if (xml_reader.Value == "AM")
                                        model = Model.ATOMIC;
                                    else if (xml_reader.Value == "CM")
                                        model = Model.COUPLED;
                                    else if (xml_reader.Value == "BROADCAST")
                                        model = Model.BROADCAST;
                                    else if (xml_reader.Value == "CONTROLLED")
                                        model = Model.CONTROLLED;
                                }
                                else if (xml_reader.Name == "members")
                                {
                                    // The value is trimmed and parsed as an int, so " 4 " gives 4.
                                    // Negative values pass this parse.
                                    MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                    string strmembers = xml_reader.Value;
                                    strmembers = strmembers.Trim();
                                    try
                                    {
                                        member = int.Parse(strmembers);
                                    }
                                    catch (ArgumentNullException)
                                    {
                                        main_window.printLog("Member number should be a number");
                                        return false;
                                    }
                                    catch (FormatException)
                                    {
                                        main_window.printLog("Member number should be a number");
                                        return false;
                                    }
                                    catch (OverflowException)
                                    {
                                        main_window.printLog("Member number is too big");
                                        return false;
                                    }
                                }
                            }
                            if (type == NODETYPE.ENTITY)
                            {
                                node = new Entity();

                                if (parent_name == "")
                                {
                                    // A later root-level entity replaces any root set earlier.
                                    root = node as Entity;
                                }
                                else
                                {
                                    Relation prnt;
                                    try
                                    {
                                        // When no entity has the parent's name, the null key makes
                                        // Dictionary throw ArgumentNullException, which is
                                        // reported as an unknown name. When the parent entity
                                        // exists but has no relation yet, prnt stays null and the
                                        // new entity is not attached to anything.
                                        dict.TryGetValue(Entity.findEntityByName(parent_name), out prnt);

                                    }
                                    catch (ArgumentNullException)
                                    {
                                        MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                        main_window.printLog("The node name does not exist");
                                        return false;
                                    }
                                    if (prnt != null)
                                        prnt.addChild(node);
                                }

                                // Named after attaching, so setName2 can check against the parent
                                // and siblings. Return codes: 0 ok, 1 parent clash, 2 sibling
                                // clash, 3 children clash, 4 a clash elsewhere in the tree.
                                int ret = (node as Entity).setName2(name);
                                if(ret != 0)
                                {
                                    MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                    if (ret == 1)
                                    {
                                        main_window.printLog("A node cannot have the same name as parent node");
                                    }
                                    else if (ret == 2)
                                    {
                                        main_window.printLog("A node cannot have the same name as sibling node");
                                    }
                                    else if (ret == 3)
                                    {
                                        main_window.printLog("A node cannot have the same name as children node");
                                    }
                                    else
                                    {
                                        main_window.printLog("A node cannot have the same name as another node");
                                    }
                                    return false;
                                }
                                (node as Entity).setMembers(member);
                                (node as Entity).setModelType(model);
                            }
                            else
                            {
                                node = new Relation();
                                // prevRelation now points at this relation, so the priority and
                                // coupling elements that follow are bound to it.
                                Relation rel = prevRelation = node as Relation;
                                // A relation's parent has to be an entity that was read earlier in
                                // the file.
                                Entity parent = Entity.findEntityByName(parent_name);
                                if (parent == null)
                                {
                                    MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                    main_window.printLog("The node name does not exist");
                                    return false;
                                }
                                parent.addChild(node);
                                // This overwrites any earlier relation for the same entity, so
                                // later child entities attach to this relation.
                                dict[parent] = rel;
                                // The type is changed after attaching, because changeType calls
                                // makePlural or makeSingular on the parent only when the relation
                                // already has one.
                                if (type == NODETYPE.SPECIALIZATION)
                                    rel.changeType(RelType.SPECIALIZATION);
                                else if (type == NODETYPE.DECOMPOSITION)
                                    rel.changeType(RelType.DECOMPOSITION);
                                else if (type == NODETYPE.MULTIPLEDECOMPOSITION)
                                {
                                    // The parent's last character is removed before the change:
                                    // "Wheels" becomes "Wheel". Later items then have to find the
                                    // parent under the shorter name.
                                    parent.setName(parent.Name.Substring(0, parent.Name.Length - 1));
                                    rel.changeType(RelType.MULTIPLE);
                                }
                                // changeType has already given the relation a derived name such as
                                // "Car_spec"; the file's name replaces it here.
                                rel.setName(name);
                            }
                        }
                        else if (xml_reader.Name == "priority")
                        {
                            String name = "";
                            // Only the name attribute of a priority is read; its number comes from
                            // file order when it is applied.
                            while (xml_reader.MoveToNextAttribute())
                            {

                                if (xml_reader.Name == "name")
                                {
                                    name = xml_reader.Value;

                                    if (string.IsNullOrEmpty(name))
                                    {
                                        MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                        main_window.printLog("A node cannot have blank name");
                                        return false;
                                    }
                                }
                            }
                            list_priority.Add(new DelayPriority(prevRelation, name));
                        }
                        else if (xml_reader.Name == "coupling")
                        {
                            String source = "";
                            String outport = "";
                            String destination = "";
                            String inport = "";
                            // A missing outport or inport attribute stays empty.
                            // Relation.addCoupling later rejects blank ports and unknown entity
                            // names by returning false, and that result is not checked, so such a
                            // coupling is simply not added.
                            while (xml_reader.MoveToNextAttribute())
                            {
                                if (xml_reader.Name == "source")
                                {
                                    source = xml_reader.Value;
                                    if (string.IsNullOrEmpty(source))
                                    {
                                        MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                        main_window.printLog("The coupling source does not exist");
                                        return false;
                                    }
                                }
                                else if (xml_reader.Name == "outport")
                                {
                                    outport = xml_reader.Value;
                                    if (string.IsNullOrEmpty(outport))
                                    {
                                        MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                        main_window.printLog("The coupling outport does not exist");
                                        return false;
                                    }
                                }
                                else if (xml_reader.Name == "destin")
                                {
                                    destination = xml_reader.Value;
                                    if (string.IsNullOrEmpty(destination))
                                    {
                                        MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                        main_window.printLog("The coupling destination does not exist");
                                        return false;
                                    }
                                }
                                else if (xml_reader.Name == "inport")
                                {
                                    inport = xml_reader.Value;
                                    if (string.IsNullOrEmpty(inport))
                                    {
                                        MainWindow main_window = (MainWindow)Application.Current.MainWindow;
                                        main_window.printLog("The coupling inport does not exist");
                                        return false;
                                    }
                                }
                            }
                            list_coupling.Add(new DelayCoupling(prevRelation, source, outport, destination, inport));

                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                catch (XmlException xmlex)
                {
                    // A malformed document is reported only on the console and ends the load with
                    // false; root may already have been set.
                    Console.WriteLine("Exception occurs: {0}\n", xmlex.Message);
                    return false;
                }
            }
            // Couplings are applied only after every item has been read, so source and destination
            // entities that appear later in the file can already be found by name. Couplings are
            // applied before priorities.
            foreach (DelayCoupling cp in list_coupling)
            {
                cp.addCoupling();
            }
            foreach (DelayPriority pr in list_priority)
            {
                pr.addPriority();
            }

            return true;
        }

        /// <summary>
        /// Holds one coupling read from the file, together with the relation that was current when
        /// it was read.
        /// </summary>
        public class DelayCoupling
        {
            private Relation mRelation;
            private string src;
            private string outport;
            private string dst;
            private string inport;
            
            public DelayCoupling(Relation relation, string src, string outport, string dst, string inport)
            {
                mRelation = relation;
                this.src = src;
                this.outport = outport;
                this.dst = dst;
                this.inport = inport;
            }

            public void addCoupling()
            {
                // With no relation read before the coupling, nothing is added.
                mRelation?.addCoupling(src, outport, dst, inport);
            }

        }

        /// <summary>
        /// Holds one priority entry's entity name and the relation that was current when it was
        /// read.
        /// </summary>
        public class DelayPriority
        {
            private Relation mRelation;
            private string name;

            public DelayPriority(Relation relation, string entityName)
            {
                mRelation = relation;
                this.name = entityName;
            }

            public void addPriority()
            {
                // Numbers each relation's priorities 1, 2, 3 in file order. One read before any
                // relation has none and is dropped.
                mRelation?.addPriority(mRelation.Priority.Count + 1, name);
            }
        }

        /// <summary>
        /// An exception type carrying only a message and an optional inner exception, built with
        /// the three usual Exception constructors.
        /// </summary>
        class NameCannotBeNullException : Exception
        {
            public NameCannotBeNullException() : base() { }
            public NameCannotBeNullException(string message) : base(message) { }
            public NameCannotBeNullException(string message, Exception inner) : base(message, inner) { }
        }

        /// <summary>
        /// The item kinds that the type attribute maps to. DECOMPOSITION is the default when the
        /// attribute is missing.
        /// </summary>
        private enum NODETYPE { DECOMPOSITION, ENTITY, SPECIALIZATION, MULTIPLEDECOMPOSITION};
    }
}
