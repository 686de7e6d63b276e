using System.Collections.Generic;

namespace ObleDex.Classes
{
    /// <summary>
    /// Index 0 is the top of the stack. Push inserts at the front, and once Count exceeds
    /// MaximumCapacity the oldest item at the end is dropped.
    /// </summary>
    public class LimitedStack<T> : List<T>
    {
        #region Properties

        public int MaximumCapacity { get; private set; }

        #endregion

        public LimitedStack(int maximumCapacity)
        {
            MaximumCapacity = maximumCapacity;
        }

        /// <summary>
        /// Ubacuje vrednosti na vrh steka
        /// </summary>
        /// <param name="item">Vrednost</param>
        /// <remarks>Ako se postigne maksimum, broj elemenata se ne povećava</remarks>
        public void Push(T item)
        {
            Insert(0, item);

            if (Count > MaximumCapacity)
            {
                RemoveAt(Count - 1);
            }
        }

        /// <summary>
        /// Vadi vrednost sa vrha steka
        /// </summary>
        /// <returns>Vrednost sa vrha</returns>
        public T Pop()
        {
            if (Count > 0)
            {
                T item = this[0];

                RemoveAt(0);

                return item;
            }

            // An empty stack returns default(T), which is null for reference types, instead of
            // throwing.
            return default(T);
        }
    }
}
