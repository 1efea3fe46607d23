using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation.Collections;

namespace MovieMaker.Common
{
    /// <summary>
    /// The pages' DefaultViewModel: a dictionary that tells bindings when a key is added, changed
    /// or removed, so a value set after the page is shown still reaches the page.
    /// </summary>
    public class ObservableDictionary : IObservableMap<string, object>
    {
        private class ObservableDictionaryChangedEventArgs : IMapChangedEventArgs<string>
        {
            public ObservableDictionaryChangedEventArgs(CollectionChange change, string key)
            {
                this.CollectionChange = change;
                this.Key = key;
            }

            public CollectionChange CollectionChange { get; private set; }
            public string Key { get; private set; }
        }

        private Dictionary<string, object> _dictionary = new Dictionary<string, object>();
        public event MapChangedEventHandler<string, object> MapChanged;

        private void InvokeMapChanged(CollectionChange change, string key)
        {
            // Copied first so a handler removed on another thread between the check and the call
            // does not leave a null to invoke.
            var eventHandler = MapChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new ObservableDictionaryChangedEventArgs(change, key));
            }
        }

        public object this[string key]
        {
            get
            {
                // A missing key throws KeyNotFoundException; use TryGetValue to probe.
                return this._dictionary[key];
            }
            set
            {
                // Checked before the write, because afterwards the key always exists. Setting the
                // same value again still raises ItemChanged.
                bool exists = this._dictionary.ContainsKey(key);
                this._dictionary[key] = value;
                this.InvokeMapChanged(exists ? CollectionChange.ItemChanged : CollectionChange.ItemInserted, key);
            }
        }

        public void Add(string key, object value)
        {
            // A duplicate key throws here, before any event is raised.
            this._dictionary.Add(key, value);
            this.InvokeMapChanged(CollectionChange.ItemInserted, key);
        }

        public void Add(KeyValuePair<string, object> item)
        {
            this.Add(item.Key, item.Value);
        }

        public bool Remove(string key)
        {
            if (this._dictionary.Remove(key))
            {
                this.InvokeMapChanged(CollectionChange.ItemRemoved, key);
                return true;
            }
            return false;
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            object currentValue;
            // Removes only when the stored value equals the given one; Object.Equals lets either
            // be null.
            if (this._dictionary.TryGetValue(item.Key, out currentValue) && Object.Equals(item.Value, currentValue))
            {
                return this.Remove(item.Key);
            }
            return false;
        }

        public void Clear()
        {
            // Keys are copied out first so each can still be reported after the dictionary is
            // emptied; the events come only once every key is gone. An empty dictionary raises
            // none.
            var priorKeys = this._dictionary.Keys.ToArray();
            this._dictionary.Clear();
            foreach (var key in priorKeys)
            {
                this.InvokeMapChanged(CollectionChange.ItemRemoved, key);
            }
        }

        public ICollection<string> Keys
        {
            // A live, read-only view that follows later changes.
            get { return this._dictionary.Keys; }
        }

        public ICollection<object> Values
        {
            get { return this._dictionary.Values; }
        }

        public int Count
        {
            get { return this._dictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool ContainsKey(string key)
        {
            return this._dictionary.ContainsKey(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            return this._dictionary.TryGetValue(key, out value);
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            // Matches key and value together, not just the key.
            return ((ICollection<KeyValuePair<string, object>>)this._dictionary).Contains(item);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, object>>)this._dictionary).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return this._dictionary.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._dictionary.GetEnumerator();
        }
    }
}
