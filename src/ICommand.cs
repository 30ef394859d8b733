namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Sets the given entity as the root of the tree and returns the previous root.
    /// </summary>
    public delegate Entity ChangeRootDelegate(Entity entity);

    /// <summary>
    /// One pruning step that the undo and redo stacks can run again and take back.
    /// </summary>
    interface ICommand
    {
        /// <returns>True when the step was done.</returns>
        bool Execute();
        /// <returns>True when the step was taken back.</returns>
        bool UnExecute();
    }
}
