using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Windows;
using NewSES_Editor_WPF.Exceptions;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace NewSES_Editor_WPF
{
    /// <summary>
    /// Relation either has a decomposition, which has single entity, or has a specialization, which has multiple entities.
    /// </summary>
    public class Relation : Notifier, INode
    {
        /// <summary>
        /// Counts how many relations carry each name. setName moves one from the old name to the
        /// new one and delete takes one away, dropping the key at zero. The dictionary is static,
        /// so every tree shares it until InitializeRelation clears it.
        /// </summary>
        static Dictionary<string, int> relDict = new Dictionary<string, int>();

        private Entity mParent;
        private ObservableCollection<Entity> mChildren;
        private string mName;
        private Relation mOriginal;
        private RelType mType;
        private MulType mMulType;
        private int mMembers;
        /// <summary>
        /// Expanded copies built by buildChildSibling. They are shown instead of mChildren when a
        /// pruned relation is asked to show siblings.
        /// </summary>
        private ObservableCollection<Entity> mSiblingList;
        private bool mHideSibling = true;
        public bool HideSibling { get { return mHideSibling; } }
        /// <summary>
        /// For multiple SES, a relation has single entity. mIsPruned means toggle between entity and mSiblingList.
        /// </summary>
        public bool mIsPruned;

        private ObservableCollection<CPriority> mPriorityList;
        private ObservableCollection<CCoupling> mCouplingList;

        // ----------------------Getter and Setter---------------
        /// <summary>
        /// Relation is either has a decomposition or specialization. Both means multiple decomposition.
        /// </summary>
        /// <returns>List of entity</returns>
        public ObservableCollection<INode> Children
        {
            // Each read builds a new collection, so adding to or removing from the result never
            // changes this relation. Use addChild or removeChild, then raise Children.
            get
            {
                // Siblings show only when IsPruned is set and showSibling has been called.
                // Otherwise the real children are shown, even for a pruned relation.
                if (!mHideSibling && IsPruned)
                    return new ObservableCollection<INode>(mSiblingList);
                else
                    return new ObservableCollection<INode>(mChildren);
            }
        }
        /// <summary>
        /// Clear children for reload after opening new file
        /// </summary>
        public void clearChildren()
        {
            mChildren.Clear();
        }
        public string Name { get { return mName; } }
        public RelType Type { get { return mType; } }
        public PruningType PruningType { get; private set; }
        public MulType MultipleType { get { return mMulType; } }
        /// <summary>
        /// To refresh all node, call OnPropertyChanged(ItSelf), then it makes all tree node refreshed
        /// </summary>
        public Relation ItSelf { get { return this; } }
        public int Members { get { return mMembers; } set { mMembers = value; } }

        /// <summary>
        /// When open TreeView, toggle between children to sibling
        /// </summary>
        public bool IsPruned
        {
            get { return mIsPruned; }
            set {
                mIsPruned = value;
                OnPropertyChanged("IsPruned");
            }
        }

        /// <summary>
        /// Coupling and priority info
        /// </summary>
        public ObservableCollection<CPriority> Priority { get { return mPriorityList; } set { mPriorityList = value; } }
        public ObservableCollection<CCoupling> Coupling { get { return mCouplingList; } set { mCouplingList = value; } }
        // ----------------------Getter and Setter---------------

        public static void InitializeRelation()
        {
            relDict.Clear();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public Relation()
        {
            this.mChildren = new ObservableCollection<Entity>();
            this.mParent = null;
            this.mOriginal = null;
            mType = RelType.DECOMPOSITION;
            mSiblingList = new ObservableCollection<Entity>();
            mMulType = MulType.BROADCAST;
            IsPruned = false;
            mMembers = 0;
            mPriorityList = new ObservableCollection<CPriority>();
            mCouplingList = new ObservableCollection<CCoupling>();
            PruningType = PruningType.NONE;
        }
        /// <summary>
        /// Create relation under the parent entity.
        /// </summary>
        /// <param name="parent"></param>
        public Relation(Entity parent)
            : this()
        {
            // parent must not be null, or this throws NullReferenceException.
            parent.addChild(this);
        }
        
        // ---------------------------- Implementation of INode interface ----------------

        /// <summary>
        /// Get parent of this node.
        /// </summary>
        /// <returns>Parent entity</returns>
        public INode getParent()
        {
            return mParent;
        }
        /// <summary>
        /// Set parent of this node.
        /// </summary>
        /// <param name="parent">new parent</param>
        public void setParent(INode parent)
        {
            this.mParent = parent as Entity;
            if (mParent != null)
            {
                // Derived name: parent "Engine" gives "Engine_spec", "Engine_mdec" or "Engine_dec"
                // by type. A null parent leaves the name unchanged.
                string new_name = mParent.getName();
                if (mType == RelType.SPECIALIZATION) new_name += "_spec";
                else if (mType == RelType.MULTIPLE) new_name += "_mdec";
                else new_name += "_dec";

                this.setName(new_name);
            }
        }
        /// <summary>
        /// Add child.
        /// </summary>
        /// <param name="child">new child to add</param>
        public void addChild(INode child)
        {
            // The child goes into the list and gets this relation as parent before any
            // notification fires.
            this.mChildren.Add(child as Entity);
            child.setParent(this);
            childModified();
            refreshNode();
        }
        /// <summary>
        /// Remove child.
        /// </summary>
        /// <param name="child">Added child to remove</param>
        public void removeChild(INode child)
        {
            // Removes the first match only. The child's own parent link is left as it is.
            this.mChildren.Remove(child as Entity);
            childModified();
            refreshNode();
        }
        /// <summary>
        /// Delete this node with its childrens
        /// </summary>
        public void delete()
        {
            // Deletes the whole subtree, real children first and then sibling copies, before
            // unregistering the name. mName must have been registered through setName, or the
            // relDict lookup below fails.
            foreach(Entity child in mChildren)
            {
                child.delete();
            }
            mChildren.Clear();

            foreach (Entity e in mSiblingList)
                e.delete();
            mSiblingList.Clear();
            mParent = null;
            relDict[mName]--;
            if (relDict[mName] == 0) relDict.Remove(mName);
            // Remove does nothing for relations not in the set.
            SpecializationSet.Remove(this);
        }
        /// <summary>
        /// Call when member number is changed
        /// </summary>
        /// <returns>Always 0. Not implemented yet.</returns>
        public int update()
        {
            return 0;
        }
        /// <summary>
        /// Call the delegate method with whole nodes in this subtree
        /// </summary>
        /// <param name="method">method to call for all node in subtree of this node</param>
        public void traverse(TraverseDelegate method)
        {
            // Pre-order: this relation is visited before its entities. Only mChildren are walked,
            // so sibling copies are never visited.
            method(this);
            foreach (Entity e in mChildren)
            {
                e.traverse(method);
            }
        }
        /// <summary>
        /// Get name string of this node.
        /// </summary>
        /// <returns>Name</returns>
        public string getName()
        {
            return mName;
        }
        /// <summary>
        /// Set name for this node
        /// </summary>
        /// <param name="name">New name</param>
        /// <returns>Always true.</returns>
        public bool setName(string name)
        {
            // There is no uniqueness check. A repeated name raises its count instead of failing:
            // two relations named "Car_dec" leave a count of 2. The old name gives its count back.
            int count;
            if (mName != null && relDict.ContainsKey(mName) && --relDict[mName] == 0) relDict.Remove(mName);
            if (relDict.TryGetValue(name, out count))
            {
                relDict[name]++;
            }
            else
            {
                relDict.Add(name, 1);
            }
            mName = name;
            OnPropertyChanged("Name");
            return true;
        }

        public INode Original { get { return mOriginal; } }

        public INode clone()
        {
            // The copy registers the name again, raising its count. mOriginal marks it as a copy,
            // and saveDFS skips it.
            Relation newNode = new Relation();
            newNode.mOriginal = this;
            newNode.setName(mName);
            // With no parent set yet, changeType only sets the type; makePlural and makeSingular
            // are not called.
            newNode.changeType(Type);
            newNode.mSiblingList = new ObservableCollection<Entity>(this.mSiblingList);
            foreach (Entity e in this.mChildren)
                newNode.addChild(e.clone());
            newNode.Members = this.Members;
            newNode.buildChildSibling();
            newNode.IsPruned = this.IsPruned;
            // Priority and coupling collections are shared with the original by reference. Edits
            // through either object show in both until rearrangePriority replaces one of them.
            newNode.mPriorityList = this.mPriorityList;
            newNode.mCouplingList = this.mCouplingList;
            return newNode;
        }

        // ---------------------------------- End of INode interface implementation
        /// <summary>
        /// Change relation type <see cref="RelType"/>
        /// </summary>
        /// <param name="type">New type to change</param>
        /// <returns>True for success. False for unable. If there are more than children for multiple type, fails.</returns>
        public bool changeType(RelType type)
        {
            // The MULTIPLE check runs before anything changes, so a refused change leaves type,
            // name and parent untouched. The parent is adjusted while mType still holds the old
            // type. Only real moves into or out of MULTIPLE call makePlural or makeSingular.
            // Without a parent only the type changes.
            if (mParent != null)
            {
                if (type == RelType.MULTIPLE)
                {
                    if (mChildren.Count > 1) // if there are more than 1 children, we can't make this relation to multiple, fails.
                        return false; 
                }
                else
                {
                    if (mType == RelType.MULTIPLE)
                    {
                        mParent.makeSingular();                        
                    }
                }
                if (type == RelType.MULTIPLE)
                {
                    if (mType != RelType.MULTIPLE)
                    {
                        mParent.makePlural();
                    }
                }
            }
            mType = type;
            // Re-derives the name suffix from the new type, e.g. "Engine_dec" becomes
            // "Engine_mdec".
            this.setParent(this.mParent);
            OnPropertyChanged("Type");
            this.refreshNode();
            if (this.mParent != null)
                this.mParent.refreshNode();
            foreach (Entity child in mChildren)
                child.refreshNode();
            return true;
        }
        /// <summary>
        /// Delegate method for when one entity is under specialization which harms each other.
        /// Entity which is not under specialization(EVENT or LAMBDA Specialization) can be replaced with other entity
        /// when they are loaded from file or specialized.
        /// </summary>
        /// <param name="old_child">Entity which is under specialization and not chosen. There can be multiple</param>
        /// <param name="new_child">Entity which is under specialization and chosen. Only 1</param>
        public void replaceChild(Entity old_child, Entity new_child)
        {
            // Swaps in place and keeps the position, so an undo can put the original back at the
            // same index. An absent old_child is a no-op. Neither entity's parent link changes and
            // Children is not raised; callers do both.
            int idx = mChildren.IndexOf(old_child);
            if (idx == -1)
                return;
            mChildren[idx] = new_child;
        }

        // When entity changed, because coupling name be saved on parent, We need to fix it. 
        public void replaceCoupling(String old_name, String new_name)
        {
            // Runs when old_name appears as either Source or Destination.
            if (mCouplingList.Any(p => p.Source == old_name || p.Destination == old_name))
            {
                for (int i = 0; i < mCouplingList.Count; i++)
                {
                    if (mCouplingList[i].Source == old_name)
                        mCouplingList[i].Source = new_name;
                    if (mCouplingList[i].Destination== old_name)
                        mCouplingList[i].Destination = new_name;
                }
            }
        }

        public void replaceCoupling2(String old_name, String new_name)
        {
            // Runs when old_name appears as either Source or Destination.
            if (mCouplingList.Any(p => p.Source == old_name) || mCouplingList.Any(p => p.Destination == old_name))
            {
                for (int i = 0; i < mCouplingList.Count; i++)
                {
                    if (mCouplingList[i].Source == old_name)
                        mCouplingList[i].Source = new_name;
                    if (mCouplingList[i].Destination == old_name)
                        mCouplingList[i].Destination = new_name;
                }
            }
        }

        // When entity changed, because priority name be saved on parent, We need to fix it. 
        public void replacePriority(String old_name, String new_name)
        {
            // Couplings and priorities store entity names as plain strings. After a rename, the
            // new name must be copied here, or the entries point at a name no longer in the tree.
            if (mPriorityList.Any(p => p.Name == old_name))
            {
                for (int i = 0; i < mPriorityList.Count; i++)
                {
                    if (mPriorityList[i].Name == old_name)
                        mPriorityList[i].Name = new_name;
                }
            }
        }
        /// <summary>
        /// Add new child node. Fails when relation type is multiple and number of children is not 0.
        /// </summary>
        /// <returns>True for success. False for already there are child.</returns>
        public bool addNewChild()
        {
            // A MULTIPLE relation holds at most one child. Its copies come from that child's
            // Members through buildChildSibling.
            if (this.mType == RelType.MULTIPLE && this.mChildren.Count != 0)
                return false;
            else
            {
                this.addChild(new Entity());
                // The parent entity is notified as well, so its node redraws.
                if (mParent != null)
                    this.mParent.childModified();
                OnPropertyChanged("Children");
                return true;
            }

        }
        /// <summary>
        /// Call when child entity is added or removed. It notifies only children of this node is changed.
        /// </summary>
        public void childModified()
        {
            OnPropertyChanged("Children");
        }
        /// <summary>
        /// Call when node state is changed and notify to make entire sub tree refresh
        /// </summary>
        public void refreshNode()
        {
            OnPropertyChanged("ItSelf");
        }
        public void deleteNode()
        {
            // The parent is kept here because delete() clears mParent.
            Entity parent = mParent;
            delete();
            if (parent != null)
            {
                parent.removeChild(this);
                parent.childModified();
            }
            try
            {
                parent?.makeSingular();
            }
            catch (AlreadyExistsException)
            {
                parent.setIsPluralPropertyToFalse();
            }
        }
        /// <summary>
        /// Add coupling information.
        /// </summary>
        /// <returns>True for success. False for source or destination entity are not exist.</returns>
        public bool addCoupling(string src, string outport, string dst, string inport)
        {
            // Both endpoints must be existing entity names at call time. Ports must be non-blank
            // after trimming. Duplicate couplings are accepted.
            Entity src_entity = Entity.findEntityByName(src);
            Entity dst_entity = Entity.findEntityByName(dst);
            if (src_entity == null || dst_entity == null)
            {
                return false;
            }
            if (inport == null || inport.Trim() == "")
                return false;
            if (outport == null || outport.Trim() == "")
                return false;
            mCouplingList.Add(new CCoupling(src, outport, dst, inport));
            OnPropertyChanged("Coupling");
            return true;
        }
        /// <summary>
        /// Add priority information
        /// </summary>
        /// <param name="pri">priority</param>
        /// <param name="name">entity name</param>
        /// <returns>True for success. False for entity is not exist.</returns>
        public bool addPriority(int pri, string name)
        {
            // pri is stored as given, with no range or duplicate check; rearrangePriority
            // renumbers later.
            Entity entity = Entity.findEntityByName(name);
            if (entity == null)
                return false;
            mPriorityList.Add(new CPriority(pri, name));
            OnPropertyChanged("Priority");
            return true;
        }
        /// <summary>
        /// Change pruning type (see <see cref="PruningType"/>)
        /// </summary>
        /// <param name="type">NONE for no pruning. COUPLING or PRIORITY for coupling or priority pruning</param>
        public void changePruningType(PruningType type)
        {
            PruningType = type;
            OnPropertyChanged("PruningType");
        }

        public void setMultipleType(MulType type)
        {
            mMulType = type;
        }
        /// <summary>
        /// This is only for multiple decomposition. It generates mSiblingList with multiple number of entities
        /// </summary>
        public void buildChildSibling()
        {
            // Cleared first, so repeated calls don't pile up copies. Example: child A with Members
            // 3 and child B with Members 2 give five copies A, A, A, B, B. Members of 0 or below
            // adds none. The copies name this relation as parent but are not in mChildren.
            mSiblingList.Clear();
            foreach(Entity child in mChildren)
            {
                for(int j = 0; j < child.Members; j++)
                {
                    Entity copy = child.clone() as Entity;
                    copy.setParent(this);
                    mSiblingList.Add(copy);
                }
            }
        }

        public void showSibling()
        {
            mHideSibling = false;
            OnPropertyChanged("Children");
            OnPropertyChanged("HideSibling");
        }
        public void hideSibling()
        {
            mHideSibling = true;
            OnPropertyChanged("Children");
            OnPropertyChanged("HideSibling");
        }

        public void couplingModified()
        {
            OnPropertyChanged("Coupling");
        }

        public void priorityModified()
        {
            OnPropertyChanged("Priority");
        }

        public void rearrangePriority()
        {
            // OrderBy is stable, so equal priorities keep their list order before renumbering from
            // 1. Example: 5, 2, 2 become 3, 1, 2. A new collection replaces the old one and
            // nothing is raised here; call priorityModified so bindings pick it up.
            mPriorityList = new ObservableCollection<CPriority>(mPriorityList.OrderBy(cp => cp.Priority));
            for (int i = 0; i < mPriorityList.Count; i++)
            {
                mPriorityList[i].Priority = i + 1;
            }
        }

        /// <summary>
        /// Static and shared across trees. delete and SpecializationCommand.Execute remove entries;
        /// UnExecute adds them back.
        /// </summary>
        public static HashSet<Relation> SpecializationSet = new HashSet<Relation>();
    }
    /// <summary>
    /// Relation color depends on type. Decomposition = LightYellow, SpecializationM = LightSkyBlue, MultipleD = LightGreen
    /// </summary>
    class RelationColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing cast: value must be a RelType or this throws. Every type other than
            // SPECIALIZATION and MULTIPLE gets yellow.
            RelType type = (RelType)value;
            if(type == RelType.SPECIALIZATION)
            {
                return Brushes.LightSkyBlue;
            }
            else if (type == RelType.MULTIPLE)
            {
                return Brushes.LightGreen;
            }
            return Brushes.LightYellow;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the input unchanged.
            return value;
        }
    }
}
