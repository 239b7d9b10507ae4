/*
 * Holds one treatment record with an id, a name and an external flag, and loads the presentations
 * linked to it by treatment id. Updates and deletes reload AquariumTreatmentList for this id and
 * act on entry 1 only when the treatment is external and exactly two entries come back. Inserts go
 * through the same list class without that check.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Imaging.SQL
{
    [Serializable]
    public class Treatment : SQLRow
    {
        /// <summary>
        /// Null until LoadPresentations runs, because neither constructor sets it.
        /// </summary>
        private List<Presentation> _presentations;
        public List<Presentation> Presentations
        {
            get { return (_presentations); }
        }

        private string _id;
        public string ID
        {
            get { return (_id); }
            set { _id = value; }
        }

        private string _name;
        public string Name
        {
            get { return (_name); }
            set { _name = value; }
        }

        private bool _external;
        public bool IsExternal
        {
            get { return (_external); }
            set { _external = value; }
        }

        public Treatment(string id, string name, bool external)
        {
            ID = id;
            Name = name;
            IsExternal = external;
        }


        /// <summary>
        /// Copies only the three scalar fields, so the copy starts with null Presentations until it
        /// loads its own.
        /// </summary>
        public Treatment(Treatment treatcopy)
        {
            ID = treatcopy.ID;
            Name = treatcopy.Name;
            IsExternal = treatcopy.IsExternal;
        }

        /// <summary>
        /// Overwrites the field with the loader's list for the current _id. Load's bool result is
        /// ignored, so a failed load still replaces the earlier list.
        /// </summary>
        public void LoadPresentations()
        {
            AquariumPresentationList lPresentationList = new AquariumPresentationList();
            lPresentationList.TreatmentID = _id;
            lPresentationList.Load();
            _presentations = lPresentationList.Presentations;
        }

        public bool SaveToDB()
        {
            // An internal treatment, a failed load, or a count other than 2 all return false
            // without writing.
            if (this.IsExternal)
            {
                AquariumTreatmentList lTreatmentsList = new AquariumTreatmentList();
                lTreatmentsList.TreatmentID = _id;
                if (lTreatmentsList.Load())
                {
                    // "All" comes first, so one match makes two entries and sits at index 1.
                    if (lTreatmentsList.Treatments.Count == 2)
                    {
                        return lTreatmentsList.Update(1, this);
                    }
                }
            }
            return false;
        }

        public bool AddToDB()
        {
            // Inserts whether or not the treatment is external.
            AquariumTreatmentList lTreatmentList = new AquariumTreatmentList();

            return lTreatmentList.Insert(this);
        }

        public bool RemoveFromDB()
        {
            if (this.IsExternal)
            {
                // An empty id is refused before any load, so a treatment that was never stored
                // returns false.
                if (_id != "")
                {
                    AquariumTreatmentList lTreatmentList = new AquariumTreatmentList();
                    lTreatmentList.TreatmentID = _id;
                    if (lTreatmentList.Load())
                    {
                        // "All" comes first, so one match makes two entries and sits at index 1.
                        if (lTreatmentList.Treatments.Count == 2)
                        {
                            return lTreatmentList.Delete(1);
                        }
                    }
                }
            }
            return false;
        }
    }
}
