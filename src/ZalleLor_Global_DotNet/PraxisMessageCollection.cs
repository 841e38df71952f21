/*
 * Keeps an ordered set of messages, at most one per message type, and converts between that set
 * and one byte block of messages laid end to end. An array keeps insertion order for indexing,
 * enumeration and ToArray. A dictionary keyed by type serves lookups and duplicate checks. Add and
 * Remove update both, together with Count and ByteLength, and each change to those two raises its
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using log4net;

namespace ZalleLor_Global_DotNet
{
    public class PraxisMessageCollection : IEnumerable
    {
        #region Constructors

        // These initialize an instance of the object, optionally with the data of an array of bytes.
        public PraxisMessageCollection(byte[] dataArray)
        {
            Populate(dataArray); 
        }
        public PraxisMessageCollection()
        {
            
        }
        #endregion

        #region Properties

        /// <summary>
        /// Sum of the MessageLength of every message held, which ToArray uses as its buffer size.
        /// </summary>
        public int ByteLength
        {
            get
            {
                return _byteLength; 
            }
            private set
            {
                _byteLength = value;
                OnByteLengthChanged(EventArgs.Empty);
            }
        }


        public int Count
        {
            get
            {
                return _count; 
            }
            private set
            {
                _count = value;
                OnCountChanged(EventArgs.Empty); 
            }
        }


        public PraxisMessage this [int index] 
        {
            get
            {
                // The index is bounded by Count, not by the array length; the two agree after Add,
                // Remove or Clear.
                if ((index > (Count - 1)) || (index < 0))
                {
                    throw new ArgumentOutOfRangeException(index.ToString(), "Index is out of bounds.");
                }
                else
                { 
                    return _messageArray[index]; 
                }
            }
        }


        public PraxisMessage this[PAT_MSG_TYPE msgType]
        {
            get
            {
                if (!(_messageTable.ContainsKey(msgType)))
                {
                    throw new ArgumentException("Collection does not contain message of type: " + msgType.ToString()); 
                }
                else
                {
                    // Logs only when the firmware tool's log_patmsg setting is on, and records the
                    // type with its length.
                    if (FirmwareTool.Settings.log_patmsg == true)
                    {
                        ILog externalPraxisMessageLogger = LogManager.GetLogger(typeof(PraxisMessage));
                        externalPraxisMessageLogger.Debug("PAT_MSG_TYPE " + msgType + ": " + _messageTable[msgType].MessageLength);
                    }
                    return _messageTable[msgType];
                }
            }
        }


        #endregion


        #region Private Field Members

        private PraxisMessage[] _messageArray;


        private Dictionary<PAT_MSG_TYPE, PraxisMessage> _messageTable = new Dictionary<PAT_MSG_TYPE, PraxisMessage>();


        private int _byteLength;


        private int _count; 

        #endregion

        #region Methods and Functions

        #region IENumerate Interface Methods
        
        public IEnumerator GetEnumerator()
        {
            if (_messageArray == null)
            {
                yield break;
            }

            foreach (PraxisMessage msg in _messageArray)
            {
                yield return msg;
            }
        }
        #endregion

        /// <summary>
        /// Splits a byte block into messages, using each message's own 2-byte little-endian length,
        /// which includes its 4 header bytes. Example: 06 00 01 00 AA BB 05 00 02 00 CC gives two
        /// messages of 6 and 5 bytes, types 1 and 2. Messages already in the collection are kept,
        /// and new ones are added after them.
        /// </summary>
        public void Populate (byte[] dataArray)
        { 
            LinkedList<byte[]> msgList = new LinkedList<byte[]>();
            int i = 0;


            // Needs at least 3 bytes left from i, so one or two trailing bytes are ignored.
            while (i < (dataArray.Length - 2))         
            {
                UInt16 length = (UInt16)(((UInt16)dataArray[i+1] << 8) | ((UInt16)dataArray[i]));
                // A length below the 4 header bytes would loop forever or give a message without
                // its type, and an overlong one would read past the end, so parsing stops at the
                // first such entry.
                if (length < 4 || length > dataArray.Length - i)
                {
                    break;
                }
                byte[] msgData = new byte[length]; 

                for (int j = 0; j < length; j++)
                {
                    msgData[j] = dataArray[i + j];
                }

                msgList.AddLast(msgData);
                i += length;
            } 

            foreach (byte[] msgData in msgList)
            {
                // A message that cannot be added, such as a second one of a type already present,
                // is dropped without notice, and the remaining messages are still added.
                try
                {
                    Add(new PraxisMessage(msgData));
                }
                catch
                {
                    
                }
            }
        }


        /// <summary>
        /// Throws for a type already present before anything changes, so the array and the table
        /// stay in step.
        /// </summary>
        public void Add(PraxisMessage messageToAdd)
        {
            if (_messageTable.ContainsKey(messageToAdd.MessageType))
            {
                throw new ArgumentException("Collection already contains message of type: " + messageToAdd.MessageType.ToString());
            }


            _messageTable.Add(messageToAdd.MessageType, messageToAdd);

            // The array is rebuilt one slot larger on each add, with earlier messages kept in
            // their order.
            PraxisMessage[] tempMessageArray = new PraxisMessage[Count + 1];

            if(_messageArray == null)
            {
                tempMessageArray[0] = messageToAdd; 
            }
            else
            {
                _messageArray.CopyTo(tempMessageArray, 0);
                tempMessageArray[_messageArray.Length] = messageToAdd; 
            }

            _messageArray = tempMessageArray;

            Count = Count + 1;
            ByteLength = ByteLength + messageToAdd.MessageLength;
        }


        /// <summary>
        /// Matches by type, not by object: any message of the same type removes the stored one, and
        /// ByteLength drops by the passed message's MessageLength.
        /// </summary>
        public void Remove(PraxisMessage messageToRemove)
        {
            if (!_messageTable.ContainsKey(messageToRemove.MessageType))
            {
                throw new ArgumentException("Collection does not contain message of type: " + messageToRemove.MessageType.ToString()); 
            }


            _messageTable.Remove(messageToRemove.MessageType); 

            // The table check above means exactly one array entry has that type, so the new array
            // of Count - 1 slots is filled exactly.
            PraxisMessage[] tempMessageArray = new PraxisMessage[Count - 1];
            int j = 0; 

            for (int i = 0; i < _messageArray.Length; i++)
            {
                if (_messageArray[i].MessageType != messageToRemove.MessageType)
                { 
                    tempMessageArray[j] = _messageArray[i];
                    j++; 
                }
            }

            _messageArray = tempMessageArray;

            Count = Count - 1;
            ByteLength = ByteLength - messageToRemove.MessageLength; 
        }


        /// <summary>
        /// Raises both change events even when the collection was already empty.
        /// </summary>
        public void Clear()
        {
            _messageArray = null;
            _messageTable.Clear(); 
            Count = 0;
            ByteLength = 0; 
        }


        public bool ContainsMessage(PAT_MSG_TYPE msgType)
        {
            return _messageTable.ContainsKey(msgType); 
        }

        /// <summary>
        /// Writes the messages in insertion order, each as its own bytes; an empty collection gives
        /// an empty array.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] data = new byte[_byteLength];
            int offset = 0;

            if (_messageArray == null)
            {
                return data;
            }


            foreach (PraxisMessage msg in _messageArray)
            {
                if (msg != null)
                {
                    byte[] tempData = msg.ToArray();
                    tempData.CopyTo(data, offset);
                    offset += tempData.Length;
                }
            }

            return data; 
        }

        #endregion




        #region Events 


        /// <summary>
        /// Event that is raised when the Count property changes.
        /// </summary>
        public event EventHandler CountChanged;


        /// <summary>
        /// Event that is raised when the ByteLength property changes.
        /// </summary>
        public event EventHandler ByteLengthChanged;


        /// <summary>
        /// Callback methods that raises the CountChanged event.
        /// </summary>
        /// <param name="e">EventArgs instance or one of its derived classes that encapsulate this event state.</param>
        protected virtual void OnCountChanged(EventArgs e)
        {
            if (CountChanged != null) { CountChanged(this, e); }
        }


        protected virtual void OnByteLengthChanged(EventArgs e)
        {
            if (ByteLengthChanged != null) { ByteLengthChanged(this, e); }
        }


        #endregion
    }
}
