using System.Collections;
using System.Collections.Generic;

namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// Sectors are kept in ascending sequence-number order, with at most one sector per sequence
    /// number.
    /// </summary>
    internal class TFTLog1131SectorCollection : IEnumerable
    {
        public event System.EventHandler CountChanged;

        private int _count;
        private int _byteLength;
        private LinkedList<TFTLog1131Sector> _logSectorList = new LinkedList<TFTLog1131Sector>();

        /// <summary>
        /// Function to get a log by its index
        /// </summary>
        /// <param name="index">input index to return log for</param>
        /// <returns>log if found; throws if index outside of range</returns>
        private TFTLog1131Sector GetLogSector(int index)
        {
            // The lookup walks the list from the front, so its cost grows with the index.
            if (index < 0 || index > _logSectorList.Count - 1) throw new System.ArgumentOutOfRangeException(index.ToString(), "Index is out of bounds.");

            var logListNode = _logSectorList.First;
            for (int i = 0; i <= index; i++)
            {
                if (i == index) break;
                logListNode = logListNode.Next;
            }

            if (logListNode == null)

                return null;
            else
                return logListNode.Value;
        }

        /// <summary>
        /// Indexer for using TFTLog1131SectorCollection like an array, returns a TFTLog1131Sector.
        /// </summary>
        /// <param name="index">zero-based index referencing a TFTLog1131Sector in the collection </param>
        /// <returns>returns the TFTLog1131Sector based on the index</returns>
        public TFTLog1131Sector this[int index] => GetLogSector(index);

        /// <summary>
        /// Number of Log Sectors in the collection. Gets fired off CountChanged event.
        /// </summary>
        public int Count
        {
            get => _count;
            private set
            {
                _count = value;
                // Every sector counts as the full 131072 bytes whatever it holds, so 3 sectors
                // give 393216. The int product wraps once there are 16384 sectors.
                ByteLength = _count * TFTLog1131Sector.SectorSize;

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
        /// Public method used to add a log to the Log Sector Collection.
        /// </summary>
        /// <param name="sectorToAdd">log sector instance to be added to the collection</param>
        public void Add(TFTLog1131Sector sectorToAdd)
        {
            // A sector whose sequence number is already present replaces the old one at the same
            // position. Count stays the same, so CountChanged does not fire.
            int sequenceFoundIndex = ContainsSequence(sectorToAdd.SequenceNumber);

            if (sequenceFoundIndex < 0)
            {
                _logSectorList.AddLast(sectorToAdd);
                Count = _logSectorList.Count;
            }
            else
            {
                var logListNode = _logSectorList.First;
                for (int i = 0; i <= sequenceFoundIndex; i++)
                {
                    if (i == sequenceFoundIndex) break;
                    logListNode = logListNode.Next;
                }

                _logSectorList.AddBefore(logListNode, sectorToAdd);
                _logSectorList.Remove(logListNode);
            }

            // The whole list is re-sorted after every add, so sectors may be added in any order.
            LinkedListMergeSort(ref _logSectorList);
        }

        /// <summary>
        /// Public method to clear the TFTLog1131SectorCollection.
        /// </summary>
        public void Clear()
        {
            _logSectorList.Clear();
            // Count is set even when the list was already empty, so CountChanged still fires.
            Count = 0;
        }

        /// <summary>
        /// Public function to give the ability to enumerate through the TFTLog1131SectorCollection.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            // This enumerates in sorted order. Changing the collection during enumeration throws
            // from the underlying LinkedList.
            foreach (var s in _logSectorList)
            {
                yield return s;
            }
        }

        /// <summary>
        /// Function to check if the collection has the sequence number already
        /// </summary>
        /// <param name="sequenceNumber">Sequence number to check against TFTLog1131SectorCollection.</param>
        /// <returns></returns>
        private int ContainsSequence(int sequenceNumber)
        {
            int i = 0;

            // This returns the position of the first match, or -1 when there is none.
            foreach (var s in _logSectorList)
            {
                if (s.SequenceNumber == sequenceNumber)
                {
                    return i;
                }
                i++;
            }

            return -1;
        }

        /// <summary>
        /// Merge sort algorithm for the linked list. This way, do not have to attempt to find the
        /// smallest or largest value in the list, which would be 0(nlogn); instead we can do the
        /// divide and conquer algorithm which will go through 0(n) operations a total of 0(log n)
        /// times, giving us 0(n)log(n) either way.
        /// </summary>
        /// <param name="llListToSort">linked list to be sorted by sequence number</param>
        /// <returns>1(success)</returns>
        private int LinkedListMergeSort(ref LinkedList<TFTLog1131Sector> llListToSort)
        {
            // The values are copied into two halves, each half is sorted recursively, and the
            // halves are merged back into the same list instance. Nodes taken from the list before
            // the sort no longer belong to it afterwards.
            LinkedList<TFTLog1131Sector> llListFront = new LinkedList<TFTLog1131Sector>();
            LinkedList<TFTLog1131Sector> llListBack = new LinkedList<TFTLog1131Sector>();
            LinkedListNode<TFTLog1131Sector> FrontNode;

            if (llListToSort.Count <= 1) return 1;

            int i = 0;
            FrontNode = llListToSort.First;
            // The front half takes Count / 2 items, so 5 sectors split into 2 and 3.
            for (; i < llListToSort.Count / 2; i++)
            {
                llListFront.AddLast(FrontNode.Value);
                FrontNode = FrontNode.Next;
            }
            for (; i < llListToSort.Count; i++)
            {
                llListBack.AddLast(FrontNode.Value);
                if (!FrontNode.Equals(llListToSort.Last)) FrontNode = FrontNode.Next;
            }
            LinkedListMergeSort(ref llListFront);
            LinkedListMergeSort(ref llListBack);

            LinkedListNode<TFTLog1131Sector> FrontNodel = llListFront.First;
            LinkedListNode<TFTLog1131Sector> BackNodel = llListBack.First;
            llListToSort.Clear();
            // Once one half is empty, the remaining items come from the other half. On equal
            // sequence numbers the back item goes first; Add keeps the numbers unique.
            for (int count = llListFront.Count + llListBack.Count, n = 0; n < count; n++)
            {
                if (llListBack.Count == 0)
                {
                    llListToSort.AddLast(FrontNodel.Value);
                    llListFront.Remove(llListFront.First);
                    FrontNodel = llListFront.First;
                }
                else if (llListFront.Count == 0)
                {
                    llListToSort.AddLast(BackNodel.Value);
                    llListBack.Remove(llListBack.First);
                    BackNodel = llListBack.First;
                }
                else if (FrontNodel.Value.SequenceNumber < BackNodel.Value.SequenceNumber)
                {
                    llListToSort.AddLast(FrontNodel.Value);
                    llListFront.Remove(llListFront.First);
                    FrontNodel = llListFront.First;
                }
                else
                {
                    llListToSort.AddLast(BackNodel.Value);
                    llListBack.Remove(llListBack.First);
                    BackNodel = llListBack.First;
                }
            }

            return 1;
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
