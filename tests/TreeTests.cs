/*
 * Exercises the tree of alternating entities and relations: building levels, deleting subtrees,
 * renaming with clash codes, switching relation types, and adding couplings and priorities. Most
 * tests build fixtures with the makeEntity and makeRelation helpers from TreeTestBase. Names live
 * in a lookup reached through Entity.findEntityByName, so a deleted name can be reused and
 * lowercase input comes back uppercase.
 */
using System.Linq;
using NewSES_Editor_WPF.Exceptions;
using Xunit;

namespace NewSES_Editor_WPF.Tests
{
    public class TreeTests : TreeTestBase
    {
        [Fact]
        public void AddNewChildBuildsEntitiesAndRelationsInTurn()
        {
            Entity root = new Entity();
            // An entity's new child is a Relation, and a relation's new child is an Entity, which
            // the casts below depend on.
            root.addNewChild();
            Relation relation = (Relation)root.Children[0];
            Assert.True(relation.addNewChild());
            Entity child = (Entity)relation.Children[0];

            Assert.Same(root, relation.getParent());
            Assert.Same(relation, child.getParent());
            // The default relation name is the parent's name plus "_dec", while the new child
            // entity gets a name of its own.
            Assert.Equal(root.getName() + "_dec", relation.getName());
            Assert.NotEqual(root.getName(), child.getName());
            // Owning a relation makes the root COUPLED, while the childless leaf stays ATOMIC.
            Assert.Equal(Model.COUPLED, root.ModelType);
            Assert.Equal(Model.ATOMIC, child.ModelType);
        }

        [Fact]
        public void MultipleDecompositionRefusesASecondChild()
        {
            Entity root = makeEntity("CAR");
            Relation relation = makeRelation(root, RelType.MULTIPLE);

            Assert.True(relation.addNewChild());
            // A MULTIPLE relation holds one child only, so the second add returns false and adds
            // nothing.
            Assert.False(relation.addNewChild());
            Assert.Single(relation.Children);
        }

        [Fact]
        public void DeleteNodeRemovesTheSubtreeAndFreesItsNames()
        {
            Entity root = makeEntity("CAR");
            Relation relation = makeRelation(root, RelType.DECOMPOSITION);
            Entity engine = makeEntity(relation, "ENGINE");
            makeEntity(makeRelation(engine, RelType.DECOMPOSITION), "PISTON");

            // Deleting ENGINE also removes its relation and PISTON below it, and takes both names
            // out of the lookup.
            engine.deleteNode();

            Assert.Empty(relation.Children);
            Assert.Null(Entity.findEntityByName("ENGINE"));
            Assert.Null(Entity.findEntityByName("PISTON"));
            // PISTON is free again, so another entity can claim it.
            Assert.True(makeEntity("X").setName("PISTON"));

            relation.deleteNode();
            Assert.Empty(root.Children);
            // With its only relation gone, the root falls back to ATOMIC.
            Assert.Equal(Model.ATOMIC, root.ModelType);

            Relation detached = new Relation();
            detached.setName("FREE_dec");
            // A relation with no parent can be deleted, and the test only checks that this does
            // not throw.
            detached.deleteNode();
        }

        [Fact]
        public void SetName2RefusesClashesOnTheBranchAndRenamesRelations()
        {
            Entity root = makeEntity("CAR");
            Relation relation = makeRelation(root, RelType.DECOMPOSITION);
            Entity engine = makeEntity(relation, "ENGINE");
            makeEntity(relation, "WHEEL");
            Relation engineRelation = makeRelation(engine, RelType.DECOMPOSITION);
            makeEntity(engineRelation, "PISTON");

            // Clash codes seen here are 1 for an ancestor (CAR), 2 for a sibling (WHEEL), 3 for a
            // descendant (PISTON) and 4 for any other registered name (TRUCK), and every nonzero
            // code leaves the name as it was.
            Assert.Equal(1, engine.setName2("car"));
            Assert.Equal(2, engine.setName2("wheel"));
            Assert.Equal(3, engine.setName2("piston"));
            Entity truck = makeEntity("TRUCK");
            Assert.Equal(4, engine.setName2("truck"));
            Assert.Same(truck, Entity.findEntityByName("TRUCK"));
            Assert.Equal("ENGINE", engine.getName());

            // Code 0 means success: the name is stored uppercase, the lookup moves to MOTOR, and
            // ENGINE's own relation is renamed to match.
            Assert.Equal(0, engine.setName2("motor"));
            Assert.Equal("MOTOR", engine.getName());
            Assert.Same(engine, Entity.findEntityByName("MOTOR"));
            Assert.Null(Entity.findEntityByName("ENGINE"));
            Assert.Equal("MOTOR_dec", engineRelation.getName());
        }

        [Fact]
        public void ChangeTypeRenamesTheRelationAndPluralizesForMultiple()
        {
            Entity root = makeEntity("CAR");
            Relation relation = makeRelation(root, RelType.DECOMPOSITION);
            makeEntity(relation, "ENGINE");

            Assert.True(relation.changeType(RelType.SPECIALIZATION));
            // The relation suffix follows its type, so SPECIALIZATION gives "_spec".
            Assert.Equal("CAR_spec", relation.getName());

            Assert.True(relation.changeType(RelType.MULTIPLE));
            // Switching to MULTIPLE adds an S to the parent, sets IsPlural and uses "_mdec", and
            // switching back drops the S.
            Assert.Equal("CARS", root.getName());
            Assert.True(root.IsPlural);
            Assert.Equal("CARS_mdec", relation.getName());

            Assert.True(relation.changeType(RelType.DECOMPOSITION));
            Assert.Equal("CAR", root.getName());
            Assert.False(root.IsPlural);
            Assert.Equal("CAR_dec", relation.getName());
        }

        [Fact]
        public void ChangeTypeToMultipleIsRefusedWithTwoChildrenOrATakenPluralName()
        {
            Entity root = makeEntity("CAR");
            Relation relation = makeRelation(root, RelType.DECOMPOSITION);
            makeEntity(relation, "ENGINE");
            Entity wheel = makeEntity(relation, "WHEEL");

            // With two children the switch to MULTIPLE returns false, and the type and the root's
            // name stay unchanged.
            Assert.False(relation.changeType(RelType.MULTIPLE));
            Assert.Equal(RelType.DECOMPOSITION, relation.Type);
            Assert.Equal("CAR", root.getName());

            wheel.deleteNode();
            makeEntity("CARS");
            // With one child left but CARS already taken, the switch throws instead of returning
            // false, and the root keeps CAR.
            Assert.Throws<AlreadyExistsException>(() => relation.changeType(RelType.MULTIPLE));
            Assert.Equal("CAR", root.getName());
        }

        [Fact]
        public void CouplingsNeedExistingEntitiesAndPorts()
        {
            Entity root = makeEntity("CAR");
            Relation relation = makeRelation(root, RelType.DECOMPOSITION);
            makeEntity(relation, "ENGINE");

            // Each call is refused for an unknown source or destination, or a port that is
            // whitespace or null, so no coupling is added.
            Assert.False(relation.addCoupling("NONE", "out", "ENGINE", "in"));
            Assert.False(relation.addCoupling("CAR", "out", "NONE", "in"));
            Assert.False(relation.addCoupling("CAR", " ", "ENGINE", "in"));
            Assert.False(relation.addCoupling("CAR", "out", "ENGINE", null));
            Assert.Empty(relation.Coupling);

            Assert.True(relation.addCoupling("CAR", "out", "ENGINE", "in"));
            CCoupling coupling = Assert.Single(relation.Coupling);
            // A coupling keeps its fields in the order they were passed: source, outport,
            // destination, inport.
            Assert.Equal(new[] { "CAR", "out", "ENGINE", "in" },
                new[] { coupling.Source, coupling.Outport, coupling.Destination, coupling.Inport });

            relation.replaceCoupling("ENGINE", "MOTOR");
            // replaceCoupling changes the coupling object already in the list, so the reference
            // taken earlier shows MOTOR.
            Assert.Equal("MOTOR", coupling.Destination);
        }

        [Fact]
        public void PrioritiesNeedAnExistingEntityAndAreRenumberedInOrder()
        {
            Entity root = makeEntity("CAR");
            Relation relation = makeRelation(root, RelType.DECOMPOSITION);
            makeEntity(relation, "ENGINE");
            makeEntity(relation, "WHEEL");
            makeEntity(relation, "DOOR");

            // A priority for an entity that does not exist is refused.
            Assert.False(relation.addPriority(1, "NONE"));
            Assert.True(relation.addPriority(5, "ENGINE"));
            Assert.True(relation.addPriority(2, "WHEEL"));
            Assert.True(relation.addPriority(2, "DOOR"));

            // Entries are sorted by priority and renumbered from 1: ENGINE 5, WHEEL 2 and DOOR 2
            // become WHEEL 1, DOOR 2, ENGINE 3, and the tied WHEEL and DOOR keep the order they
            // were added in.
            relation.rearrangePriority();

            Assert.Equal(new[] { "WHEEL", "DOOR", "ENGINE" }, relation.Priority.Select(p => p.Name));
            Assert.Equal(new[] { 1, 2, 3 }, relation.Priority.Select(p => p.Priority));
        }
    }
}
