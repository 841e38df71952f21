/*
 * Keeps decoded events in insertion order in a linked list and exposes them by position, by
 * enumeration and through a running count. Each mutating call writes the list's new size to Count.
 * The Count setter recomputes ByteLength as count times the 14-byte event size and only then
 * raises CountChanged, so listeners see a ByteLength that matches the new count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FirmwareTool.TFT_Logging_1131
{
    class EventInfo1131Collection : IEnumerable
    {
        private int _count;
        private int _byteLength;

        private LinkedList<EventInfo1131> _eventInfoList = new LinkedList<EventInfo1131>();

        /// <summary>
        /// Walks from the head of the list, so a lookup costs time in proportion to index; index 2
        /// follows Next twice from First. An index below 0 or past the last element throws
        /// ArgumentOutOfRangeException, with the index text as the parameter name.
        /// </summary>
        private EventInfo1131 GetEvent(int index)
        {
            if (index < 0 || index > (_eventInfoList.Count - 1))
            {
                throw new ArgumentOutOfRangeException(index.ToString(),
                    "Index out of bounds.");
            }

            LinkedListNode<EventInfo1131> returnNode = _eventInfoList.First;

            for (int i = 0; i <= index; i++)
            {
                if (i == index)
                {
                    break;
                }
                returnNode = returnNode.Next;
            }

            return returnNode != null ? returnNode.Value : null;
        }
        public EventInfo1131 this[int index]
        {
            get { return GetEvent(index); }
        }


        public int Count
        {
            get { return _count; }
            // Order matters: ByteLength is set before OnCountChanged, so a handler reading it
            // after a third event is added gets 42.
            private set
            {
                _count = value;
                ByteLength = _count * EventInfo1131.ByteLength;
                OnCountChanged(EventArgs.Empty);
            }
        }

        public int ByteLength
        {
            get { return _byteLength; }
            private set { _byteLength = value; }
        }


        public event EventHandler CountChanged;

        public void Add(EventInfo1131 eventToAdd)
        {
            _eventInfoList.AddLast(eventToAdd);
            Count = _eventInfoList.Count;
        }

        public void AddFirst(EventInfo1131 eventToAdd)
        {
            _eventInfoList.AddFirst(eventToAdd);
            Count = _eventInfoList.Count;
        }

        public void AddLast(EventInfo1131 eventToAdd)
        {
            _eventInfoList.AddLast(eventToAdd);
            Count = _eventInfoList.Count;
        }

        public void Clear()
        {
            _eventInfoList.Clear();
            Count = _eventInfoList.Count;
        }

        /// <summary>
        /// LinkedList.RemoveFirst and RemoveLast throw InvalidOperationException on an empty list,
        /// before Count is touched.
        /// </summary>
        public void RemoveFirst()
        {
            _eventInfoList.RemoveFirst();
            Count = _eventInfoList.Count;
        }

        public void RemoveLast()
        {
            _eventInfoList.RemoveLast();
            Count = _eventInfoList.Count;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (EventInfo1131 e in _eventInfoList)
            {
                yield return e;
            }
        }


        protected virtual void OnCountChanged(EventArgs e)
        {
            EventHandler handler = CountChanged;
            handler?.Invoke(this, e);
        }
    }
}
