/*
 * Enumerator that yields itself without end: MoveNext always succeeds and Current is always this
 * same instance.
 */
using System;
using System.Collections.Generic;

namespace InstagramUploader
{
    public class InstagramUploader:IEnumerator<Object>
    {
        /// <summary>
        /// Ignores the optional callback and returns the instance unchanged.
        /// </summary>
        public object Decrypt(Action a=null)
        {
            return this;
        }

        public object Current
        {
            get
            {
                return this;
            }
        }

        public bool MoveNext()
        {
            return true;
        }

        public void Reset()
        {
         }

        public void Dispose()
        {
        }
    }
}
