/*
 * Holds one diagnosis record with an id, a name and an external flag, and loads the treatments and
 * presentations linked to it through list classes that filter by the diagnosis id. All writes go
 * through AquariumDiagnosisList. Updates and deletes first reload that list for this id and act
 * only for an external diagnosis with exactly one match, while an insert has no such check. Both
 * linked lists stay null until their own Load method has run.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Imaging.SQL
{
    // Aquarium Diagnosis
    [Serializable]
    public class Diagnosis : SQLRow
    {
        // additional property
        private List<Treatment> _treatments;
        /// <summary>
        /// Null until LoadTreatments runs, because neither constructor sets it; callers must load
        /// before they iterate.
        /// </summary>
        public List<Treatment> Treatments
        {
            get { return (_treatments); }
        }

        private List<Presentation> _presentation;
        public List<Presentation> Presentations
        {
            get { return (_presentation); }
        }

        // internal values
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

        public Diagnosis(string id, string name, bool external)
        {
            ID = id;
            Name = name;
            IsExternal = external;
        }

        /// <summary>
        /// Copies only the id, name and external flag, so the new object starts with null
        /// Treatments and Presentations until it loads them itself.
        /// </summary>
        public Diagnosis(Diagnosis diagcopy)
        {
            ID = diagcopy.ID;
            Name = diagcopy.Name;
            IsExternal = diagcopy.IsExternal;
        }

        /// <summary>
        /// Replaces the field with whatever list the loader holds after loading for the current
        /// _id. The bool from Load is ignored, so a failed load still overwrites any earlier list.
        /// </summary>
        public void LoadTreatments()
        {
            AquariumTreatmentList lTreatmentList = new AquariumTreatmentList();
            lTreatmentList.DiagnosisID = _id;
            lTreatmentList.Load();
            _treatments = lTreatmentList.Treatments;
        }

        public void LoadPresentations()
        {
            AquariumPresentationList lPresentationList = new AquariumPresentationList();
            lPresentationList.DiagnosisID = _id;
            lPresentationList.Load();
            _presentation = lPresentationList.Presentations;
        }

        /// <summary>
        /// Returns false without writing for an internal diagnosis, for a failed load, or when the
        /// id matches zero or several rows and the count is not 2.
        /// </summary>
        public bool SaveToDB()
        {
            if (this.IsExternal)
            {
                AquariumDiagnosisList lDiagnosesList = new AquariumDiagnosisList();
                lDiagnosesList.DiagnosisID = _id;
                if (lDiagnosesList.Load())
                {
                    // "All" comes first, so one match makes two entries and sits at index 1.
                    if (lDiagnosesList.Diagnoses.Count == 2)
                    {
                        return lDiagnosesList.Update(1, this);
                    }
                }
            }
            return false;
        }

        public bool AddToDB()
        {
            // Inserts whether or not the diagnosis is external, unlike the update and delete
            // paths.
            AquariumDiagnosisList lDiagnosesList = new AquariumDiagnosisList();

            return lDiagnosesList.Insert(this);
        }

        public bool RemoveFromDB()
        {
            if (this.IsExternal)
            {
                // An empty id is refused before any load, so a diagnosis that was never stored
                // cannot delete a row.
                if (_id != "")
                {
                    AquariumDiagnosisList lDiagnosesList = new AquariumDiagnosisList();
                    lDiagnosesList.DiagnosisID = _id;
                    if (lDiagnosesList.Load())
                    {
                        // "All" comes first, so one match makes two entries and sits at index 1.
                        if (lDiagnosesList.Diagnoses.Count == 2)
                        {
                            return lDiagnosesList.Delete(1);
                        }
                    }
                }
            }

            return false;
        }
    }
}
