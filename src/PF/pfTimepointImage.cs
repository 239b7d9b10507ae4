/*
 * Holds one image found on disk for a PF timepoint, with the inherited fields filled from the
 * constructor arguments.
 */
using System;

namespace Imaging.SQL.PF
{
    public class pfTimepointImage : TimepointImage
    {
        public pfTimepointImage(string file, System.DateTime date, string keywords, string notes, string type)
        {            
            ImageFile = file;
            Date = date;
            Keywords = keywords;
            Notes = notes;
            ImageType = type;
        }


    }
}
