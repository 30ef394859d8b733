/*
 * Implements an undoable command that turns a relation with exactly one child into a multiple (X x
 * N) relation whose children are the specialization entities that received member counts. The
 * first Execute shows MultiplePruningWindow to get N and the broadcast or controlled choice. It
 * then shows MultiSpecPruningWindow to split N across the entities under the child's own first
 * child relation, and keeps the entities given members above zero. After that succeeds, Execute
 * replays the stored list and type without dialogs. UnExecute puts back the children captured at
 * construction and resets the spec entities' parent and model type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NewSES_Editor_WPF
{
    class MultiSpecCommand : ICommand
    {
        /// <summary>
        /// Starts as BROADCAST and is overwritten by the first dialog; a replayed Execute uses it
        /// to pick each entity's model type.
        /// </summary>
        private MulType multype = MulType.BROADCAST;
        private Relation targetNode;
        /// <summary>
        /// A copy of the children taken at construction, so UnExecute can restore them after
        /// Execute has cleared the relation's list.
        /// </summary>
        private ObservableCollection<INode> originalChildren;
        private Relation specNode;
        /// <summary>
        /// Set to true only once both dialogs have been confirmed; from then on Execute replays
        /// instead of asking again.
        /// </summary>
        private bool IsSet;
        private int members;
        /// <summary>
        /// Spec entities whose member count was above zero when the split was confirmed; filled
        /// once and reused on every replay.
        /// </summary>
        List<Entity> entities;

        public MultiSpecCommand(Relation targetNode)
        {
            this.targetNode = targetNode;
            originalChildren = new ObservableCollection<INode>(targetNode.Children);
            // Takes the first child of the single child; the cast yields null when that node is
            // not a Relation.
            specNode = targetNode.Children[0].Children[0] as Relation;

            entities = new List<Entity>();

            IsSet = false;


        }

        public bool Execute()
        {

            // Only a relation with exactly one child can be expanded; any other count returns
            // false before anything is changed.
            if (targetNode.Children.Count != 1) return false;
            bool isOK = false;

            // Spec pruning하면 관계는 숨겨지고 자동으로 specific관계 생김
            bool wasHidden = targetNode.HideSibling;
            // wasHidden was read before this call, so the cancel paths show siblings again only
            // when this call is what hid them.
            targetNode.hideSibling();


            //한번 복구 되었던걸 다시 한 번더 execute를하면 위의 창을 다시 안띄우도록 IsSet을 활용한다.
            if (IsSet)
            {
                //대신 redo했을 때 parent와 child의 제대로 된 관계를 재설정해야 한다.
                //왜냐하면 undo하면서 spec의 parent를 바꾸고, redo할 때 다시 Specific의 Parent를 spec으로 바꾸어 주어야 한다.

                targetNode.setMultipleType(this.multype);
                // The stored entities replace the current children, and their model types are
                // applied again because UnExecute set them back to ATOMIC or COUPLED.
                targetNode.clearChildren();

                foreach (Entity e in entities)
                {
                    e.setModelType(multype == MulType.BROADCAST ? Model.BROADCAST : Model.CONTROLLED);
                    targetNode.addChild(e);
                }

                targetNode.childModified();
                targetNode.IsPruned = true;

                return true;
            }

            else
            {
                MultiplePruningWindow dlg = new MultiplePruningWindow();
                dlg.setNode(targetNode);

                isOK = dlg.ShowDialog() == true;

                if (isOK) // ( X x N )
                {
                    //멤버 개수와 방식을 설정해 준다.
                    int mem = dlg.Numbers;

                    if (dlg.Broadcast)
                    {
                        targetNode.setMultipleType(MulType.BROADCAST);
                        multype = MulType.BROADCAST;
                    }

                    else
                    {
                        targetNode.setMultipleType(MulType.CONTROLLED);
                        multype = MulType.CONTROLLED;
                    }

                    members = mem;
                    targetNode.Members = mem;
                    (targetNode.Children[0] as Entity).setMembers(mem);
                    targetNode.childModified();
                    targetNode.IsPruned = true; // CUT이 된 Node 임을 알림.
                }

                else
                {
                    if (!wasHidden) targetNode.showSibling();
                    return false;
                }


                isOK = false;

                // The second dialog closes with true only when the entered counts add up to
                // targetNode.Members, and it writes each count onto its entity itself.
                MultiSpecPruningWindow dlg2 = new MultiSpecPruningWindow(targetNode.Members, targetNode.Children[0].Children[0].Children,
                    targetNode.Name);


                isOK = dlg2.ShowDialog() == true;


                if (isOK) // 기존의 Node들을 Child로한다.
                {
                    // Every spec entity gets the chosen model type, but only those with members
                    // above zero are kept; for example, counts 4, 0 and 2 keep the first and
                    // third.
                    foreach (Entity e in specNode.Children)
                    {
                        if (e.Members > 0)
                        {
                            entities.Add(e);
                        }
                        e.setModelType(multype == MulType.BROADCAST ? Model.BROADCAST : Model.CONTROLLED);

                    }

                    targetNode.clearChildren();

                    foreach (Entity entity in entities)
                        targetNode.addChild(entity);

                    targetNode.childModified();
                    IsSet = true;
                    return true;
                }
                // 실패했다면 다시 처음 상태로 되돌린다.
                else
                {
                    // Cancelling the split undoes the first dialog's changes and the sibling
                    // toggle, but the member counts already set stay in place.
                    targetNode.setMultipleType(MulType.BROADCAST);
                    targetNode.IsPruned = false;
                    if (!wasHidden) targetNode.showSibling();
                    targetNode.childModified();

                    return false;
                }
            }
        }

        /// <summary>
        /// Restoring needs no dialog: the original children come back and the type returns to
        /// BROADCAST. Member counts written by the dialogs are left as they are.
        /// </summary>
        public bool UnExecute()
        {
            // 원래대로
            targetNode.hideSibling();
            targetNode.IsPruned = false;

            // X x N --> X
            targetNode.clearChildren();
            targetNode.setMultipleType(MulType.BROADCAST);

            foreach (Entity entity in originalChildren)
            {

                targetNode.addChild(entity);
            }

            foreach (Entity e in specNode.Children)
            {
                // Execute made each spec entity a child of the target relation, so its parent is
                // set back to specNode. Its model type is then recomputed from whether it has
                // children.
                e.setParent(specNode);

                if (e.Children.Count == 0)
                    e.setModelType(Model.ATOMIC);
                else
                    e.setModelType(Model.COUPLED);
            }

            targetNode.childModified();

            return true;
        }

    }

}
