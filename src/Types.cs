namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Kind of model an entity stands for; BROADCAST and CONTROLLED are members of a multiple
    /// decomposition.
    /// </summary>
    public enum Model { ATOMIC, COUPLED, BROADCAST, CONTROLLED }

    /// <summary>
    /// Kind of relation between an entity and its children.
    /// </summary>
    public enum RelType { DECOMPOSITION, SPECIALIZATION, MULTIPLE }

    /// <summary>
    /// How the members of a pruned multiple decomposition are coupled.
    /// </summary>
    public enum MulType { BROADCAST, CONTROLLED }

    /// <summary>
    /// Which pruning step a node waits for.
    /// </summary>
    public enum PruningType { NONE, SPECIALIZATION, MULTIPLE, MULTISPEC }
}
