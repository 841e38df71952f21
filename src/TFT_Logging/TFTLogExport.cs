using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace FirmwareTool.TFT_Logging
{
    class TFTLogExport
    {
        /// <summary>
        /// Given a TFTLogDataSet, this function will take the log history contained inside and export it to CSV format
        /// in the specified export file location.
        /// </summary>
        /// <param name="dataToExport"></param>
        /// <param name="targetDestination"> The export path.</param>
        /// <returns></returns>
        public static int ExportTFTLogData(TFTLogDataSet dataToExport, string targetDestination)
        {
            if (dataToExport.CurrentLogData.LogSectors.Count < 1)
            {
                Console.WriteLine("Log file does not contain any information. No exported files were created.");
                return 0;
            }

            int exportStatus = 0;
            exportStatus += ExportTFTLogDataStat(dataToExport, targetDestination);
            exportStatus += ExportTFTLogDataChrono(dataToExport, targetDestination);

            if (exportStatus < 1)
            {
                return 0;
            }

            return 1;
        }


        /// <summary>
        /// Given a TFTLog1131DataSet, this function will take the log history contained inside and export it to CSV format
        /// in the specified export file location.
        /// </summary>
        /// <param name="dataToExport"></param>
        /// <param name="targetDestination"> The export path.</param>
        /// <returns></returns>
        public static int ExportTFTLog1131Data(TFT_Logging_1131.TFTLog1131DataSet dataToExport, string targetDestination)
        {
            if (dataToExport.CurrentLogData.LogSectors.Count < 1)
            {
                Console.WriteLine("Log file does not contain any information. No exported files were created.");
                return 0;
            }

            int exportStatus = 0;
            exportStatus += ExportTFTLog1131DataChrono(dataToExport, targetDestination);

            if (exportStatus < 1)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Exports log history contained in TFTLogDataSet to a Statistical format CSV. Returns > 0 if successful, otherwise 0.
        /// </summary>
        /// <param name="dataToExport"></param>Log history to export.
        /// <param name="targetDestination"></param>Location to write CSV file.
        /// <returns></returns>
        private static int ExportTFTLogDataStat(TFTLogDataSet dataToExport, string targetDestination)
        {
            // Parse through Alarm memories, Create file with given name, parse through Event memories and append

            TFTLogStatCSV logStatCSV= new TFTLogStatCSV();
            logStatCSV.LoadData(dataToExport);
            TFTLogMemoryCollection sectorMemories = logStatCSV.LogMemories;
            string logFileOutputName = GetFileNameFromPath(dataToExport.CurrentFile);

            // The file name keeps the source extension, e.g. "C:\out" and "log1.log" give
            // "C:\out\Statisticallog1.log.csv".
            string outputFilePath  = targetDestination + @"\Statistical" + logFileOutputName + ".csv";

            FileStream outputCSV;
            try
            {
                // FileMode.Create overwrites an existing export of the same name.
                outputCSV = new FileStream(outputFilePath, FileMode.Create);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                Console.WriteLine("Failed to create file for Statistical CSV.");
                return 0;
            }

            StreamWriter currentStreamWriter = new StreamWriter(outputCSV, Encoding.ASCII);

            // Header
            currentStreamWriter.WriteLine("Date,Time,Tag,Value,Unit,Trigger,Status,Count");

            try
            {
                int countLogMemories = 0;
                foreach (TFTLogMemory memory in sectorMemories)
                {
                    // The first AlarmLogChannelCount memories are written as alarms and all later
                    // ones as events, so the order of LogMemories matters.
                    if (countLogMemories < logStatCSV.SectorHeader.AlarmLogChannelCount)
                    {
                        WriteLogMemory(ref currentStreamWriter, memory, dataToExport.CurrentLogSetup, EventInfo.EventTypes.Alarm);
                    }
                    else
                    {
                        WriteLogMemory(ref currentStreamWriter, memory, dataToExport.CurrentLogSetup, EventInfo.EventTypes.Event);
                    }

                    countLogMemories++;
                }
            }
            catch
            {
                // A truncated export is a failed one.
                Console.WriteLine("Error parsing through log file");
                currentStreamWriter.Close();
                return 0;
            }

            currentStreamWriter.Close();
            return 1;
        }


        /// <summary>
        /// Export log history contained in TFTLogDataSet to a Chronological format CSV. Returns > 0 if successful, otherwise 0.
        /// </summary>
        /// <param name="dataToExport"></param>Log history to export.
        /// <param name="targetDestination"></param>Location to write CSV file.
        /// <returns></returns>
        private static int ExportTFTLogDataChrono(TFTLogDataSet dataToExport, string targetDestination)
        {
            // Parse through Alarm memories, Create file with given name, parse through Event memories and append

            TFTLogChronCSV logChronCSV = new TFTLogChronCSV();
            logChronCSV.LoadData(dataToExport);
            EventInfoCollection sectorEvents = logChronCSV.EventCollection;
            string logFileOutputName = GetFileNameFromPath(dataToExport.CurrentFile);

            string outputFilePath = targetDestination + @"\Chronological" + logFileOutputName + ".csv";

            FileStream outputCSV;
            try
            {
                outputCSV = new FileStream(outputFilePath, FileMode.Create);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                Console.WriteLine("Failed to create file for Chronological CSV");
                return 0;
            }

            StreamWriter currentStreamWriter = new StreamWriter(outputCSV, Encoding.ASCII);

            // Header
            currentStreamWriter.WriteLine("Date,Time,Tag,Value,Unit,Trigger,Status");

            try
            {
                foreach (EventInfo eventLog in sectorEvents)
                {
                    WriteEventInfo(ref currentStreamWriter, eventLog, dataToExport.CurrentLogSetup);
                }
            }
            catch
            {
                Console.WriteLine("Error Parsing through log file.");
                currentStreamWriter.Close();
                return 0;
            }

            currentStreamWriter.Close();
            return 1;
        }


        /// <summary>
        /// Export log history contained in TFTLog1131DataSet to a Chronological format CSV. Returns > 0 if successful, otherwise 0.
        /// </summary>
        /// <param name="dataToExport"></param>Log history to export.
        /// <param name="targetDestination"></param>Location to write CSV file.
        /// <returns></returns>
        private static int ExportTFTLog1131DataChrono(TFT_Logging_1131.TFTLog1131DataSet dataToExport, string targetDestination)
        {
            // Parse through Alarm memories, Create file with given name, parse through Event memories and append

            TFTLogChronCSV logChronCSV = new TFTLogChronCSV();
            logChronCSV.LoadData1131(dataToExport);
            TFT_Logging_1131.EventInfo1131Collection sectorEvents = logChronCSV.EventCollection1131;
            string logFileOutputName = GetFileNameFromPath(dataToExport.CurrentFile);

            string outputFilePath = targetDestination + @"\Chronological" + logFileOutputName + ".csv";

            FileStream outputCSV;
            try
            {
                outputCSV = new FileStream(outputFilePath, FileMode.Create);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                Console.WriteLine("Failed to create file for Chronological CSV");
                return 0;
            }

            StreamWriter currentStreamWriter = new StreamWriter(outputCSV, Encoding.ASCII);

            // Header
            currentStreamWriter.WriteLine("Date,Time,Name,Index,Value");

            try
            {
                foreach (TFT_Logging_1131.EventInfo1131 eventLog in sectorEvents)
                {
                    WriteEventInfo1131(ref currentStreamWriter, eventLog, dataToExport);
                }
            }
            catch
            {
                Console.WriteLine("Error Parsing through log file.");
                currentStreamWriter.Close();
                return 0;
            }

            currentStreamWriter.Close();
            return 1;
        }


        /// <summary>
        /// Write the Statistical log format version of a TFTLogMemory to a target csv file. Source is unordered.
        /// </summary>
        /// <param name="currentStreamWriter"></param>Target CSV
        /// <param name="memoryToWrite"></param>Object to write
        /// <param name="setupContext"></param>Additional information mapping the single number value to expressive, unit values
        /// <param name="eventType"></param>Alarm Memory or Event Memory
        private static void WriteLogMemory(ref StreamWriter currentStreamWriter, TFTLogMemory memoryToWrite, TFTLogSetup setupContext, EventInfo.EventTypes eventType)
        {
            string memoryDate = GetDateFromTFTLogTimeDate(memoryToWrite.TimeDate);
            string memoryTime = GetTimeFromTFTLogTimeDate(memoryToWrite.TimeDate);

            currentStreamWriter.Write(memoryDate + ",");
            currentStreamWriter.Write(memoryTime + ",");
            currentStreamWriter.Write(setupContext.GetAssociatedTag(memoryToWrite) + ",");
            // The raw value is taken as signed and scaled by 1000, e.g. 12345 gives 12.345 and
            // 0xFFFFFC18 gives -1.
            double actualValue = (int)memoryToWrite.Value / 1000.0;
            // en-US forces a '.' decimal separator so the value cannot clash with the comma
            // delimiter.
            currentStreamWriter.Write(actualValue.ToString(new CultureInfo("en-US")) + ",");
            currentStreamWriter.Write(setupContext.GetAssociatedEngUnit(memoryToWrite) + ",");
            currentStreamWriter.Write(setupContext.GetAssociatedTrigger(memoryToWrite, eventType) + ",");
            currentStreamWriter.Write(setupContext.GetAssociatedStatus(memoryToWrite) + ",");
            currentStreamWriter.WriteLine(memoryToWrite.ChannelCount);
        }

        /// <summary>
        /// Write the Chronological Format version of an EventInfo object to a target CSV file. Source is ordered. 
        /// </summary>
        /// <param name="currentStreamWriter"></param>Target CSV
        /// <param name="eventToWrite"></param>EventInfo object to write
        /// <param name="setupContext"></param>Additional information mapping the single number value to expressive, unit values
        private static void WriteEventInfo(ref StreamWriter currentStreamWriter, EventInfo eventToWrite, TFTLogSetup setupContext)
        {
            string eventDate = GetDateFromTFTLogTimeDate(eventToWrite.EventTimeDate);
            string eventTime = GetTimeFromTFTLogTimeDate(eventToWrite.EventTimeDate);
        
            currentStreamWriter.Write(eventDate + ",");
            currentStreamWriter.Write(eventTime + ",");
            currentStreamWriter.Write(setupContext.GetAssociatedTag(eventToWrite) + ",");
            double actualValue = (int)eventToWrite.ProcessValue / 1000.0;
            currentStreamWriter.Write(actualValue.ToString(new CultureInfo("en-US")) + ",");
            currentStreamWriter.Write(setupContext.GetAssociatedEngUnit(eventToWrite) + ",");
            currentStreamWriter.Write(setupContext.GetAssociatedTrigger(eventToWrite) + ",");
            currentStreamWriter.WriteLine(setupContext.GetAssociatedStatus(eventToWrite));
        }


        /// <summary>
        /// Write the Chronological Format version of an EventInfo1131 object to a target CSV file. Source is ordered. 
        /// </summary>
        /// <param name="currentStreamWriter"></param>Target CSV
        /// <param name="eventToWrite"></param>EventInfo1131 object to write
        /// <param name="dataToExport"></param>Data set holding the item headers used to resolve variable names
        private static void WriteEventInfo1131(ref StreamWriter currentStreamWriter, TFT_Logging_1131.EventInfo1131 eventToWrite, TFT_Logging_1131.TFTLog1131DataSet dataToExport)
        {
            string eventDate = eventToWrite.GetDateString(eventToWrite.EventTimeDate);
            string eventTime = eventToWrite.GetTimeString(eventToWrite.EventTimeDate);

            currentStreamWriter.Write(eventDate + ",");
            currentStreamWriter.Write(eventTime + ",");

            // Item headers map event indexes to names in order: a scalar takes one index, an array
            // takes a run of indexes.
            int index = eventToWrite.Index;
            int i = 0;
            int iFromIndex = 0;
            int iToIndex = 0;
            double actualValue;

            for (i = 0; i<dataToExport.NrOfLogFile1131ItemHeader; i++)
            {               
              if (dataToExport._currentFile1131ItemHeader[i].nArrayEnd != 0)
                {
                   // Array span grows by nArrayEnd - nArrayStart; e.g. start 1, end 3 on the first
                   // header covers indexes 0..2 as elements [1], [2], [3].
                   iToIndex = iToIndex + (dataToExport._currentFile1131ItemHeader[i].nArrayEnd - dataToExport._currentFile1131ItemHeader[i].nArrayStart);
                    if (index>=iFromIndex && index<=iToIndex)
                    {
                        // Offset within the run plus nArrayStart gives the element number, e.g.
                        // index 2 with start 1 gives [3].
                        int iArrayIndex = ((index - iFromIndex) + dataToExport._currentFile1131ItemHeader[i].nArrayStart);
                        string strName = dataToExport._currentFile1131ItemHeader[i].VarName.Text;
                        strName = GetIndexName(iArrayIndex, strName);
                        currentStreamWriter.Write(strName + ",");
                        break;    
                    }
                    // The next header's run begins one past the end of this one.
                    iFromIndex = iToIndex + 1;
                    iToIndex = iFromIndex;
                }     
                else
                {
                if (index == iFromIndex)
                {
                    string strName = dataToExport._currentFile1131ItemHeader[i].VarName.Text;
                    currentStreamWriter.Write(strName + ",");
                    break;
                }
                iFromIndex = iFromIndex + 1;
                iToIndex = iFromIndex;
                }
            }
            currentStreamWriter.Write(eventToWrite.Index.ToString() + ",");
            actualValue = eventToWrite.Value / 1000.0;
            // Written as "\r\n" explicitly rather than WriteLine, ending the row regardless of
            // platform newline.
            currentStreamWriter.Write(actualValue.ToString(new CultureInfo("en-US"))+ "\r\n");
        }

        private static string GetIndexName(int i_iIndex, string i_strName)
        {
            // Right-to-left match finds the last token of the name, used to locate the bracketed
            // suffix that is then cut off.
            string sPattern = @"\b..\w*\b";
            string strNameHead = "";
            string strIndexedName = "";

            Match firstMatch = Regex.Match(i_strName, sPattern, RegexOptions.RightToLeft);
            if (firstMatch.Success)
            {
                strNameHead = i_strName.Substring(0, firstMatch.Index);
                // Second pass finds the last token starting with '[' in what is left; text before
                // it is kept and "[index]" is appended.
                sPattern = @"\b[[]\w*\b";
                Match secondMatch = Regex.Match(strNameHead, sPattern, RegexOptions.RightToLeft);
                if (secondMatch.Success)
                {
                    strIndexedName = strNameHead.Substring(0, secondMatch.Index);
                    strIndexedName = strIndexedName + '[' + Convert.ToString(i_iIndex) + ']';
                }
            }
            else
            {
                // Names with no match are returned unchanged.
                strIndexedName = i_strName;
            }
            return strIndexedName;
        }
        /// <summary>
        /// Converts the TFTLogTimeDate object to the Date portion of the Chronological or Statistical Log files.
        /// </summary>
        /// <param name="timeDate"></param>
        /// <returns></returns>
        private static string GetDateFromTFTLogTimeDate(TFTLogTimeDate timeDate)
        {
            string year  = timeDate.Year.ToString();
            string month = timeDate.Month.ToString();
            string day   = timeDate.Day.ToString();

            // Values are padded to two digits only; e.g. year 7, month 3, day 9 give "07-03-09".
            if (year.Length < 2)  { year  = "0" + year; }
            if (month.Length < 2) { month = "0" + month; }
            if (day.Length < 2)   { day   = "0" + day; }

            return year + "-" + month + "-" + day;
        }

        /// <summary>
        /// Converts the TFTLogTimeDate object to the Time section of the Chronological or Statistical Log files.
        /// </summary>
        /// <param name="timeDate"></param>
        /// <returns></returns>
        private static string GetTimeFromTFTLogTimeDate(TFTLogTimeDate timeDate)
        {
            string hour   = timeDate.Hour.ToString();
            string minute = timeDate.Minute.ToString();
            string second = timeDate.Second.ToString();

            // Same two-digit padding, e.g. 9:05:00 from hour 9, minute 5, second 0; centiseconds
            // are not written.
            if (hour.Length   < 2) { hour   = "0" + hour; }
            if (minute.Length < 2) { minute = "0" + minute; }
            if (second.Length < 2) { second = "0" + second; }

            return hour + ":" + minute + ":" + second;
        }

        /// <summary>
        /// Given a target filepath, extract the file name + extension from it and return it as a string.
        /// </summary>
        /// <param name="targetFilePath"></param> Absolute directory path
        private static string GetFileNameFromPath(string targetFilePath)
        {
            string fileName = "";

            // handles "stuff\\\\"
            if (targetFilePath[targetFilePath.Length - 1].Equals('\\'))
            {
                targetFilePath = targetFilePath.Remove(targetFilePath.Length - 1, 1);
            }

            // handles "stuff\\filename" and "stuff\\filename.extension"
            for (int i = targetFilePath.Length - 1; i >= 0; i--)
            {
                if (targetFilePath[i].Equals('\\') || targetFilePath[i].Equals(Path.DirectorySeparatorChar))
                {
                    fileName = targetFilePath.Remove(0, i + 1);
                    break;
                }
            }
            return fileName;
        }
    }
}
