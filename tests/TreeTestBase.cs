using System;

namespace NewSES_Editor_WPF.Tests
{
    /// <summary>
    /// Entity's name dictionary, Relation's relDict and SpecializationSet are static, so each
    /// test starts from empty ones (xunit.runner.json turns parallel runs off).
    /// </summary>
    public abstract class TreeTestBase
    {
        protected TreeTestBase()
        {
            Entity.InitializeEntity();
            Relation.InitializeRelation();
            Relation.SpecializationSet.Clear();
        }

        protected static Entity makeEntity(string name)
        {
            Entity entity = new Entity();
            entity.setName(name);
            return entity;
        }

        protected static Entity makeEntity(Relation parent, string name)
        {
            Entity entity = new Entity(parent);
            entity.setName(name);
            return entity;
        }

        protected static Relation makeRelation(Entity parent, RelType type)
        {
            Relation relation = new Relation(parent);
            relation.changeType(type);
            return relation;
        }
    }
}
