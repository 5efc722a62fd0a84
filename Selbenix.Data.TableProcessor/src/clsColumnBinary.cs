using System;
using System.Collections.Generic;

namespace Selbenix.Data.TableProcessor
{
    /// <summary>
    /// This class stores a binary value as a byte array and returns that array
    /// when the value is retrieved.
    /// </summary>
    public class clsColumnBinary : clsColumn
    {
        /// <summary>
        /// Binary columns report dtPointer as their data type.
        /// </summary>
        public clsColumnBinary() 
        {
            DataType = enDataType.dtPointer;
            Clear();
        }

        /// <summary>
        /// Construct a new instance of clsColumnBinary
        /// </summary>
        /// <param name="pName">Column name</param>
        public clsColumnBinary(String pName)
        {
            // A binary column is never a key and never a list column.
            Name = pName;
            DataType = enDataType.dtPointer;
            KeyNumber = 0;
            ListColumn = false;
            Clear();
        }

        /// <summary>
        /// Clear the column to nothing
        /// </summary>
        public override void Clear()
        {
            IsNull = true;
            // Both arrays are reset to empty rather than null, so ToSQLString can read
            // PointerAddress.Length without failing after Clear.
            mBinaryValue = new List<byte>().ToArray();
            PointerAddress = new List<byte>().ToArray();
        }

        /// <summary>
        /// Set or return the current binary value
        /// </summary>
        public byte[] Value
        {
            get
            {
                return mBinaryValue;
            }
            // The array is stored as given, without copying, and IsNull becomes false even when
            // the array is null or empty.
            set
            {
                IsNull = false;
                mBinaryValue = value;
            }
        }

    }
 }
