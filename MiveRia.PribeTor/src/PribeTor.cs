/*
 * Stores components and their sub-components in a local .sdf database file, and turns a chosen set
 * of them into a window script file. Init opens the database and must run first, because it
 * creates the table processors that every load, save, delete and existence check goes through.
 * BuildWindow loads the named components and lays out buttons and special controls according to
 * the window type, measuring from iWindowHeight and iWindowWidth. It then asks the user for a file
 * and writes each component's object and script texts to it.
 */
namespace MiveRia.PribeTor
{
    using Selbenix.Data;
    using Selbenix.Data.SQLCE;
    using Selbenix.Data.TableProcessor;
    using System.Collections.Generic;
    using System.IO;
    
    internal class PribeTor
    {
        /// <summary>
        /// Shared connection opened by Init; both table processors are built on it.
        /// </summary>
        public SQLData cCEData;

        /// <summary>
        /// Null until Init runs, so every method that reads or writes components needs Init to have
        /// been called first.
        /// </summary>
        public clsTableProcessor<tblComponent> tpComponents;
        public clsTableProcessor<tblSubComponent> tpSubComponents;

        public List<tblComponent> cComponentList = new List<tblComponent>();

        public const int conSmallWindowHeight = 290;
        public const int conMediumWindowHeight = 330;
        public const int conLargeWindowHeight = 501;

        public const int conSmallWindowWidth = 197;
        public const int conMediumWindowWidth = 466;
        public const int conLargeWindowWidth = 722;

        /// <summary>
        /// Window size that the footer and special-control layouts measure from. Nothing in this
        /// class assigns these fields, so a caller sets both before BuildWindow; otherwise
        /// positions are worked out from zero and come out negative.
        /// </summary>
        public int iWindowHeight;
        public int iWindowWidth;

        public PribeTor()
        {
        }

        public void Init()
        {
            cCEData = new SQLData();
            clsResult cResult;

            // The database lives in a folder named after the product under the per-user
            // application data path. The folder is created when missing, so the file path set
            // below always points into an existing directory.
            string sDatabaseDirectory = System.Windows.Forms.Application.UserAppDataPath + "\\" + System.Windows.Forms.Application.ProductName;
            
            if(!Directory.Exists(sDatabaseDirectory))
            {
                Directory.CreateDirectory(sDatabaseDirectory);
            }

            cCEData.DatabaseFileName = sDatabaseDirectory + "\\PribeTor.sdf";
            cResult = cCEData.GetConnected();

            // Any result other than rSuccess ends Init with an exception carrying the result code
            // and message, and the table processors stay unset.
            if (cResult.Result != enResult.rSuccess)
            {
                throw new System.ApplicationException("Unable to connect to PribeTor database: " + cResult.Result.ToString() + ": " + cResult.ErrorMessage);
            }

            // Absent tables are created before the processors are built on them. The text table is
            // ensured as well, though this class keeps no processor for it.
            clsTableProcessor<tblComponent>.EnsureTableExists(cCEData);
            clsTableProcessor<tblSubComponent>.EnsureTableExists(cCEData);
            clsTableProcessor<tblText>.EnsureTableExists(cCEData);

            tpComponents = new clsTableProcessor<tblComponent>(cCEData);
            tpSubComponents = new clsTableProcessor<tblSubComponent>(cCEData);
        }

        /// <summary>
        /// Returns null with an empty out list when no component has that name. Otherwise it
        /// returns the component, with all its stored sub-components in the out list.
        /// </summary>
        public tblComponent LoadComponent(string sComponentName, out List<tblSubComponent> SubComponentList)
        {
            List<tblSubComponent> cSubComponentList = new List<tblSubComponent>();
            tblComponent cComponent = new tblComponent();
            tblSubComponent cFilterSubComponent = new tblSubComponent();

            cComponent = tblComponent.Load(this.tpComponents, sComponentName);
 
            if (cComponent == null)
            {
                SubComponentList = cSubComponentList;
                return cComponent;
            }

            // Only the component name is set on the filter, so the search matches every
            // sub-component of this component. Each match is then reloaded by its full key of name
            // and sub-component ID.
            cFilterSubComponent.ComponentName.Value = sComponentName;
            tblSubComponent[] cSubComponentArray = this.tpSubComponents.FindByPopulatedCols(cFilterSubComponent);

            if (cSubComponentArray != null && cSubComponentArray.Length > 0)
            {
                foreach (tblSubComponent cSubComponentRecord in cSubComponentArray)
                {
                    cSubComponentList.Add(tblSubComponent.Load(this.tpSubComponents, cSubComponentRecord.ComponentName.Value, cSubComponentRecord.SubComponentID.Value));
                }
            }

            SubComponentList = cSubComponentList;

            return cComponent;
        }

        /// <summary>
        /// Looks the component up by primary key, using only its name, and reports whether a row
        /// came back.
        /// </summary>
        public bool ComponentExists(string sComponentName)
        {
            tblComponent cComponent = new tblComponent();

            cComponent.ComponentName.Value = sComponentName;
            cComponent = this.tpComponents.FindByPK(cComponent);

            if (cComponent == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The key here is the pair of component name and sub-component ID, so the same ID under
        /// another component does not count.
        /// </summary>
        public bool SubComponentExists(string sComponentName, string sSubComponentID)
        {
            tblSubComponent cSubComponent = new tblSubComponent();

            cSubComponent.ComponentName.Value = sComponentName;
            cSubComponent.SubComponentID.Value = sSubComponentID;
            cSubComponent = this.tpSubComponents.FindByPK(cSubComponent);

            if (cSubComponent == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty kept list makes DeleteSubComponents remove every stored sub-component. It runs
        /// before the parent row is deleted, so no sub-component is left without its component.
        /// </summary>
        public void DeleteComponent(tblComponent Component)
        {
            DeleteSubComponents(Component, new List<tblSubComponent>());
            tblComponent.Delete(this.tpComponents, Component);
        }

        // Deletes the stored sub-components of the component, with their texts, except those whose
        // IDs are in KeptSubComponents.
        private void DeleteSubComponents(tblComponent Component, List<tblSubComponent> KeptSubComponents)
        {
            tblSubComponent cFilterSubComponent = new tblSubComponent();

            cFilterSubComponent.ComponentName.Value = Component.ComponentName.Value;
            tblSubComponent[] cSubComponentArray = this.tpSubComponents.FindByPopulatedCols(cFilterSubComponent);

            if (cSubComponentArray != null)
            {
                foreach (tblSubComponent cSubComponentRecord in cSubComponentArray)
                {
                    // Matching is on ID alone because the filter already limits the records to
                    // this component. For example, with A, B and C stored and only B kept, A and C
                    // are deleted.
                    if (!KeptSubComponents.Exists(s => s.SubComponentID.Value == cSubComponentRecord.SubComponentID.Value))
                        tblSubComponent.Delete(this.tpSubComponents, cSubComponentRecord);
                }
            }
        }

        public void SaveComponent(tblComponent Component, List<tblSubComponent> SubComponents)
        {
            // The parent and the given sub-components are saved first, and the stored
            // sub-components left out of the list are deleted last, so saving replaces the stored
            // list and a save that fails part way deletes no stored record. Each Save writes its
            // new texts before it deletes its old ones, so the old IDs deleted are never new ones.
            tblComponent.Save(this.tpComponents, Component);

            foreach (tblSubComponent cSubComponent in SubComponents)
            {
                tblSubComponent.Save(this.tpSubComponents, cSubComponent);
            }
            DeleteSubComponents(Component, SubComponents);
        }

        /// <summary>
        /// Names with no stored component are skipped without error, so the result can be shorter
        /// than the input. Order follows the input, and a repeated name is loaded again as a
        /// separate object. Only components of type SuperComponent get their SubComponents filled
        /// in.
        /// </summary>
        public List<tblComponent> LoadComponents(string[] ComponentNames)
        {
            List<tblComponent> cComponentList = new List<tblComponent>();
            tblComponent cLoadedComponent;
            tblSubComponent cFilterSubComponent;
            tblSubComponent[] cSubComponentArray;

            foreach (string sComponentName in ComponentNames)
            {
                cLoadedComponent = tblComponent.Load(this.tpComponents, sComponentName);

                if (cLoadedComponent != null)
                {
                    cComponentList.Add(cLoadedComponent);
                    if (cLoadedComponent.ObjectType.Value == colObjectType.enObjectType.SuperComponent)
                    {
                        cFilterSubComponent = new tblSubComponent();

                        cFilterSubComponent.ComponentName.Value = cLoadedComponent.ComponentName.Value;
                        cSubComponentArray = this.tpSubComponents.FindByPopulatedCols(cFilterSubComponent);

                        if (cSubComponentArray != null)
                        {
                            foreach (tblSubComponent cSubComponentRecord in cSubComponentArray)
                            {
                                tblSubComponent cSubComponent = tblSubComponent.Load(this.tpSubComponents, cSubComponentRecord.ComponentName.Value, cSubComponentRecord.SubComponentID.Value);

                                // A sub-component whose reload returns null is left out rather
                                // than added as a null entry.
                                if (cSubComponent != null)
                                {
                                    cLoadedComponent.SubComponents.Add(cSubComponent);
                                }
                            }
                        }
                    }
                }
            }
            return cComponentList;
        }

        private bool CheckComponentOrder(string[] ComponentName)
        {
            return (true);
        }

        /// <summary>
        /// Places buttons left to right along the top row, each 24 pixels high, with a 2 pixel gap
        /// after each button's own width. Other component types are passed over untouched, and the
        /// same list object is returned.
        /// </summary>
        private List<tblComponent> OrganiseButtons_ToolbarArea(List<tblComponent> cUsedComponents)
        {
            int iCurrentButtonLeft = 0;

            foreach (tblComponent cComponent in cUsedComponents)
            {
                if (cComponent.ObjectType.Value == colObjectType.enObjectType.Button)
                {
                    cComponent.SetProperty("PositionTop", "0");
                    cComponent.SetProperty("SizeHeight", "24");
                    cComponent.SetProperty("PositionLeft", iCurrentButtonLeft.ToString());
                    cComponent.SetProperty("Appearance", "3D Highlight");
                    cComponent.SetProperty("BackColor", "System - Toolbar");

                    // For example, buttons 75 and 60 wide go to 0 and 77, and a third would go to
                    // 139.
                    iCurrentButtonLeft = iCurrentButtonLeft + System.Convert.ToInt32(cComponent.GetProperty("SizeWidth")) + 2;
                }
            }
        return (cUsedComponents);
    }

        /// <summary>
        /// Places buttons from the right edge leftward along the footer, 30 pixels above the
        /// window's bottom. The first button is kept 8 pixels in from the edge, and each button
        /// after it is 8 pixels further left of the one before.
        /// </summary>
        private List<tblComponent> OrganiseButtons_Footer(List<tblComponent> cUsedComponents)
        {
            int iCurrentButtonRight = 8; //Width of the resizing control
            int iButtonWidth = 0;

            foreach (tblComponent cComponent in cUsedComponents)
            {
                if (cComponent.ObjectType.Value == colObjectType.enObjectType.Button)
                {
                    iButtonWidth = System.Convert.ToInt32(cComponent.GetProperty("SizeWidth"));
                    cComponent.SetProperty("PositionTop", System.Convert.ToString(this.iWindowHeight - 30));
                    cComponent.SetProperty("SizeHeight", "24");

                    // For example, with a width of 466, buttons 75 and 60 wide go to 466-8-75 =
                    // 383 and then 466-91-60 = 315.
                    cComponent.SetProperty("PositionLeft", System.Convert.ToString(this.iWindowWidth - iCurrentButtonRight - iButtonWidth));
                    cComponent.SetProperty("Appearance", "3D Border");
                    cComponent.SetProperty("BackColor", "System - Button Face");

                    iCurrentButtonRight = iCurrentButtonRight + 8 + iButtonWidth;
                }
            }
            return (cUsedComponents);
        }

        /// <summary>
        /// The loop runs over a copy because separators are appended to the list inside it, and
        /// changing a List while enumerating it directly throws. A SEPARATOR record is loaded once
        /// for each button, so each separator is its own object with its own position.
        /// </summary>
        private List<tblComponent> AddButtonSeparators(List<tblComponent> cUsedComponents)
        {
            int i = 0;
            int iPositionLeft = 0;
            int iWidth = 0;

            foreach (tblComponent cComponent in cUsedComponents.ToArray())
            {
                if (cComponent.ObjectType.Value == colObjectType.enObjectType.Button)
                {
                    i++;
                    iPositionLeft = System.Convert.ToInt32(cComponent.GetProperty("PositionLeft"));
                    iWidth = System.Convert.ToInt32(cComponent.GetProperty("SizeWidth"));

                    List<tblSubComponent> cSubComponentList;

                    tblComponent cSeparatorComponent = this.LoadComponent("SEPARATOR", out cSubComponentList);
                    // With no SEPARATOR component in the catalogue, the buttons get no separators.
                    if (cSeparatorComponent == null)
                        continue;
                    // The separator sits at the button's right edge, so it needs the PositionLeft
                    // set by the toolbar layout. For example, a button at 0 that is 75 wide gets a
                    // separator at 75, inside the 2 pixel gap before the next button at 77.
                    cSeparatorComponent.SetProperty("PositionLeft", System.Convert.ToString(iPositionLeft + iWidth));
                    cSeparatorComponent.ObjectType.Value = colObjectType.enObjectType.ButtonSeperator;
                    cSeparatorComponent.ComponentName.Value = "Button Separator";

                    // Separators are appended after all the loaded components, so they come last
                    // in the exported script.
                    cUsedComponents.Add(cSeparatorComponent);
                }
            }
            return cUsedComponents;
        }

        private List<tblComponent> AlignSpecialControls_Primary(List<tblComponent> cUsedComponents)
        {
            int iHiddenFieldOffset = 0;
            int iExtraLeft = 0;

            foreach (tblComponent cComponent in cUsedComponents)
            {
                // The print control sits 25 pixels in from the right edge of the top row.
                if (cComponent.ObjectType.Value == colObjectType.enObjectType.WindowPrint)
                {
                    cComponent.SetProperty("PositionLeft", System.Convert.ToString(iWindowWidth - 25));
                    cComponent.SetProperty("PositionTop", "0");
                    cComponent.SetProperty("TabStop", "false");
                    cComponent.SetProperty("BackColor", "System - Toolbar");
                }
                else if (cComponent.ObjectType.Value == colObjectType.enObjectType.ToolbarLine)
                {
                    // A top of 24 puts the line directly under the 24 pixel high toolbar buttons.
                    cComponent.SetProperty("PositionLeft", "0");
                    cComponent.SetProperty("PositionTop", "24");
                    cComponent.SetProperty("SizeWidth", System.Convert.ToString(iWindowWidth));
                }
                else if (cComponent.ObjectType.Value == colObjectType.enObjectType.WindowSeperator)
                {
                    // Spans the full width 26 pixels above the bottom, just above the note and
                    // help icons.
                    cComponent.SetProperty("PositionLeft", "0");
                    cComponent.SetProperty("PositionTop", System.Convert.ToString(this.iWindowHeight - 26));
                    cComponent.SetProperty("SizeWidth", System.Convert.ToString(iWindowWidth));
                }
                else if (cComponent.ObjectType.Value == colObjectType.enObjectType.WindowNote)
                {
                    // Notes and help share one right-to-left row of 24 pixel slots, filled in list
                    // order. For example, with a width of 466, a first note goes to 442 and a
                    // following help control to 418.
                    cComponent.SetProperty("PositionLeft", System.Convert.ToString(iWindowWidth - 24 - iExtraLeft));
                    iExtraLeft = iExtraLeft + 24;
                    cComponent.SetProperty("PositionTop", System.Convert.ToString(this.iWindowHeight - 24));
                    cComponent.SetProperty("BackColor", "System - Button Face");
                }
                else if (cComponent.ObjectType.Value == colObjectType.enObjectType.WindowHelp)
                {
                    cComponent.SetProperty("BackColor", "System - Button Face");
                    cComponent.SetProperty("PositionTop", System.Convert.ToString(this.iWindowHeight - 24));
                    // Help takes the next 24 pixel slot, so any note after it moves one slot
                    // further left.
                    cComponent.SetProperty("PositionLeft", System.Convert.ToString(iWindowWidth - 24 - iExtraLeft));
                    iExtraLeft = iExtraLeft + 24;
                }
                else if (cComponent.ObjectType.Value == colObjectType.enObjectType.HiddenField)
                {
                    cComponent.SetProperty("BackColor", "Light Yellow");
                    cComponent.SetProperty("PositionLeft", "4");
                    // Hidden fields are stacked below the window's bottom edge, 19 pixels apart.
                    // For example, a height of 330 gives tops of 339, 358 and 377.
                    cComponent.SetProperty("PositionTop", System.Convert.ToString(this.iWindowHeight + 9 + iHiddenFieldOffset));
                    iHiddenFieldOffset = iHiddenFieldOffset + 19;
                }
            }
            return cUsedComponents;
        }

        /// <summary>
        /// Sets bError and a message only when none of the names loaded; in that case no layout
        /// runs and no file dialog opens. On any other path, sErrorMessage stays empty.
        /// </summary>
        public void BuildWindow(colWindowType.enWinType WindowType, string[] ComponentNames, out bool bError, out string sErrorMessage)
        {
            bError = false;
            sErrorMessage = "";

            List<tblComponent> cComponentClassList = this.LoadComponents(ComponentNames);

            if (cComponentClassList.Count == 0)
            {
                bError = true;
                sErrorMessage = "No Components with which to build a window";
            }
            else
            {
                if (!CheckComponentOrder(ComponentNames))
                {
                    return;
                }

                // Quick entry and any other window type skip button layout, and their components
                // are exported as loaded.
                if (WindowType == colWindowType.enWinType.MasterfileWindows)
                {
                    this.OrganiseButtons_ToolbarArea(cComponentClassList);
                }
                else if (WindowType == colWindowType.enWinType.SecondaryWindows)
                {
                    this.OrganiseButtons_Footer(cComponentClassList);
                }
                else
                {
                    //No buttons in Quick Entry
                }

                // Separators are added after the toolbar layout because they read the positions it
                // sets. Special controls are aligned afterwards; the ButtonSeperator type is not
                // among the types that alignment moves.
                if (WindowType == colWindowType.enWinType.MasterfileWindows)
                {
                    cComponentClassList = this.AddButtonSeparators(cComponentClassList);
                }
                if (WindowType == colWindowType.enWinType.MasterfileWindows)
                {
                    cComponentClassList = this.AlignSpecialControls_Primary(cComponentClassList);
                }
                this.ExportScriptToFile(cComponentClassList);
            }
        }

        /// <summary>
        /// If the user cancels the dialog, nothing is written. Otherwise the chosen file is created
        /// or overwritten. For each component in list order, it writes ObjectText, then ScriptText,
        /// then the same pair for each of its sub-components.
        /// </summary>
        void ExportScriptToFile(List<tblComponent> cUsedComponents)
        {
            System.Windows.Forms.SaveFileDialog dlgSave = new System.Windows.Forms.SaveFileDialog();

            if (dlgSave.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            using (StreamWriter cWriter = new StreamWriter(dlgSave.FileName))
            {
                foreach (tblComponent component in cUsedComponents)
                {
                    cWriter.WriteLine(component.ObjectText);
                    cWriter.WriteLine(component.ScriptText);
                    foreach (tblSubComponent cSubComponent in component.SubComponents)
                    {
                        cWriter.WriteLine(cSubComponent.ObjectText);
                        cWriter.WriteLine(cSubComponent.ScriptText);
                    }
                }
            }

        }
    }
}
