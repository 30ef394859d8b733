namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Prunes a multiple decomposition: its single child becomes N broadcast or controlled
    /// members; undo gives the child back as it was.
    /// </summary>
    class MultipleDecompositionCommand : ICommand
    {
        private MulType multype = MulType.BROADCAST;
        private Relation targetNode;
        private Entity child;
        private bool IsSet;
        private int members;
        private int oldMembers;

        public MultipleDecompositionCommand(Relation targetNode)
        {
            this.targetNode = targetNode;
            IsSet = false;
        }

        public bool Execute()
        {
            // Only a relation with exactly one child can be multiplied.
            if (targetNode.Children.Count != 1) return false;

            bool wasHidden = targetNode.HideSibling;
            targetNode.hideSibling();

            // On redo the dialog is skipped and the values chosen the first time are used again.
            if (!IsSet)
            {
                MultiplePruningWindow dlg = new MultiplePruningWindow();
                dlg.setNode(targetNode);

                if (dlg.ShowDialog() != true)
                {
                    // A cancelled dialog gives the sibling toggle back as it was.
                    if (!wasHidden) targetNode.showSibling();
                    return false;
                }

                child = targetNode.Children[0] as Entity;
                oldMembers = child.Members;
                members = dlg.Numbers;
                multype = dlg.Broadcast ? MulType.BROADCAST : MulType.CONTROLLED;
                IsSet = true;
            }

            targetNode.setMultipleType(multype);
            targetNode.Members = members;
            child.setMembers(members);
            // saveDFS writes members only for these two model types.
            child.setModelType(multype == MulType.BROADCAST ? Model.BROADCAST : Model.CONTROLLED);
            targetNode.IsPruned = true; // CUT이 된 Node 임을 알림.
            // Raised after IsPruned, so the child's " (N)" shows.
            targetNode.childModified();
            return true;
        }

        public bool UnExecute()
        {
            targetNode.hideSibling();
            targetNode.IsPruned = false;
            targetNode.setMultipleType(MulType.BROADCAST);

            child.setMembers(oldMembers);
            // The model type is recomputed from structure: a leaf is atomic and anything else is
            // coupled.
            if (child.Children.Count == 0)
                child.setModelType(Model.ATOMIC);
            else
                child.setModelType(Model.COUPLED);

            targetNode.childModified();
            return true;
        }
    }
}
