/*
 * Parses one timepoint line from a patient file and collects the image files that exist for it.
 * The constructor splits the line on character code 1 and sets the code, date and description. It
 * keeps the last field as the image base name and then calls LoadImages, which probes the working
 * folder for up to 64 numbered extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Imaging.SQL.PF
{
    public class pfTimepoint:Timepoint
    {
        /// <summary>
        /// The base name shared by all of this timepoint's image files; it must be set before
        /// LoadImages runs.
        /// </summary>
        string _ImagePathFileName = "";

        public pfTimepoint(string pfTpData)
        {
            string[] pfTp = SplitDataString(pfTpData);            
            // A leading token such as "3) " becomes code "3", which pfTimepoints matches against
            // an index.
            TPCode = pfTp[0].TrimEnd(") ".ToCharArray());
            string date = pfTp[1];
            // The date is month-day-year, so "7-4-98" gives 4 July 1998 after the 19xx expansion.
            string[] mmddyyyy = date.Split("-".ToCharArray());
            if (mmddyyyy[2].Length == 2) // bad entry, should be 4 digit years
                mmddyyyy[2] = string.Format("19{0}", mmddyyyy[2]);
            int dateDay, dateMonth, dateYear;
            Int32.TryParse(mmddyyyy[0], out dateMonth);
            Int32.TryParse(mmddyyyy[1], out dateDay);
            Int32.TryParse(mmddyyyy[2], out dateYear);
            Date = new DateTime(dateYear, dateMonth, dateDay);
            Description = pfTp[2];
            // The last field is taken whatever the field count, so when only three fields exist it
            // is the same field as the description.
            _ImagePathFileName = pfTp[pfTp.Count() - 1];
            LoadImages();
        }

        public override void LoadImages()
        {
            // Each call replaces the image list, so calling it again does not duplicate entries.
            _images = new pfTimepointImages();

            IniClass ini = new IniClass("Dolphin.ini");
            string workingfolder = ini.IniReadValue("Environment", "Working", "");
            // assumes file extension is I00 - I77
            for (int row = 0; row < 8; row++)
                for (int col = 0; col < 8; col++)
                {
                    // Row and column 0 to 7 give extensions .I00 to .I77; for example, row 1,
                    // column 2 probes <base>.I12, and that image's type becomes "12".
                    string filename = workingfolder + "\\" + _ImagePathFileName + ".I" + row.ToString() + col.ToString();
                    if (System.IO.File.Exists(filename))
                    {
                        // The image date is the time of loading, not a value from the file.
                        pfTimepointImage ti = new pfTimepointImage(filename, DateTime.Now, "", "", row.ToString() + col.ToString());
                        Images.Add(ti);                        
                    }
                }
                
                
        }
        /// <summary>
        /// Splits the same way as pfPatient's copy, but each part is trimmed.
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
                        parts.Add(word.ToString().Trim());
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
                parts.Add(word.ToString().Trim());

            return parts.ToArray();
        }
    }
}
