using System.Collections.ObjectModel;

namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Called once for each node of a subtree by traverse.
    /// </summary>
    public delegate void TraverseDelegate(INode node);

    /// <summary>
    /// A node of the SES tree: an Entity or a Relation. Entities and relations alternate, so the
    /// parent and children of an entity are relations, and those of a relation are entities.
    /// </summary>
    public interface INode
    {
        string Name { get; }
        ObservableCollection<INode> Children { get; }
        /// <summary>
        /// The node this one was cloned from; null for a node that is not a copy.
        /// </summary>
        INode Original { get; }

        INode getParent();
        void setParent(INode parent);
        void addChild(INode child);
        void removeChild(INode child);
        void delete();
        int update();
        void traverse(TraverseDelegate method);
        string getName();
        bool setName(string name);
        INode clone();
    }
}
