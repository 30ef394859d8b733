/*
 * Tests pruning on small trees built with the TreeTestBase helpers. One test runs a specialization
 * command that puts the chosen entity in place of the specialized one and then undoes it, and one
 * does the same at the root through a ChangeRootDelegate. A third shows and hides the copies made
 * for a multiple decomposition's child.
 */
using System.Linq;
using Xunit;

namespace NewSES_Editor_WPF.Tests
{
    public class PruningTests : TreeTestBase
    {
        [Fact]
        public void SpecializationCommandPutsTheChosenEntityInPlaceAndUndoGivesItBack()
        {
            Entity root = makeEntity("ROOT");
            Relation rootRelation = makeRelation(root, RelType.DECOMPOSITION);
            Entity vehicle = makeEntity(rootRelation, "VEHICLE");
            Relation spec = makeRelation(vehicle, RelType.SPECIALIZATION);
            makeEntity(spec, "TRUCK");
            Entity car = makeEntity(spec, "CAR");
            // The priority and coupling both name VEHICLE, so the test can see them renamed to CAR
            // by Execute and back to VEHICLE by UnExecute.
            rootRelation.addPriority(1, "VEHICLE");
            rootRelation.addCoupling("ROOT", "out", "VEHICLE", "in");
            spec.changePruningType(PruningType.SPECIALIZATION);
            // spec is marked as waiting for a specialization choice and registered, so the test
            // can see Execute remove it from SpecializationSet and undo put it back.
            Relation.SpecializationSet.Add(spec);
            // rootRelation is passed as VEHICLE's parent relation, and the root delegate just
            // returns null.
            ICommand command = new SpecializationCommand(e => null, car, spec, vehicle, rootRelation);

            Assert.True(command.Execute());

            // CAR takes VEHICLE's place as the single child of rootRelation and is no longer among
            // spec's children.
            Assert.Same(car, Assert.Single(rootRelation.Children));
            Assert.Same(rootRelation, car.getParent());
            Assert.DoesNotContain(car, spec.Children);
            Assert.True(spec.IsPruned);
            Assert.Empty(Relation.SpecializationSet);
            Assert.Equal("CAR", rootRelation.Priority[0].Name);
            Assert.Equal("CAR", rootRelation.Coupling[0].Destination);

            Assert.True(command.UnExecute());

            Assert.Same(vehicle, Assert.Single(rootRelation.Children));
            // Undo puts CAR back at index 1, after TRUCK, where it was before pruning.
            Assert.Same(car, spec.Children[1]);
            Assert.Same(spec, car.getParent());
            Assert.False(spec.IsPruned);
            Assert.Contains(spec, Relation.SpecializationSet);
            Assert.Equal(PruningType.SPECIALIZATION, car.PruningType);
            Assert.Equal("VEHICLE", rootRelation.Priority[0].Name);
            Assert.Equal("VEHICLE", rootRelation.Coupling[0].Destination);
        }

        [Fact]
        public void SpecializationCommandAtTheRootChangesTheRoot()
        {
            Entity vehicle = makeEntity("VEHICLE");
            Relation spec = makeRelation(vehicle, RelType.SPECIALIZATION);
            Entity car = makeEntity(spec, "CAR");
            makeEntity(spec, "TRUCK");
            Entity root = vehicle;
            // Keeps the current root in a local, so the test can check which entity Execute and
            // UnExecute make the root.
            ChangeRootDelegate changeRoot = entity =>
            {
                Entity old = root;
                root = entity;
                return old;
            };
            // No parent relation is passed because VEHICLE is the root, so the command replaces
            // the root through changeRoot.
            ICommand command = new SpecializationCommand(changeRoot, car, spec, vehicle, null);

            command.Execute();
            Assert.Same(car, root);
            Assert.Null(car.getParent());

            command.UnExecute();
            Assert.Same(vehicle, root);
            Assert.Same(spec, car.getParent());
            // CAR was created before TRUCK, so undo puts it back at index 0.
            Assert.Same(car, spec.Children[0]);
        }

        [Fact]
        public void SiblingsAreCopiesOfTheChildShownOnlyWhenPruned()
        {
            Entity root = makeEntity("CAR");
            Relation multiple = makeRelation(root, RelType.MULTIPLE);
            Entity wheel = makeEntity(multiple, "WHEEL");
            wheel.setMembers(3);

            // Before pruning, building and showing siblings adds no copies: WHEEL stays the only
            // child and has no " (N)" label.
            multiple.buildChildSibling();
            multiple.showSibling();
            Assert.Same(wheel, Assert.Single(multiple.Children));
            Assert.Equal("", wheel.SiblingNumbers);

            multiple.IsPruned = true;
            // Once the relation is pruned, building siblings for 3 members gives three children
            // with distinct names, each with the relation as its parent.
            multiple.buildChildSibling();
            Assert.Equal(3, multiple.Children.Count);
            Assert.All(multiple.Children, copy => Assert.Same(multiple, copy.getParent()));
            Assert.Equal(3, multiple.Children.Select(c => c.getName()).Distinct().Count());
            Assert.Equal("", wheel.SiblingNumbers);

            // Hiding leaves only WHEEL, whose label now shows the member count, " (3)", while the
            // shown copies had left it empty.
            multiple.hideSibling();
            Assert.Same(wheel, Assert.Single(multiple.Children));
            Assert.Equal(" (3)", wheel.SiblingNumbers);
        }
    }
}
