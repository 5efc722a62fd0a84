/*
 * Defines two byte-backed column types, one for window type and one for object type, whose Value
 * property reads and writes the stored byte as an enum. Setting Value clears IsNull before it
 * stores the enum's number.
 */
using System;
using Selbenix.Data;
using Selbenix.Data.TableProcessor;

namespace MiveRia.PribeTor
{
  class colWindowType:clsColumnByte
  {
    public enum enWinType { AllWindowTypes=0,MasterfileWindows=1, SecondaryWindows=2, LookupWindows=3 }
    public colWindowType(int iKeyNumber)
      : base("Window Type", iKeyNumber, true)
    { }
    public enWinType Value
    {
      // The stored byte is cast without a range check, so a byte with no matching member comes
      // back as that bare number in the enum type.
      get { return (enWinType)mByteValue; }
      set { IsNull = false; mByteValue = (byte)value; }
    }
  }
  class colObjectType : clsColumnByte
  {
    public enum enObjectType 
    { 
      General=0,
      Button=1,
      WindowSeperator=2,
      ToolbarLine=3,
      WindowPrint=4,
      HiddenField=5,
      Field=6,
      ButtonSeperator=7,
      SuperComponent=8,
      WindowNote=9,
      WindowHelp=10,
      BrowseButton=11
    }
    public colObjectType(int iKeyNumber)
      : base("Object Type", iKeyNumber, true)
    { }
    public enObjectType Value
    {
      get { return (enObjectType)mByteValue; }
      set { IsNull = false; mByteValue = (byte)value; }
    }
  }
}
