/*
 * Image list for a PF timepoint, searched by the two-character type code that LoadImages gives
 * each image.
 */
namespace Imaging.SQL.PF
{
    public class pfTimepointImages:TimepointImages
    {
        /// <summary>
        /// Type and view are joined as text, so type 1, view 2 looks for "12"; the first match is
        /// returned, or null if none matches.
        /// </summary>
        public override TimepointImage GetImage(int type, int view)
        {
            string tv = type.ToString() + view.ToString();
            foreach (pfTimepointImage ti in this)
                if (ti.ImageType == tv)
                    return ti;

            return null;
        }
        public override TimepointImage GetImage(string typeView)
        {
            foreach (pfTimepointImage ti in this)
                if (ti.ImageType == typeView)
                    return ti;

            return null;
        }

        /// <summary>
        /// Does nothing; the list is filled by pfTimepoint.LoadImages.
        /// </summary>
        public override void Load(string where)
        {
            return;
        }
    }
}
