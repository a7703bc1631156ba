/*
 * An ArrayList used as a stack with an optional size cap. Add and Push append at the end, and Pop
 * and Peek read the end. Once the cap is reached, Add drops the oldest item at index 0. A cap of
 * zero or less means no limit.
 */
using System;
using System.Collections;
using System.Text;

namespace cz.belletix.util
{
    public class LimitedStack : ArrayList
    {
        private int _maxSize = -1;

        #region konstruktor
        /// <summary>
        /// The initial capacity is the cap when it is positive, else 0.
        /// </summary>
        public LimitedStack(int maxSize) : base((maxSize > 0) ? maxSize : 0)
        {
            this._maxSize = maxSize;
        }

        /// <summary>
        /// The initial capacity is clamped to maxSize when a non-negative cap is smaller than
        /// initialSize.
        /// </summary>
        public LimitedStack(int maxSize, int initialSize) : base((maxSize >= 0 && initialSize > maxSize) ? maxSize : initialSize)
        {
            this._maxSize = maxSize;
        }
        #endregion

        #region manipulace s polem
        /// <summary>
        /// With cap 3 holding a, b, c, Add(d) removes a, leaves b, c, d and returns 2.
        /// </summary>
        public override int Add(object value)
        {
            if (this.Count + 1 > _maxSize && _maxSize > 0)
                this.RemoveAt(0);

            return base.Add(value);
        }

        /// <summary>
        /// Metoda je stejná jako Add
        /// </summary>
        /// <returns>Index vloženého elementu</returns>
        public int Push(object value)
        {
            return this.Add(value);
        }

        /// <summary>
        /// Pokud je zásobník prázdný vrací hodnotu null, jinak vrací last element a odstarní ho
        /// </summary>
        public object Pop()
        {
            if (this.Count <= 0)
                return null;

            int lastIndex = this.Count - 1;
            object retVal = this[lastIndex];
            this.RemoveAt(lastIndex);

            return retVal;
        }

        /// <summary>
        /// Vrací poslední element pokud je zásobník prázdný, pak vrací null
        /// </summary>
        public object Peek()
        {
            if (this.Count <= 0)
                return null;

            return this[this.Count - 1];
        }
        #endregion

        #region transofrmátory
        /// <summary>
        /// Items are listed oldest first, each quoted on its own line; an empty stack gives the
        /// type name followed by ": Empty".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (this.Count <= 0)
                return base.ToString() + ": Empty";

            for (int i = 0; i < this.Count; i++)
            {
                sb.AppendFormat("'{0}'\n", this[i]);
            }

            return sb.ToString();
        }
        #endregion
    }
}
