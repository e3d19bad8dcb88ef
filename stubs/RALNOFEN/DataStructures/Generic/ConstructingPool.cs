// Stand-in for the helper library: a pool that builds items when none is free.
using System;
using System.Collections.Generic;

namespace RALNOFEN.DataStructures.Generic
{
    public class ConstructingPool<T>
    {
        private readonly Func<T> constructor;
        private readonly Stack<T> available = new Stack<T>();
        private readonly List<T> checkedOut = new List<T>();

        public Action<T> onCheckIn;
        public Action<T> onCheckOut;

        public ConstructingPool(Func<T> constructor)
        {
            this.constructor = constructor;
        }

        public T CheckOut()
        {
            T item = available.Count > 0 ? available.Pop() : constructor();
            checkedOut.Add(item);
            onCheckOut?.Invoke(item);
            return item;
        }

        public void CheckInAll()
        {
            foreach (T item in checkedOut)
            {
                onCheckIn?.Invoke(item);
                available.Push(item);
            }

            checkedOut.Clear();
        }
    }
}
