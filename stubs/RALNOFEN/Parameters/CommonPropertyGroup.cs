// Stand-in for the helper library: the base of every parameter group.
using System;

namespace RALNOFEN.Parameters
{
    // From finest to coarsest.
    public enum GenerationPhase
    {
        Instance = 0,
        Interval,
        Trial,
        Task
    }

    public interface IPropertyGroup
    {
        IPropertyGroup GetParent();
        void SetParent(IPropertyGroup parent);
        void InitializeRandomizers(Func<Random> randomizerGetter);
    }

    // A new group is fully built: bound values at their defaults, each selection holding its first type, each list empty.
    public abstract class CommonPropertyGroup : IPropertyGroup
    {
        private IPropertyGroup parent;

        protected CommonPropertyGroup()
        {
            PropertyGroups.Build(this);
        }

        public virtual IPropertyGroup GetParent() => parent;

        public virtual void SetParent(IPropertyGroup parent)
        {
            this.parent = parent;
        }

        public virtual void InitializeRandomizers(Func<Random> randomizerGetter)
        {
            foreach ((string _, IPropertyGroup child) in PropertyGroups.GetChildren(this))
            {
                child.InitializeRandomizers(randomizerGetter);
            }
        }
    }
}
