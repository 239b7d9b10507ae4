/*
 * Builds a patient from a text file in the working folder named in Dolphin.ini, using the patient
 * ID as the file name. Load reads the whole file into lines and finds the timepoint block by
 * walking back from the "[Dolphin]" line. It passes each timepoint line to pfTimepoint, reads
 * key=value lines for names, phones and notes, and then decodes the first line for birthdate,
 * gender and norm. The constructor creates the pfTimepoints list before Load, which fills it
 * through Timepoints. If the file does not exist, the patient keeps its default values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


namespace Imaging.SQL.PF
{
    class pfPatient:Patient
    {
        /// <summary>
        /// _dolphinID and the timepoint list must be set before Load, because Load builds the file
        /// path from the ID and adds to the list.
        /// </summary>
        public pfPatient(string dolphinID)
        {
            _dolphinID = dolphinID;
            _timepoints = new pfTimepoints();
            Load();
        }

        private void Load()
        {
            IniClass ini = new IniClass("Dolphin.ini");
            string workingfolder = ini.IniReadValue("Environment", "Working", "");
            // The path is the Working folder, a backslash, the ID and ".PF"; for example, ID 1234
            // gives <Working>\1234.PF.
            string database = workingfolder + "\\" + _dolphinID + ".PF";
            // Only the exact value "1" turns on name cloaking; any other value, or a missing key,
            // leaves names as stored.
            bool hideName = (ini.IniReadValue("defaults", "CloakPatientNames", "0") == "1") ? true : false;

            
            if (File.Exists(database))
            {

                // Encoding.Default reads the file in the system ANSI code page.
                StreamReader sr = new StreamReader(database, System.Text.Encoding.Default);                
                List<string> file = new List<string>();
                while (!sr.EndOfStream)
                    file.Add(sr.ReadLine());
                sr.Close();

                // skip numbers
                int row = 1;
                while (file[row] != "[Dolphin]")
                {
                    row++;
                    if (row >= file.Count())
                        break;
                }
                // Steps back over the timepoint lines, whose first space-separated token ends in
                // ")" (such as "2)"), and stops on the first line above them, which holds the
                // timepoint count. The do always steps back at least once, so the marker line
                // itself is never tested.
                do
                    row--;
                while (file[row].Split(" ".ToCharArray())[0].EndsWith(")"));

                int numTimepoints;
                // A count that fails to parse gives 0, and then no timepoints are read.
                Int32.TryParse(file[row], out numTimepoints);
                row++;
                
                // get timepoint info
                for (int nTimepoint = 0; nTimepoint < numTimepoints; nTimepoint++)
                {
                    string tpdata = file[row];
                    // Each line becomes one timepoint, and creating it also probes the disk for
                    // that timepoint's images.
                    Timepoints.Add(new pfTimepoint(tpdata));
                    row++;
                }

                // get other data
                for (; row < file.Count(); row++)
                {
                    // Every remaining line, including the [Dolphin] marker, is scanned, and lines
                    // without "=" are ignored.
                    string data = file[row];
                    if (data.Contains('='))
                    {
                        // Only the text between the first and second "=" is kept as the value, and
                        // keys match case-insensitively, so "LastName=" and "lastname=" are
                        // treated the same.
                        string[] pairedData = data.Split("=".ToCharArray());
                        switch (pairedData[0].ToLower())
                        {
                            case "lastname":
                                // A cloaked name keeps up to three characters plus "*": "Abcdef"
                                // becomes "Abc*" and "Al" becomes "Al*".
                                if(hideName)
                                    LastName = pairedData[1].Substring(0, Math.Min(3, pairedData[1].Length)) + '*';
                                else
                                    LastName = pairedData[1];
                                break;
                            case "firstname":
                                if(hideName)
                                    FirstName = pairedData[1].Substring(0, Math.Min(3, pairedData[1].Length)) + '*';
                                else
                                    FirstName = pairedData[1];
                                break;
                            case "phone1":
                                Phone1 = pairedData[1];
                                break;
                            case "phone2":
                                Phone2 = pairedData[1];
                                break;
                            case "notes":
                                Notes = pairedData[1];
                                break;
                            default:
                                break;
                        }
                    }
                }
                // get preferences
                string[] baseData = SplitDataString(file[0]);
                if (baseData.Length >= 6)
                {
                    // The birthdate is month-day-year, and a two-digit year is read as 19xx, so
                    // "03-15-62" gives year 1962, month 3, day 15.
                    string[] birthday = baseData[3].Split("-".ToCharArray());
                    if (birthday[2].Length == 2)
                        birthday[2] = string.Format("19{0}", birthday[2]);
                    int birthYear, birthMonth, birthDay;
                    Int32.TryParse(birthday[2], out birthYear);
                    Int32.TryParse(birthday[1], out birthDay);
                    Int32.TryParse(birthday[0], out birthMonth);

                    // Parts that fail to parse become 0, and a zero month or day makes the
                    // DateTime constructor throw.
                    Birthdate = new DateTime(birthYear, birthMonth, birthDay);
                    Gender = baseData[5];
                    int value;
                    Int32.TryParse(baseData[4], out value);
                    // Stored codes 0 to 4 map to Norm 1 to 5 (2 becomes 3, for example); code 5
                    // and any other value map to Norm 0.
                    switch (value)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        {
                            value++;
                            break;
                        }
                        case 5:  // normal is coded as 5,  no data in PF
                        {
                            value = 0;
                            break;
                        }
                        default:  // if not 0-5, default to normal
                        {
                            value = 0;
                            break;
                        }       
                    }
                    Norm = value;
                }
            }
        }

        /// <summary>
        /// Splits on character code 1 and drops empty fields, so "a", two separators, "b" gives two
        /// parts, and positions count only non-empty fields; unlike pfTimepoint's copy, the parts
        /// are not trimmed.
        /// </summary>
        string[] SplitDataString(string data)
        {
            List<string> parts = new List<string>();
            int count = 0;
            StringBuilder word = new StringBuilder();
            while (count < data.Length)
            {

                if (data[count] == System.Convert.ToChar(1))
                {
                    if (word.Length > 0)
                    {
                        parts.Add(word.ToString());
                        word.Clear();
                    }
                }
                else
                {
                    word.Append(data[count]);
                }
                count++;
            }
            if (word.Length > 0)
                parts.Add(word.ToString());

            return parts.ToArray();
        }


    }
}
