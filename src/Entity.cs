/*
 * Builds one kind of node in an editable tree where entities and relations alternate: an entity's
 * children are relations, and its parent is a relation. A static dictionary maps each live
 * entity's name to the entity, and the constructor, setName, setName2 and delete keep it in step,
 * so names stay unique program-wide. Adding or removing children switches the model between ATOMIC
 * and COUPLED and raises property-change events so bound views refresh. Cloning, pluralizing and
 * renaming all go through the same name check in setName.
 */
using NewSES_Editor_WPF.Exceptions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NewSES_Editor_WPF
{
    public class Entity : Notifier, INode
    {

        #region 필드

        //Entity의 이름을 지정한 것이기 때문에, 각각은 달라야 한다.
        private string mName;
        private ObservableCollection<Relation> mChildren;
        private Relation mParent;
        private Model mModel;
        private Int32 mMembers;

        /// <summary>
        /// Shared by every Entity; each constructed entity is registered here until delete removes
        /// it, so a key identifies exactly one live entity.
        /// </summary>
        static private Dictionary<string, Entity> nameDict = new Dictionary<string, Entity>(); //entity의 이름으로 검색

        /// <summary>
        /// Set only by clone, pointing at the entity that was copied.
        /// </summary>
        Entity mOriginal;
        #endregion

        #region 정적 메서드

        /// <summary>
        /// The lookup is exact; stored names are upper-case (setName upper-cases, defaults are
        /// BUTTONn), so a lower-case name finds nothing.
        /// </summary>
        public static Entity findEntityByName(string name)
        {
            if (name == null) return null;

            Entity result;
            if (nameDict.TryGetValue(name, out result)) { return result; }
            else return null;
        }

        public static void DictClear()
        {
            nameDict.Clear();
        }

        /// <summary>
        /// Existing entities keep their names but can no longer be found, and the next new Entity
        /// can be named BUTTON0 again.
        /// </summary>
        public static void InitializeEntity()
        {
            nameDict.Clear();
        }
        #endregion

        #region 인터페이스 구현

        public string Name
        {
            get { return mName; }
        }
        /// <summary>
        /// For example, with a MULTIPLE parent relation that hides siblings and is pruned, and
        /// Members 3, this yields " (3)"; any other case yields an empty string.
        /// </summary>
        public string SiblingNumbers
        {
            get
            {
                if (mParent == null) return "";
                if (mParent.Type != RelType.MULTIPLE) return "";
                if (!mParent.HideSibling) return "";
                if (!mParent.IsPruned) return "";
                return " ("+ Members.ToString() + ")";
            }
        }

        //children에서는 relation의 이름 (아직 이름있는 entity로 안넘어감)
        public ObservableCollection<INode> Children
        {
            // A new collection is built on each read, so changes to it do not reach mChildren, and
            // loops over it run on a snapshot.
            get { return new ObservableCollection<INode>(mChildren); }
        }
        public int countChildren()
        {
            return mChildren.Count();
        }
        public void clearChildren()
        {
            mChildren.Clear();
        }

        public PruningType PruningType
        {
            get;
            private set;
        }

        public Model ModelType
        {
            get
            {
                return mModel;
            }
        }

        public Int32 Members
        {
            get { return mMembers; }
        }

        public int Depth
        {
            get;
            set;
        }

        /// <summary>
        /// True only for BROADCAST or CONTROLLED entities whose parent relation hides siblings; the
        /// parent is read only after the model test passes.
        /// </summary>
        public bool Hided
        {
            get {
                if ((ModelType == Model.BROADCAST || ModelType == Model.CONTROLLED) && mParent.HideSibling)
                {
                    return true;
                }
                else {
                    return false;
                }
            }
        }

        public Entity ItSelf
        {
            get { return this; }
        }

        #endregion




        

        /// <summary>
        /// Picks the first free BUTTONi; if BUTTON0 and BUTTON1 are taken, i stops at 2 and the
        /// name is BUTTON2.
        /// </summary>
        public Entity()
        {
            mChildren = new ObservableCollection<Relation>();
            mParent = null;

            mName = null;
            mOriginal = null;
            mModel = Model.ATOMIC;
            mMembers = 1;

            //이름 충돌을 방지하기 위함.
            Entity result;
            int i = 0;
            while (nameDict.TryGetValue("BUTTON" + i.ToString(), out result))
            {
                i++;
            }
            mName = "BUTTON" + i.ToString();
            
            nameDict.Add(mName, this); 
            PruningType = PruningType.NONE;
        }

        /// <summary>
        /// Joins the tree through the relation's own addChild rather than by setting mParent
        /// directly.
        /// </summary>
        public Entity(Relation parent) : this()
        {
            parent.addChild(this);
        }

        
        /// <summary>
        /// Any type other than SPECIALIZATION is stored as NONE.
        /// </summary>
        public void changePruningType(PruningType type)
        {
            if(type == PruningType.SPECIALIZATION)
            {
                PruningType = type;
            }
            else
                PruningType = PruningType.NONE;
            OnPropertyChanged("PruningType");
        }


        public INode getParent()
        {
            return mParent;
        }
        public void setParent(INode parent)
        {
            mParent = parent as Relation;
        }
        public void addChild(INode child)
        {
            mChildren.Add(child as Relation);
            child.setParent(this);

            // Any added child makes this entity COUPLED; the two calls then raise Children and
            // ItSelf changes for the view.
            mModel = Model.COUPLED;
            childModified();
            refreshNode();
        }
        public void removeChild(INode child)
        {
            mChildren.Remove(child as Relation);
            if (mChildren.Count == 0)
                mModel = Model.ATOMIC;
            else
                mModel = Model.COUPLED;

            childModified();
            refreshNode();
        }
        /// <summary>
        /// Deletes the child relations first, then drops this name from the dictionary; the parent
        /// relation's list is not touched here, which is why deleteNode removes the entity from it
        /// afterward.
        /// </summary>
        public void delete()
        {
            foreach (Relation entity in mChildren)
            {
                entity.delete();
            }
            mChildren.Clear();
            mParent = null;
            nameDict.Remove(mName);
        }
        public int update()
        {
            return 0;
        }
        /// <summary>
        /// Visits in pre-order: this entity first, then each relation subtree in child order.
        /// </summary>
        public void traverse(TraverseDelegate method)
        {
            method(this);

            foreach (Relation entity in mChildren)
            {
                entity.traverse(method);
            }
        }
        public string getName()
        {
            return mName;
        }
        /// <summary>
        /// The name is upper-cased, so "motor" is stored as "MOTOR". The rename fails when any
        /// entity, this one included, already holds the name, so renaming to the current name
        /// returns false.
        /// </summary>
        public bool setName(string name)
        {
            name = name.ToUpper();

            Entity result;
            if (nameDict.TryGetValue(name, out result))
            {
                return false;
            }
            else
            {
                nameDict.Remove(mName);
                nameDict.Add(name, this);
                mName = name;
                OnPropertyChanged("Name");
                foreach (Relation child in Children)
                {
                    child.setParent(this);
                }
                return true;
            }
        }

        /// <summary>
        /// Returns 0 on success; 1 if an entity reached by walking up the relation chain has this
        /// name, 2 if a direct child of the parent relation has it, 3 if an entity below this one
        /// has it, 4 if an entity elsewhere in the dictionary has it. The name is upper-cased first,
        /// so checks and the stored name ignore case.
        /// </summary>
        public int setName2(string name)
        {
            name = name.ToUpper();

            Entity result;

            // 이름 중복검사 시작
            // 부모쪽으로 올라가며 이멘트의 이름과 바꾸고 싶은 이름의 중복체크
            if (mParent != null)
            {
                // Each step checks the entity that owns the current relation, then climbs two
                // levels to the relation above that entity.
                Relation ptr = mParent;
                while(ptr.getParent() != null)
                {
                    if(ptr.getParent().getName() == name) {
                        return 1;
                    }
                    ptr = (Relation)ptr.getParent().getParent();
                    if (ptr == null)
                        break;

                }
                for(int i = 0; i < mParent.Children.Count; i++)
                {
                    if(mParent.Children[i].getName() == name)
                    {
                        return 2;
                    }
                }
            }

            //자식쪽으로 내려가며 중복체크
            for (int i = 0; i < mChildren.Count; i++)
            {
                if(ChildCheck(mChildren[i],true,name) == false)
                {
                    return 3;
                }
            }
            // Unlike setName, finding this entity itself does not count as a clash.
            if (nameDict.TryGetValue(name, out result) && result != this)
            {
                return 4;
            }

            // 이름중복체크가 끝난다음 이름 설정
            result = nameDict[mName];
            // Moves the existing dictionary entry from the old key to the new one instead of
            // adding a second entry.
            nameDict.Remove(mName);
            mName = name;
            nameDict[mName] = result;

            OnPropertyChanged("Name");
            foreach (Relation child in Children)
            {
                child.setParent(this);
            }
            return 0;
        }

        /// <summary>
        /// Walks the entities below relation now, depth first, descending through each entity's
        /// relations; false means the name was found.
        /// </summary>
        private bool ChildCheck(Relation now, bool flag, string name)
        {
            for (int i = 0; i < now.Children.Count; i++)
            {
                if (now.Children[i].getName() == name)
                {
                    flag = false;
                    return flag;
                }
                
                for (int j = 0; j < now.Children[i].Children.Count; j++)
                {
                    Relation nxt = (Relation)now.Children[i].Children[j];
                    flag = ChildCheck(nxt, flag, name);
                }
            }
            return flag;
        }

        public INode Original
        {
            get { return mOriginal; }
        }
        public void changeChild()
        {
            Relation relation = mParent;
        }
        /// <summary>
        /// The new entity first takes a BUTTONi name, then tries suffixes _1, _2 and so on. Cloning
        /// PUMP while PUMP_1 exists gives PUMP_2. Children are cloned recursively; Members is
        /// copied, but the plural flag and pruning type keep their defaults.
        /// </summary>
        public INode clone()
        {
            Entity entity = new Entity();
            entity.mOriginal = this;
            Int32 i = 1;
            while (!entity.setName(mName + "_" + i.ToString()))
                ++i;
            foreach (Relation child in mChildren)
                entity.addChild(child.clone());
            entity.mMembers = mMembers;
            return entity;
        }

        #region Non static method
        /// <summary>
        /// The value is stored as given; SiblingNumbers shows it when the parent relation hides
        /// siblings.
        /// </summary>
        public void setMembers(int members)
        {
            mMembers = members;
        }

        /// <summary>
        /// 새로운 자식을 만들어서 연결시 사용한다.
        /// </summary>
        public void addNewChild()
        {
            //노드에 relation만 추가. entity
            addChild(new Relation());
            // Also notifies the parent relation so the level above redraws with the new relation.
            if (mParent != null) mParent.childModified();
            OnPropertyChanged("Children");
        }

        public void childModified()
        {
            OnPropertyChanged("Children");
        }
        public void refreshNode()
        {
            OnPropertyChanged("ItSelf");
        }

        public void deleteNode()
        {
            // The parent is saved first because delete sets mParent to null.
            Relation tempRelation = mParent;
            delete();
            if (tempRelation != null)
            {
                tempRelation.removeChild(this);
                tempRelation.childModified();
            }
        }
        public void OnRename(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// Only the field changes; no property-change event is raised, unlike addChild and
        /// removeChild.
        /// </summary>
        public void setModelType(Model modelType)
        {
            mModel = modelType;
        }
        #endregion

        #region Pluralized related methods

        /*
        이 메서드와 makePlural()은 tree에서 복수형 체크박스를 설정하고 해제시 entity의 이름을 바꾸기
        위해 사용
        makePlural()시 entity의 이름에 "S"를 붙이고 is_plural을 true로 변경
        makeSingular()시 entity 이름에 'S'가 맨 뒤에 있으면 'S'를 제거하고 is_plural을 false로 변경
        */
        bool is_plural = false;
        public bool IsPlural {
            get { return is_plural; }
        }
        
        /// <summary>
        /// Returns false when not plural or when the name does not end in S; otherwise WHEELS
        /// becomes WHEEL. If WHEEL already exists, AlreadyExistsException is thrown and the flag
        /// stays set.
        /// </summary>
        public bool makeSingular()
        {
            if (!is_plural) return false;
            if (!(mName.Last() == 'S')) return false;
            string containedName = mName.Substring(0, mName.Length - 1);
            if (setName(containedName)) //이미 존재하는 entity 이름이 아니면 entity의 이름 바꾸기
            {
                is_plural = false;
                return true;
            }
            else //이미 존재하는 entity 이름이면 오류
            {
                throw new AlreadyExistsException();
            }
        }
        /// <summary>
        /// WHEEL becomes WHEELS; if WHEELS is taken, AlreadyExistsException is thrown and the flag
        /// stays false.
        /// </summary>
        public bool makePlural()
        {
            if (is_plural) return false;
            if (!setName(mName + "S"))
            {
                throw new AlreadyExistsException();
            }
            else
            {
                is_plural = true;
                return true;
            }
        }

        /// <summary>
        /// Clears the flag without touching the name, so a trailing S stays in place.
        /// </summary>
        public void setIsPluralPropertyToFalse() //단지 is_plural을 false로 바꾸고자 할 때 사용
        {
            is_plural = false;
        }
        #endregion



    }
}
