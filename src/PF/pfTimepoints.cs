/*
 * Timepoint list filled by pfPatient. Lookup compares each timepoint's code text with the index,
 * not with list position, and returns null when nothing matches.
 */
namespace Imaging.SQL.PF
{
    public class pfTimepoints:Timepoints
    {

        public override Timepoint GetTimepointAtIndex(int index)
        {
            foreach (pfTimepoint pftp in this)
                if (pftp.TPCode == index.ToString())
                    return pftp;
            return null;
        }

        public override void Load(string where)
        {
        }
    }
}
