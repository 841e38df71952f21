/*
 * Builds the system tables from one XML file into the shared lists of FormFirmwareTool.MyApp.
 * LoadTables empties the lists, loads the document and walks the root element's children, choosing
 * a table by each element's name and converting its attributes through IntField and BoolField. A
 * failure while loading or converting any row ends the walk and empties the lists again, so a
 * failed load never leaves a partial set.
 */
using System;
using System.IO;
using System.Xml;

namespace FirmwareTool.Device.Upload_XmlData
{
    /// <summary>
    /// Reads the system's tables (processors, boards, EAS panels, LCD general menus, logging
    /// types and the OEM record) from the tables' data file in the setup folder into
    /// FormFirmwareTool.MyApp's lists. Each row is an element named after its table, with one
    /// attribute per field; a missing attribute reads as 0 or false.
    /// </summary>
    internal class SystemTables_Loader
    {
        public const string TablesFileName = "firmwaretool_tables.xml";

        /// <summary>
        /// Empties the tables, then fills them from setupFolder + TablesFileName (setupFolder ends
        /// with a separator). Returns false, with the tables left empty, when the file is missing
        /// or cannot be read.
        /// </summary>
        public static bool LoadTables(string setupFolder)
        {
            GlobalApp app = FormFirmwareTool.MyApp;
            // Clearing first keeps a second call from appending to the rows of an earlier load.
            ClearTables(app);

            // Plain concatenation: "C:\setup\" gives "C:\setup\firmwaretool_tables.xml", while
            // "C:\setup" would give "C:\setupfirmwaretool_tables.xml" and fail the existence
            // check.
            string tablesFilePath = setupFolder + TablesFileName;
            if (!File.Exists(tablesFilePath))
            {
                return false;
            }

            try
            {
                XmlDocument tablesDocument = new XmlDocument();
                tablesDocument.Load(tablesFilePath);
                foreach (XmlNode rowNode in tablesDocument.DocumentElement.ChildNodes)
                {
                    // ChildNodes also holds comments and whitespace text; the cast yields null for
                    // those, and they are skipped.
                    XmlElement row = rowNode as XmlElement;
                    if (row == null)
                        continue;

                    // An element whose name matches no case is ignored without error.
                    switch (row.Name)
                    {
                        case "Table_XP":
                            {
                                Table_XP xp = new Table_XP();
                                xp.XP = IntField(row, "XP");
                                xp.IPAddress = row.GetAttribute("IPAddress");
                                xp.BackupProc = IntField(row, "BackupProc");
                                xp.CopyOfNr = IntField(row, "CopyOfNr");
                                app.Table_XP_List.Add(xp);
                                break;
                            }
                        case "Table_Board":
                            {
                                Table_Board board = new Table_Board();
                                board.XP = IntField(row, "XP");
                                board.BoardNr = IntField(row, "BoardNr");
                                board.HW_ID = IntField(row, "HW_ID");
                                board.SW_ID = IntField(row, "SW_ID");
                                // BoardType is read as a 64-bit value rather than through
                                // IntField; text that is not a number throws and ends the load in
                                // the catch below.
                                board.BoardType = row.HasAttribute("BoardType") ? XmlConvert.ToInt64(row.GetAttribute("BoardType")) : 0;
                                app.Table_Board_List.Add(board);
                                break;
                            }
                        case "Table_EAS":
                            {
                                Table_EAS eas = new Table_EAS();
                                eas.Number = IntField(row, "Number");
                                eas.IPAddress = row.GetAttribute("IPAddress");
                                eas.UseTFTPanel = BoolField(row, "UseTFTPanel");
                                eas.UseMPCPanel = BoolField(row, "UseMPCPanel");
                                app.Table_EAS_List.Add(eas);
                                break;
                            }
                        case "Table_LCD_GeneralMenu":
                            {
                                Table_LCD_GeneralMenu menu = new Table_LCD_GeneralMenu();
                                menu.XP = IntField(row, "XP");
                                app.Table_LCD_GeneralMenu_List.Add(menu);
                                break;
                            }
                        case "List_Type_Logging":
                            {
                                List_Type_Logging logging = new List_Type_Logging();
                                logging.Number = IntField(row, "Number");
                                logging.Type = IntField(row, "Type");
                                app.List_XP_TypeLogging.Add(logging);
                                break;
                            }
                        case "Table_OEM":
                            {
                                // Only the presence of a Table_OEM row is recorded; its attributes
                                // are not read, and several such rows act as one.
                                app.structTableOEM.RecordFound = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Could not read tables file at " + tablesFilePath + "|" + e.Message);
                // Rows added before the failing row are discarded too. For example, if the third
                // row has "abc" for XP, the first two rows are removed as well.
                ClearTables(app);
                return false;
            }
            return true;
        }

        private static void ClearTables(GlobalApp app)
        {
            app.Table_XP_List.Clear();
            app.Table_Board_List.Clear();
            app.Table_EAS_List.Clear();
            app.Table_LCD_GeneralMenu_List.Clear();
            app.List_XP_TypeLogging.Clear();
            // Assigning a new record drops the previous load's OEM state along with the lists.
            app.structTableOEM = new Table_OEM();
        }

        private static int IntField(XmlElement row, string name)
        {
            // A present but empty or non-numeric attribute throws FormatException, and a value
            // beyond the Int32 range throws OverflowException, rather than reading as 0; either
            // exception fails the whole load.
            return row.HasAttribute(name) ? XmlConvert.ToInt32(row.GetAttribute(name)) : 0;
        }

        private static bool BoolField(XmlElement row, string name)
        {
            // XmlConvert.ToBoolean accepts only "true", "false", "1" or "0", so "True" throws and
            // fails the load.
            return row.HasAttribute(name) && XmlConvert.ToBoolean(row.GetAttribute(name));
        }
    }
}
