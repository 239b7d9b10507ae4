/*
 * Abstract patient, phone, timepoint and image types that concrete storage classes fill in. Static
 * GetPatient reads the UseDB key in the Environment section of Dolphin.ini on each call to choose
 * between dbPatient and PF.pfPatient. Patient is mostly property and field pairs; its timepoint
 * helpers delegate to the Timepoints collection. Timepoints, whose Load subclasses provide, can be
 * reordered in place by numeric code or by date. Each Timepoint exposes an image collection that
 * subclasses load through LoadImages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Imaging.SQL
{
    /// <summary>
    /// The backing fields are protected so subclasses can fill them directly while loading a
    /// patient.
    /// </summary>
    public abstract class Patient
    {
        public Guid ID { get { return _id; } set { _id = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public string FirstName { get { return _firstname; } set { _firstname = value; } }
        public string LastName { get { return _lastname; } set { _lastname = value; } }
        public string IndexName { get { return _indexname; } set { _indexname = value; } }
        public string Called { get { return _called; } set { _called = value; } }
        public string Address1 { get { return _add1; } set { _add1 = value; } }
        public string City { get { return _city; } set { _city = value; } }
        public string State { get { return _state; } set { _state = value; } }
        public string PostalCode { get { return _postalCode; } set { _postalCode = value; } }
        public string Phone1 { get { return _phone1; } set { _phone1 = value; } }
        public Guid Phone1Type { get { return _phone1type; } set { _phone1type = value; } }
        public string Phone2 { get { return _phone2; } set { _phone2 = value; } }
        public Guid Phone2Type { get { return _phone2type; } set { _phone2type = value; } }
        public int Status { get { return _status; } set { _status = value; } }
        public string Gender { get { return _gender; } set { _gender = value; } }
        public DateTime Birthdate { get { return _birthdate; } set { _birthdate = value; } }
        public string Social { get { return _social; } set { _social = value; } }
        public string Email { get { return _email; } set { _email = value; } }
        public string DolphinID { get { return _dolphinID; } set { _dolphinID = value; } }
        public Guid NormID { get { return _normid; } set { _normid = value; } }
        public string NormDescription { get { return _normDescription; } set { _normDescription = value; } }
        public string Keywords { get { return _keywords; } set { _keywords = value; } }
        public string Notes { get { return _notes; } set { _notes = value; } }
        public string Title { get { return _title; } set { _title = value; } }
        public string Country { get { return _country; } set { _country = value; } }
        public string AddressTypeCode { get { return _addtype; } set { _addtype = value; } }
        public string Phone1TypeCode { get { return _phone1typecode; } set { _phone1typecode = value; } }
        public string Phone2TypeCode { get { return _phone2typecode; } set { _phone2typecode = value; } }
        public int Norm { get { return _norm; } set { _norm = value; } }
        /// <summary>
        /// Read-only; only a subclass can assign _timepoints.
        /// </summary>
        public Timepoints Timepoints { get { return _timepoints; } }
        /// <summary>
        /// These defaults return null and ignore assignments; a subclass that stores doctors must
        /// override both accessors.
        /// </summary>
        public virtual Doctor TreatingDoctor { get { return null; } set { } }
        public virtual Doctor ReferringDoctor { get { return null; } set { } }
        /// <summary>
        /// Returns a new dbPhones on every read unless overridden, so changes made to one returned
        /// collection do not appear on the next read.
        /// </summary>
        public virtual Phones Phones { get { return new dbPhones(); } }
        public string Company { get { return _company; } set { _company = value; } }
        public string Model { get { return _model; } set { _model = value; } }
        public string Salutation { get { return _salutation; } set { _salutation = value; } }
        public string Greeting { get { return _greeting; } set { _greeting = value; } }
        public int MedicalAlert { get { return _medicalAlert; } set { _medicalAlert = value; } }
        public string Orthodontist { get { return _orthodontist; } set { _orthodontist = value; } }
        public string Location { get { return _location; } set { _location = value; } }

        /// <summary>
        /// Returns an empty string when the collection yields null for index.
        /// </summary>
        public string GetTimepointNameAtIndex(int index)
        {
            Timepoint tp = _timepoints.GetTimepointAtIndex(index);
            if (tp!=null)
                return tp.Description;
            return "";
        }
        /// <summary>
        /// Returns the current time when no timepoint exists at index. A caller that must detect a
        /// missing timepoint should check GetTimepointAtIndex directly.
        /// </summary>
        public DateTime GetTimepointDateAtIndex(int index)
        {
            Timepoint tp = _timepoints.GetTimepointAtIndex(index);
            if (tp != null)
                return tp.Date;
            return DateTime.Now;
        }

        /// <summary>
        /// UseDB equal to "1" selects dbPatient. Any other value, or a missing key (the default is
        /// "0"), selects PF.pfPatient.
        /// </summary>
        public static Patient GetPatient(string dolphinID)
        {
            IniClass dfile = new IniClass("Dolphin.ini");
            if (dfile.IniReadValue("Environment", "UseDB", "0") == "1")
            {
                return new dbPatient(dolphinID);
            }
            else
                return new PF.pfPatient(dolphinID);
        }
        /// <summary>
        /// Lookup by GUID is supported only in database mode; in every other mode this returns
        /// null, so callers must check for it.
        /// </summary>
        public static Patient GetPatient(Guid id)
        {
            IniClass dfile = new IniClass("Dolphin.ini");
            if (dfile.IniReadValue("Environment", "UseDB", "0") == "1")
            {
                return new dbPatient(id);
            }
            return null;
        }
        protected Guid _id;
        protected string _name;
        protected string _firstname;
        protected string _lastname;
        protected string _indexname;
        protected string _called;
        protected string _add1;
        protected string _city;
        protected string _state;
        protected string _postalCode;
        protected string _phone1;
        protected Guid _phone1type;
        protected string _phone2;
        protected Guid _phone2type;
        protected int _status;
        protected string _gender;
        protected DateTime _birthdate;
        protected string _social;
        protected string _email;
        protected string _dolphinID;
        protected Guid _normid;
        protected string _normDescription;
        protected string _keywords;
        protected string _notes;
        protected string _title;
        protected string _country;
        protected string _addtype;
        protected string _phone1typecode;
        protected string _phone2typecode;
        protected int _norm;
        protected Timepoints _timepoints;
        protected string _company;
        protected string _model;
        protected string _salutation;
        protected string _greeting;
        protected int _medicalAlert;
        protected string _orthodontist;
        protected string _location;
    }

    public abstract class Phones : Collection<Phone>
    {
        /// <summary>
        /// Takes a where text that each subclass interprets when filling the collection.
        /// </summary>
        public abstract void Load(string where);
    }
    public abstract class Phone
    {
        public Guid ID { get { return _id; } set { _id = value; } }
        public string Type { get { return _type; } set { _type = value; } }
        public string Number { get { return _number; } set { _number = value; } }
        public int Index { get { return _index; } set { _index = value; } }

        private Guid _id;
        private string _type;
        private string _number;
        private int _index;
    }

    public abstract class Timepoints : Collection<Timepoint>
    {
        public abstract Timepoint GetTimepointAtIndex(int index);
        public abstract void Load(string where);
        /// <summary>
        /// Insertion sort on TPCode parsed as an integer. Each timepoint goes before the first
        /// placed entry with a larger code, so equal codes keep their original order. An unparsable
        /// code counts as 0. Example: codes 3, 1, 2, x give x, 1, 2, 3.
        /// </summary>
        public virtual void SortByIndex()
        {
            List<Timepoint> newList = new List<Timepoint>();
            int _index1, _index2;
            foreach (Timepoint tp in this)
            {
                if (newList.Count == 0)
                {
                    newList.Add(tp);
                }
                else
                {
                    int.TryParse(tp.TPCode, out _index1);
                    bool added = false;
                    for (int i = 0; i < newList.Count; i++)
                    {
                        int.TryParse(newList[i].TPCode, out _index2);
                        if (_index1 < _index2)
                        {
                            newList.Insert(i, tp);
                            added = true;
                            break;
                        }
                    }
                    if (!added)
                        newList.Add(tp);
                }
            }
            // The collection is refilled through Clear and Add, so the same object holds the new
            // order and any overridden ClearItems or InsertItem still runs.
            Clear();
            for (int i = 0; i < newList.Count; i++)
            {
                Add(newList[i]);
            }
        }
        /// <summary>
        /// The same stable insertion sort, ascending by Date: a timepoint goes before the first
        /// placed entry with a later date, and equal dates keep their original order. Cost grows
        /// with the square of the count.
        /// </summary>
        public virtual void SortByDate()
        {
            List<Timepoint> newList = new List<Timepoint>();
            foreach (Timepoint tp in this)
            {
                if (newList.Count == 0)
                {
                    newList.Add(tp);
                }
                else
                {
                    bool added=false;
                    for (int i = 0; i < newList.Count; i++)
                    {
                        if (tp.Date < newList[i].Date)
                        {
                            newList.Insert(i, tp);
                            added = true;
                            break;
                        }
                    }
                    if (!added)
                        newList.Add(tp);
                }
            }
            Clear();
            for (int i = 0; i < newList.Count; i++)
            {
                Add(newList[i]);
            }
        }
    }
    public abstract class Timepoint
    {
        /// <summary>
        /// SortByIndex reads this as an integer, so non-numeric codes sort as 0.
        /// </summary>
        public string TPCode { get { return _tpcode; } set { _tpcode = value; } }
        public string Description { get { return _desc; } set { _desc = value; } }
        public DateTime Date { get { return _date; } set { _date = value; } }
        public TimepointImages Images { get { return _images; } }

        /// <summary>
        /// Subclasses fill _images here; Images returns whatever the last load left.
        /// </summary>
        public abstract void LoadImages();

        protected string _tpcode;
        protected string _desc;
        protected DateTime _date;
        protected TimepointImages _images;
    }

    public abstract class TimepointImages : Collection<TimepointImage>
    {
        /// <summary>
        /// Two lookups are offered: one by a combined type-and-view string, one by separate numeric
        /// type and view.
        /// </summary>
        public abstract TimepointImage GetImage(string typeView);
        public abstract TimepointImage GetImage(int type, int view);
        public abstract void Load(string where);
    }

    public abstract class TimepointImage
    {
        public string ImageFile { get { return _file; } set { _file = value; } }
        public DateTime Date { get { return _date; } set { _date = value; } }
        public string Keywords { get { return _keywords; } set { _keywords = value; } }
        public string Notes { get { return _notes; } set { _notes = value; } }
        public string ImageType { get { return _type; } set { _type = value; } }

        private string _file;
        private DateTime _date;
        private string _keywords;
        private string _notes;
        private string _type;
    }

}
