// Stand-in for the helper library: the base of every parameter group.
using System;
using System.Collections.Generic;

namespace RALNOFEN.Parameters
{
    /// <summary>
    /// Phases that can start while a task runs, from finest to coarsest; a randomizing value is drawn
    /// again when a phase at least as coarse as its generation frequency starts.
    /// </summary>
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

    /// <summary>
    /// A new group is fully built: bound values at their defaults, each selection holding its first
    /// type, each list empty.
    /// </summary>
    public abstract class CommonPropertyGroup : IPropertyGroup
    {
        private IPropertyGroup parent;

        protected CommonPropertyGroup()
        {
            PropertyGroups.Build(this);
        }

        public virtual IPropertyGroup GetParent()
        {
            return parent;
        }

        public virtual void SetParent(IPropertyGroup parent)
        {
            this.parent = parent;
        }

        public virtual void InitializeRandomizers(Func<Random> randomizerGetter)
        {
            foreach (KeyValuePair<string, IPropertyGroup> child in PropertyGroups.GetChildren(this))
            {
                child.Value.InitializeRandomizers(randomizerGetter);
            }
        }
    }
}
