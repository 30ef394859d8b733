/*
 * An undoable command that lifts a chosen entity out of a specialization. The entity takes its
 * grandparent entity's place under the great-grandparent relation, or becomes the root through
 * changeRoot when there is no great-grandparent. Execute and UnExecute are meant to alternate,
 * because UnExecute swaps back the dummy placeholder and re-adds the specList that Execute left
 * behind. The great-grandparent's coupling and priority entries are renamed between the two entity
 * names in each direction.
 */
using System.Collections.Generic;

namespace NewSES_Editor_WPF
{
    class SpecializationCommand : ICommand
    {
        private Entity selectedEntity;
        private Relation parent;
        private Entity grandParent;
        private Relation ggParent;
        private Entity dummy;
        private ChangeRootDelegate changeRoot;

        public SpecializationCommand(ChangeRootDelegate changeRoot, Entity selectedEntity, Relation parent, Entity grandParent, Relation ggParent)
        {
            this.changeRoot = changeRoot;
            this.selectedEntity = selectedEntity;
            this.parent = parent;
            this.grandParent = grandParent;
            this.ggParent = ggParent;
            // The dummy holds the selected entity's slot in parent so UnExecute can find it and
            // swap the entity back. replaceChild does nothing when the old child is not in the
            // list.
            this.dummy = new Entity();

            specList = new List<Relation>();
        }

        private List<Relation> specList;

        /// <summary>
        /// Used as the traverse callback. It records each relation pruned as SPECIALIZATION and
        /// removes it from the shared set, so UnExecute can put back exactly these relations.
        /// </summary>
        public void TraverseSpecializationRemove(INode node)
        {
            Relation rel = node as Relation;
            if (rel != null)
            {
                if (rel.PruningType == PruningType.SPECIALIZATION)
                {
                    specList.Add(rel);
                    Relation.SpecializationSet.Remove(rel);
                }
            }
        }

        public bool Execute()
        {
            selectedEntity.changePruningType(PruningType.NONE);
            this.parent.replaceChild(this.selectedEntity, this.dummy);
            this.selectedEntity.setParent(this.ggParent);
            if (this.ggParent != null)
            {
                this.ggParent.replaceChild(this.grandParent, this.selectedEntity);
                if (this.ggParent.PruningType == PruningType.SPECIALIZATION)
                    this.selectedEntity.changePruningType(PruningType.SPECIALIZATION);
                // Couplings and priorities on ggParent refer to entities by name, so entries that
                // named the grandparent now name the selected entity instead.
                this.ggParent.replaceCoupling(this.grandParent.getName(), this.selectedEntity.getName());
                this.ggParent.replacePriority(this.grandParent.getName(), this.selectedEntity.getName());
            }
            else
            {
                changeRoot(this.selectedEntity);
            }

            if(this.ggParent != null)
                this.ggParent.childModified();
            // This runs after the swap, so parent's children now hold the dummy rather than the
            // selected entity.
            this.grandParent.traverse(TraverseSpecializationRemove);
            this.parent.IsPruned = true;
            return true;
        }

        public bool UnExecute()
        {
            this.selectedEntity.setParent(this.parent);
            this.parent.replaceChild(this.dummy, this.selectedEntity);

            if (ggParent != null)
            {
                this.ggParent.replaceChild(this.selectedEntity, this.grandParent);
                this.ggParent.replaceCoupling(this.selectedEntity.getName(), this.grandParent.getName());
                this.ggParent.replacePriority(this.selectedEntity.getName(), this.grandParent.getName());
            }
            else
            {
                changeRoot(this.grandParent);
            }
            if (this.ggParent != null)
                this.ggParent.childModified();
            foreach (Relation rel in specList)
            {
                Relation.SpecializationSet.Add(rel);
            }
            // The selected entity gets SPECIALIZATION pruning back, whatever it had before
            // Execute.
            selectedEntity.changePruningType(PruningType.SPECIALIZATION);
            this.parent.IsPruned = false;
            return true;
        }
    }
}
