using System.Collections;
using System.Collections.Generic;

namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// Memory records are kept in insertion order, so the oldest is first; that is the record the
    /// sector removes on overflow.
    /// </summary>
    internal class TFTLog1131MemoryCollection : IEnumerable
    {
        public event System.EventHandler CountChanged;

        private LinkedList<TFTLog1131Memory> _logMemoryList = new LinkedList<TFTLog1131Memory>();
        private int _count;
        private int _byteLength;

        /// <summary>
        /// Function to get a log memory by its index.
        /// </summary>
        /// <param name="index">input index to return log memory for</param>
        /// <returns>log if found; throws if index outside of range</returns>
        private TFTLog1131Memory GetLogMemory(int index)
        {

            // The lookup walks from the front, so index access costs time in proportion to the
            // index.
            if (index < 0 || index > _logMemoryList.Count - 1) throw new System.ArgumentOutOfRangeException(index.ToString(), "Index out of bounds.");

            var logListNode = _logMemoryList.First;
            for (int i = 0; i <= index; i++)
            {
                if (i == index) break;
                logListNode = logListNode.Next;
            }

            if (logListNode == null) return null; else return logListNode.Value;
        }

        /// <summary>
        /// Indexer for using TFTLog1131MemoryCollection like an array, returns a TFTLog1131Memory.
        /// </summary>
        /// <param name="index">zero-based index referencing a TFTLog1131Memory in the collection </param>
        /// <returns>returns the TFTLog1131Memory based on the index</returns>
        public TFTLog1131Memory this[int index] => GetLogMemory(index);

        /// <summary>
        /// Number of log memory items in the collection. Gets fired off CountChanged event.
        /// </summary>
        public int Count
        {
            get => _count; 
            private set
            {
                _count = value;
                // ByteLength is Count times 14 bytes, so 100 records take 1400. Every change fires
                // CountChanged, which the owning sector uses to enforce its size.
                ByteLength = _logMemoryList.Count * TFTLog1131Memory.ByteLength;
                OnCountChanged(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// ByteLength wrapper to account for possible firmware changes of the log size
        /// </summary>
        public int ByteLength
        {
            get => _byteLength; 
            private set => _byteLength = value;
        }

        /// <summary>
        /// Public method used to add a log to the Log Memory Collection.
        /// </summary>
        /// <param name="logMemoryToAdd">log memory instance to be added to the collection</param>
        public void Add(TFTLog1131Memory logMemoryToAdd)
        {
            _logMemoryList.AddLast(logMemoryToAdd);
            Count = _logMemoryList.Count;
        }

        /// <summary>
        /// Removes the first memory item
        /// </summary>
        public void RemoveFirst()
        {
            // This throws InvalidOperationException on an empty collection. Otherwise CountChanged
            // fires again, which can re-enter the sector's handler.
            _logMemoryList.RemoveFirst();
            Count = _logMemoryList.Count;
        }

        /// <summary>
        /// Removes the last memory item
        /// </summary>
        public void RemoveLast()
        {
            // This throws InvalidOperationException on an empty collection, just like RemoveFirst.
            _logMemoryList.RemoveLast();
            Count = _logMemoryList.Count;
        }

        /// <summary>
        /// Gets the index of the log memory item. Does not work well due to the fact LinkedList does not
        /// allow for a memory index to be accessed other than moving from one end to the other.
        /// </summary>
        /// <param name="memoryToLocate">TFTLog1131Memory instance to locate within the TFTLog1131MemoryCollection</param>
        /// <returns>position within collection, -1 if not found</returns>
        public int GetMemoryIndex(TFTLog1131Memory memoryToLocate)
        {
            int idxToReturn = -1;
            if (_logMemoryList.Count == 0) return idxToReturn;

            var idx = 0; 

            foreach (var memory in _logMemoryList)
            {
                // Records are matched by reference, so a later record logged for the same Index
                // gets its own position.
                if (memory == memoryToLocate)
                {
                    idxToReturn = idx;
                    break;
                }
                idx++;
            }

            return idxToReturn;
        }

        /// <summary>
        /// Public function to give the ability to enumerate through the TFTLog1131MemoryCollection.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            // Changing the collection while enumerating throws from the underlying LinkedList.
            foreach (var l in _logMemoryList)
            {
                yield return l;
            }
        }

        /// <summary>
        /// Protected virtual function for the CountChanged event.
        /// </summary>
        /// <param name="e">Standard System.EventArgs</param>
        protected virtual void OnCountChanged(System.EventArgs e)
        {
            System.EventHandler handler = CountChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
