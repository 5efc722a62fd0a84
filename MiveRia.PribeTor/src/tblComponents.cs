/*
 * Maps components, subcomponents and text rows, and stores each record's object and script text as
 * chains of text rows. Load finds a row by its key and then concatenates both chains. Save writes
 * new chains, saves the row with the new IDs, and then removes the old chains. Delete removes the
 * chains and then the row. Every text processor is built from the caller's processor's cData.
 * tblComponent can also edit name="value" properties in ObjectText and %key% placeholders in
 * ScriptText, but only in memory until Save is called.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Selbenix.Data;
using Selbenix.Data.TableProcessor;

namespace MiveRia.PribeTor
{
  class tblComponent:iTableRecord
  {
    /// <summary>
    /// Load fills only this column before FindByPK, so a component is looked up by its name.
    /// </summary>
    public clsColumnString ComponentName = new clsColumnString("Component Name", 40, 1, true);
    public clsColumnString Description = new clsColumnString("Description", 255, 0, true);
    public colWindowType   WindowType = new colWindowType(0);
    public colObjectType   ObjectType = new colObjectType(0);
    public clsColumnString CreatedByUserID = new clsColumnString("Created User", 20, 0, false);
    public clsColumnString CreatedMachine = new clsColumnString("Created Machine", 20, 0, false);
    public clsColumnString ChangedByUserID = new clsColumnString("Changed User", 20, 0, false);
    public clsColumnString ChangedMachine = new clsColumnString("Changed Machine", 20, 0, false);
    public clsColumnDate LastSubmittedDate = new clsColumnDate("Last Submitted Date", 0, false);
    public clsColumnBoolean Changed = new clsColumnBoolean("Changed", 0, false);
    public clsColumnBoolean SystemComponent = new clsColumnBoolean("SystemComponent", 0, false);
    public clsColumnInt64 ObjectTextID = new clsColumnInt64("Object Text ID", 0, true);
    public clsColumnInt64 ScriptTextID = new clsColumnInt64("Script Text ID", 0, true);
    /// <summary>
    /// These are plain fields, not columns: Load fills them from the chains named by ObjectTextID
    /// and ScriptTextID, and Save turns them into new chains.
    /// </summary>
    public string ObjectText = "";
    public string ScriptText = "";
    public List<tblSubComponent> SubComponents = new List<tblSubComponent>();
    public string TableName { get { return "DWG_Component_MSTR"; } }
    /// <summary>
    /// Returns null when no row matches. A text ID of 0 loads as "", because LoadText stops at 0.
    /// </summary>
    public static tblComponent Load(clsTableProcessor<tblComponent> cTP, string ComponentName)
    {
      clsTableProcessor<tblText> cTPText = new clsTableProcessor<tblText>(cTP.cData);
      tblComponent cComponent = new tblComponent();
      cComponent.ComponentName.Value = ComponentName;

      //load comp
      cComponent = cTP.FindByPK(cComponent);
      // A missing row returns before any text is read.
      if (cComponent == null)
        return cComponent;

      //now load text
      cComponent.ObjectText = tblText.LoadText(cTPText, cComponent.ObjectTextID.Value);
      cComponent.ScriptText = tblText.LoadText(cTPText, cComponent.ScriptTextID.Value);

      return cComponent;
    }

    /// <summary>
    /// Text errors are swallowed so the row is still deleted; an ID of 0 means there is no chain to
    /// remove.
    /// </summary>
    public static void Delete(clsTableProcessor<tblComponent> cTP, tblComponent cComponent)
    {
      clsTableProcessor<tblText> cTPText = new clsTableProcessor<tblText>(cTP.cData);

      try
      {
        if (cComponent.ScriptTextID.Value != 0)
          tblText.DeleteText(cTPText, cComponent.ScriptTextID.Value);
        if (cComponent.ObjectTextID.Value != 0)
          tblText.DeleteText(cTPText, cComponent.ObjectTextID.Value);
      }
      catch { }
      cTP.Delete(cComponent);
    }

    /// <summary>
    /// New text chains are written and the row saved before the old chains are deleted, and delete
    /// errors are ignored. If writing the new text fails, the stored row keeps its old texts.
    /// </summary>
    public static void Save(clsTableProcessor<tblComponent> cTP, tblComponent cComponent)
    {
      clsTableProcessor<tblText> cTPText = new clsTableProcessor<tblText>(cTP.cData);
      // The old IDs are kept because SaveText overwrites the columns, and they are needed
      // afterwards to remove the replaced chains.
      long iOldScriptTextID = cComponent.ScriptTextID.Value;
      long iOldObjectTextID = cComponent.ObjectTextID.Value;

      try
      {
        // Each call writes a fresh chain, even for unchanged or empty text. An empty string still
        // becomes one empty chunk, so the IDs are nonzero after a successful save.
        cComponent.ScriptTextID.Value = tblText.SaveText(cTPText, cComponent.ScriptText);
        cComponent.ObjectTextID.Value = tblText.SaveText(cTPText, cComponent.ObjectText);
      }
      catch (Exception ee)
      {
        throw new TableProcessorException("Failed to write text objects to database", ee, "");
      }
      cTP.Save(cComponent, true);

      try
      {
        if (iOldScriptTextID != 0)
          tblText.DeleteText(cTPText, iOldScriptTextID);
        if (iOldObjectTextID != 0)
          tblText.DeleteText(cTPText, iOldObjectTextID);
      }
      catch { }
    }

    /// <summary>
    /// Returns false only when the property does not occur at all.
    /// </summary>
    public bool SetProperty(string sPropertyName, string sValue)
    {
      Match cProperty = FindProperty(sPropertyName);
      if (cProperty.Success == false)
        return false;

      // Takes the quoted value after the property's name. Example: name="abc" gives iStart at the
      // first quote, so the value between the two quotes is replaced.
      int iStart = cProperty.Index + cProperty.Length - 1;
      // iStart is the opening quote and iEnd the next quote after it. If there is no closing
      // quote, iEnd is -1 and Substring throws ArgumentOutOfRangeException.
      int iEnd = ObjectText.IndexOf('"', iStart + 1);

      // Example: in a name="abc" b, the match starts at 2 with length 6, so iStart is 7 and iEnd
      // is 11; setting "xy" gives a name="xy" b.
      ObjectText = ObjectText.Substring(0, iStart + 1) + sValue + ObjectText.Substring(iEnd);
      return true;
    }

    /// <summary>
    /// Returns "" both when the property is absent and when its value is empty, so callers cannot
    /// tell these apart.
    /// </summary>
    public string GetProperty(string sPropertyName)
    {
      Match cProperty = FindProperty(sPropertyName);
      if (cProperty.Success == false)
        return "";

      int iStart = cProperty.Index + cProperty.Length - 1;
      int iEnd = ObjectText.IndexOf('"', iStart + 1);

      // Using the same example, Substring(8, 11 - 7 - 1) returns abc.
      return ObjectText.Substring(iStart + 1, iEnd - iStart - 1);
    }

    // The name counts only as a whole word that starts the text or follows white space and is
    // followed by its opening quote, so it is not found inside another property's name or value.
    private Match FindProperty(string sPropertyName)
    {
      // White space and the equals sign are optional, so name "abc" also matches. Only the first
      // occurrence is used.
      return Regex.Match(ObjectText, @"(?<!\S)" + Regex.Escape(sPropertyName) + @"\s*=?\s*""");
    }
    /// <summary>
    /// Replaces every %key% placeholder. Returns false when none exists. The search goes on after
    /// each inserted value, so a value that itself contains %key% is not replaced again.
    /// </summary>
    public bool ReplaceKey(string sKeyname, string sValue)
    {       
      if (ScriptText.Contains("%" + sKeyname + "%") == false)
        return false;

      // Example: x%k%y%k% with key k and value Z gives xZy%k% after the first pass, then xZyZ; the
      // next search from index 4 finds nothing.
      int iStart = ScriptText.IndexOf("%" + sKeyname + "%");
      while (iStart >= 0)
      {
        // Adding 2 to the key length skips the two percent signs as well as the key.
        ScriptText = ScriptText.Substring(0, iStart) + sValue + ScriptText.Substring(iStart+sKeyname.Length+2);
        iStart = ScriptText.IndexOf("%" + sKeyname + "%", iStart + sValue.Length);
      }
      return true;

    }
  }

  /// <summary>
  /// A subcomponent is keyed by its component name plus its own ID, and it keeps its object and
  /// script text in text chains like a component.
  /// </summary>
  class tblSubComponent : iTableRecord
  {
    public clsColumnString ComponentName = new clsColumnString("Component Name", 50, 1, true);
    public clsColumnString SubComponentID = new clsColumnString("SubComponent ID", 20, 1, true);
    public colObjectType ObjectType = new colObjectType(0);
    public clsColumnInt64 ObjectTextID = new clsColumnInt64("Object Text ID", 0, true);
    public clsColumnInt64 ScriptTextID = new clsColumnInt64("Script Text ID", 0, true);
    public string ObjectText = "";
    public string ScriptText = "";
    public string TableName { get { return "DWG_SubComponent_MSTR"; } }
    /// <summary>
    /// Both key parts must be set before FindByPK; returns null when no row matches.
    /// </summary>
    public static tblSubComponent Load(clsTableProcessor<tblSubComponent> cTP, string ComponentName, string SubComponentID)
    {
      clsTableProcessor<tblText> cTPText = new clsTableProcessor<tblText>(cTP.cData);
      tblSubComponent cSubComponent = new tblSubComponent();
      cSubComponent.ComponentName.Value = ComponentName;
      cSubComponent.SubComponentID.Value = SubComponentID;

      //load comp
      cSubComponent = cTP.FindByPK(cSubComponent);
      if (cSubComponent == null)
        return cSubComponent;

      //now load text
      cSubComponent.ObjectText = tblText.LoadText(cTPText, cSubComponent.ObjectTextID.Value);
      cSubComponent.ScriptText = tblText.LoadText(cTPText, cSubComponent.ScriptTextID.Value);

      return cSubComponent;
    }

    /// <summary>
    /// Chain errors are ignored so the row is always attempted.
    /// </summary>
    public static void Delete(clsTableProcessor<tblSubComponent> cTP, tblSubComponent cSubComponent)
    {
      clsTableProcessor<tblText> cTPText = new clsTableProcessor<tblText>(cTP.cData);

      try
      {
        if (cSubComponent.ScriptTextID.Value != 0)
          tblText.DeleteText(cTPText, cSubComponent.ScriptTextID.Value);
        if (cSubComponent.ObjectTextID.Value != 0)
          tblText.DeleteText(cTPText, cSubComponent.ObjectTextID.Value);
      }
      catch { }
      cTP.Delete(cSubComponent);
    }

    /// <summary>
    /// Uses the same order as tblComponent.Save: new chains first, then the row, then the old
    /// chains, with delete errors ignored.
    /// </summary>
    public static void Save(clsTableProcessor<tblSubComponent> cTP, tblSubComponent cSubComponent)
    {
      clsTableProcessor<tblText> cTPText = new clsTableProcessor<tblText>(cTP.cData);
      long iOldScriptTextID = cSubComponent.ScriptTextID.Value;
      long iOldObjectTextID = cSubComponent.ObjectTextID.Value;

      try
      {
        cSubComponent.ScriptTextID.Value = tblText.SaveText(cTPText, cSubComponent.ScriptText);
        cSubComponent.ObjectTextID.Value = tblText.SaveText(cTPText, cSubComponent.ObjectText);
      }
      catch (Exception ee)
      {
        throw new TableProcessorException("Failed to write text objects to database", ee, "");
      }
      cTP.Save(cSubComponent, true);

      try
      {
        if (iOldScriptTextID != 0)
          tblText.DeleteText(cTPText, iOldScriptTextID);
        if (iOldObjectTextID != 0)
          tblText.DeleteText(cTPText, iOldObjectTextID);
      }
      catch { }
    }
  }

  /// <summary>
  /// Each row holds up to 4000 characters, and NextTextObjectID names the row that continues the
  /// text, with 0 ending the chain.
  /// </summary>
  class tblText : iTableRecord
  {
    public string TableName { get { return "DWG_TextObj_MSTR"; } }
    public clsColumnInt64  TextObjectID=new clsColumnInt64("Text Object ID", 1, true);
    public clsColumnString TextValue = new clsColumnString("Text Value", 4000, 0, false);
    public clsColumnInt64  NextTextObjectID = new clsColumnInt64("Next Text Object ID", 0, true);

    public static string LoadText(clsTableProcessor<tblText> cTP, long iTextID)
    {
      string sRetVal="";
      tblText cText;
      
      long iNextTextID=iTextID;
      // A missing row ends the loop, so a broken chain yields the text read up to that point.
      while (iNextTextID != 0)
      {
        cText = new tblText();
        cText.TextObjectID.Value = iNextTextID;
        cText = cTP.FindByPK(cText);
        if (cText != null)
        {
          sRetVal = sRetVal + cText.TextValue.Value;
          iNextTextID = cText.NextTextObjectID.Value;
        }
        else
          iNextTextID = 0;
      }
      return sRetVal;       
    }

    public static void DeleteText(clsTableProcessor<tblText> cTP, long iTextID)
    {
      long iNextTextID = iTextID;

      while (iNextTextID != 0)
      {
        tblText cText = new tblText();
        cText.TextObjectID.Value = iNextTextID;
        cText = cTP.FindByPK(cText);
        if (cText != null)
        {
          // The next ID is read before the row is deleted, because the row is needed to find it.
          iNextTextID = cText.NextTextObjectID.Value;
          cTP.Delete(cText);
        }
        else
          iNextTextID = 0;
      }
    }
    public static long SaveText(clsTableProcessor<tblText> cTP, string sText)
    {
      tblText cText = new tblText();
      long iSeqNo = 0;
      long iTextID = 0;
      string sRemaining;
      List<string> cChunks = new List<string>();
      sRemaining = sText;
      // Example: 9000 characters split into 4000, 4000 and 1000. Exactly 4000 stays one chunk,
      // because the test is strictly greater.
      while (sRemaining.Length > 4000)
      {
        cChunks.Add(sRemaining.Substring(0, 4000));
        sRemaining = sRemaining.Substring(4000);
      }
      cChunks.Add(sRemaining);

      try
      {
        // One transaction covers reserving the sequence number and writing every chunk, so a
        // failure part way rolls back the whole chain.
        cTP.cData.BeginTransaction();
        // Chunks take consecutive IDs from this number; for example, three chunks starting at 50
        // use 50, 51 and 52, each linking to the next.
        iSeqNo = cTP.GetNextSequenceNumber(cText, cText.TextObjectID);
        iTextID = iSeqNo;

        for (int i = 0; i < cChunks.Count; i++)
        {
          cText = new tblText();
          cText.TextObjectID.Value = iTextID;
          cText.TextValue.Value = cChunks[i];
          // Only a chunk that has a successor gets a link; the last chunk's link is left unset.
          if (cChunks.Count > i + 1)
            cText.NextTextObjectID.Value = iTextID + 1;
          cTP.Save(cText, false);
          iTextID++;
        }
        cTP.cData.CommitTransaction();
        
        // The first ID is the head of the chain, which callers store in the record's text ID
        // column.
        return iSeqNo;
      }
      catch (Exception)
      {
        try
        {
          // A failed rollback is swallowed so that the original exception is the one rethrown,
          // with its stack trace kept by throw.
          cTP.cData.RollbackTransaction();
        }
        catch { }
        throw;
      }
    }
  }
}
