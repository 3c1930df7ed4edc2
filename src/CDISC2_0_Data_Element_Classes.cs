/*
 * Holds an in-memory tree of a CDISC ODM 2.0 study design. The model owns studies, each study owns
 * metadata versions, and each metadata version keeps four flat lists: study events, forms, item
 * groups and items. Event, form and group objects also keep child lists, and the parser puts the
 * same object both in a parent's child list and in the version's flat list, so filling one fills
 * the other. Constructors create the attribute wrappers and empty, non-null lists. The metadata
 * version's Get/Set pairs find and replace entries by reference OID, while the form and group
 * lookups match definition OIDs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CDISC_DataPalette.CDISC_DataTypes;
using TalroVel.MiForms.CDISC;


namespace CDISC_DataPalette
{
    #region ODM element
    /// <summary>
    /// class OperationalDataModel, representing 
    /// CDISC_2_0, ODM root element
    /// Contains child element: Study
    /// </summary>
    public class OperationalDataModel
    {
        //Attributes
        private oid _FileOID;
        private FileType _ODM_FileType;
        private string _Description;
        private datetime _CreationDateTime;

        //Element lists
        private List<Study> _StudyList_Ele;

        //set and get for attributes
        public oid FileOID
        {
            get { return _FileOID; }
            set { _FileOID = value; }
        }
        public FileType ODM_FileType
        {
            get { return _ODM_FileType; }
            set { _ODM_FileType = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public datetime CreationDateTime
        {
            get { return _CreationDateTime; }
            set { _CreationDateTime = value; }
        }

        //set and get for element list
        public List<Study> StudyList_Ele
        {
            get { return _StudyList_Ele; }
            set { _StudyList_Ele = value; }
        }

        /// <summary>
        /// Creates every attribute wrapper up front so callers can assign nested values such as
        /// FileOID.OID directly, as the parser does, without a null check.
        /// </summary>
        public OperationalDataModel()
        {
            _FileOID = new oid();
            _ODM_FileType = new FileType();
            _Description = "";
            _CreationDateTime = new datetime();

            _StudyList_Ele = new List<Study>();
        }
    }//ODM element
    #endregion

    #region Study element
    /// <summary>
    /// class Study, representing 
    /// CDISC_2_0, Study element, stored in the ODM
    /// Contains child element: MetaDataVersion
    /// </summary>
    public class Study
    {
        //Attributes
        private oid _OID;

        //Element lists
        private List<MetaDataVersion> _MetaDataVersions;

        //set and get for attributes
        public oid OID
        {
            get { return _OID; }
            set { _OID = value; }
        }

        //set and get for element list
        public List<MetaDataVersion> MetaDataVersions
        {
            get { return _MetaDataVersions; }
            set { _MetaDataVersions = value; }
        }

        public Study()
        {
            _OID = new oid();

            _MetaDataVersions = new List<MetaDataVersion>();
        }
    }//Study element
    #endregion

    #region StudyEvent element
    /// <summary>
    /// class StudyEvent, representing 
    /// CDISC_2_0, StudyEvent element, stored in a metadataversion
    /// Contains child element: CaseReportForm
    /// </summary>
    public class StudyEvent
    {
        /// <summary>
        /// Attributes come from StudyEventRef (StudyEventOID, OrderNumber, Mandatory) and from
        /// StudyEventDef (OID, Name, Repeating, Type) on the same instance.
        /// </summary>
        private oidref _StudyEventOID_Attr;
        /// <summary>
        /// OrderNumber starts at 0, and the parser keeps 0 when the StudyEventRef has no
        /// OrderNumber attribute.
        /// </summary>
        private Int32 _OrderNumber;
        private YesOrNo _Mandatory_Attr;
        private oid _OID_Attr;
        private name _Name_Attr;
        private YesOrNo _Repeating_Attr;
        private EventType _EventType_Attr;

        //Element lists
        private List<CaseReportForm> _CRF_Ele;

        //set and get for attributes
        public oidref StudyEventOID_Attr
        {
            get { return _StudyEventOID_Attr; }
            set { _StudyEventOID_Attr = value; }
        }
        public Int32 OrderNumber
        {
            get { return _OrderNumber; }
            set { _OrderNumber = value; }
        }
        public YesOrNo Mandatory_Attr
        {
            get { return _Mandatory_Attr; }
            set { _Mandatory_Attr = value; }
        }
        public oid OID_Attr
        {
            get { return _OID_Attr; }
            set { _OID_Attr = value; }
        }
        public name Name_Attr
        {
            get { return _Name_Attr; }
            set { _Name_Attr = value; }
        }
        public YesOrNo Repeating_Attr
        {
            get { return _Repeating_Attr; }
            set { _Repeating_Attr = value; }
        }
        public EventType EventType_Attr
        {
            get { return _EventType_Attr; }
            set { _EventType_Attr = value; }
        }

        //set and get for element list
        public List<CaseReportForm> CRF_Ele
        {
            get { return _CRF_Ele; }
            set { _CRF_Ele = value; }
        }

        /// <summary>
        /// The StudyEventRef pass fills StudyEventOID_Attr, OrderNumber and Mandatory_Attr; a later
        /// StudyEventDef with the same OID fills the remaining attributes on this same instance.
        /// </summary>
        public StudyEvent()
        {
            _StudyEventOID_Attr = new oidref();
            _OrderNumber = 0;
            _Mandatory_Attr = new YesOrNo();
            _OID_Attr = new oid();
            _Name_Attr = new name();
            _Repeating_Attr = new YesOrNo();
            _EventType_Attr = new EventType();

            _CRF_Ele = new List<CaseReportForm>();
        }
    }//StudyEvent element
    #endregion

    #region Details element
    /// <summary>
    /// class RequiredDetails, the type of CaseReportForm.Details
    /// </summary>
    public class RequiredDetails
    {
    }//Details element
    #endregion

    #region Form element
    /// <summary>
    /// class CaseReportForm, representing 
    /// CDISC_2_0, case report Form element, stored in a metadataversion
    /// Contains child element: ItemGroup
    /// </summary>
    public class CaseReportForm
    {
        /// <summary>
        /// FormOID_Attr holds the FormRef's FormOID, and it is the key that MetaDataVersion.GetCRF
        /// and SetCRF match on.
        /// </summary>
        private oidref _FormOID_Attr;
        private YesOrNo _Mandatory_Attr;
        private oid _OID_Attr;
        private name _Name_Attr;
        private YesOrNo _Repeating_Attr;
        private List<ItemGroup> _ItemGroups_Ele;
        /// <summary>
        /// Details is not created by the constructor, so it stays null until something assigns it.
        /// </summary>
        private RequiredDetails _Details;

        //set and get for attributes
        public oidref FormOID_Attr
        {
            get { return _FormOID_Attr; }
            set { _FormOID_Attr = value; }
        }
        public YesOrNo Mandatory_Attr
        {
            get { return _Mandatory_Attr; }
            set { _Mandatory_Attr = value; }
        }
        public oid OID_Attr
        {
            get { return _OID_Attr; }
            set { _OID_Attr = value; }
        }
        public name Name_Attr
        {
            get { return _Name_Attr; }
            set { _Name_Attr = value; }
        }
        public YesOrNo Repeating_Attr
        {
            get { return _Repeating_Attr; }
            set { _Repeating_Attr = value; }
        }

        //set and get for element list
        public List<ItemGroup> ItemGroups_Ele
        {
            get { return _ItemGroups_Ele; }
            set { _ItemGroups_Ele = value; }
        }
        public RequiredDetails Details
        {
            get { return _Details; }
            set { _Details = value; }
        }

        public CaseReportForm()
        {
            _FormOID_Attr = new oidref();
            _OID_Attr = new oid();
            _Name_Attr = new name();
            _Mandatory_Attr = new YesOrNo();
            _Repeating_Attr = new YesOrNo();

            _ItemGroups_Ele = new List<ItemGroup>();
        }

        /// <summary>
        /// Compares the OID strings, so an equal OID held by another oid instance matches.
        /// </summary>
        public ItemGroup GetIGroup(oid oid)
        {
            // Returns the first group whose OID matches, or null when none does or the list is
            // empty. A group created from an ItemGroupRef but never filled by an ItemGroupDef
            // reads its OID as the oid type's marker string.
            foreach (ItemGroup i in ItemGroups_Ele)
            {
                if (i.OID_Attr.OID.Equals(oid.OID))
                    return i;
            }
            return null;
        }
    }//Form element
    #endregion

    #region Item element
    /// <summary>
    /// class Item, representing 
    /// CDISC_2_0, Item element, stored in a metadataversion
    /// </summary>
    public class Item
    {
        //Attributes
        private oidref _OIDref_Attr;
        /// <summary>
        /// Stays 0 when the ItemRef has no OrderNumber attribute.
        /// </summary>
        private Int32 _OrderNumber;
        private YesOrNo _Mandatory_Attr;
        private oid _OID_Attr;
        private name _Name_Attr;
        private DataType _DataType_Attr;
        private string _ItemGroupOID; //tracks consolidated metadata

        //set and get for attributes
        public oidref OIDref_Attr
        {
            get { return _OIDref_Attr; }
            set { _OIDref_Attr = value; }
        }
        public Int32 OrderNumber
        {
            get { return _OrderNumber; }
            set { _OrderNumber = value; }
        }
        public YesOrNo Mandatory_Attr
        {
            get { return _Mandatory_Attr; }
            set { _Mandatory_Attr = value; }
        }
        public oid OID_Attr
        {
            get { return _OID_Attr; }
            set { _OID_Attr = value; }
        }
        public name Name_Attr
        {
            get { return _Name_Attr; }
            set { _Name_Attr = value; }
        }
        public DataType DataType_Attr
        {
            get { return _DataType_Attr; }
            set { _DataType_Attr = value; }
        }
        /// <summary>
        /// Empty until UpdateLists sets it to the reference OID of the group whose Items_Ele holds
        /// this item.
        /// </summary>
        public string ItemGroupOID
        {
            get { return _ItemGroupOID; }
            set { _ItemGroupOID = value; }
        }

        public Item()
        {
            _OIDref_Attr = new oidref();
            _OID_Attr = new oid();
            _Name_Attr = new name();
            _OrderNumber = 0;
            _Mandatory_Attr = new YesOrNo();
            _DataType_Attr = new DataType();

            _ItemGroupOID = "";
        }
    }//Item element
    #endregion

    #region ItemGroup elements
    /// <summary>
    /// class ItemGroup, representing 
    /// CDISC_2_0, ItemGroup element, stored in a metadataversion
    /// </summary>
    public class ItemGroup
    {
        //Attributes
        private oidref _ItemGroupOID_Attr;
        private YesOrNo _Mandatory_Attr;
        private oid _OID_Attr;
        private name _Name_Attr;
        private YesOrNo _Repeating_Attr;

        //Element lists
        private List<Item> _Items_Ele;


        //set and get for attributes
        public oidref ItemGroupOID_Attr
        {
            get { return _ItemGroupOID_Attr; }
            set { _ItemGroupOID_Attr = value; }
        }
        public YesOrNo Mandatory_Attr
        {
            get { return _Mandatory_Attr; }
            set { _Mandatory_Attr = value; }
        }
        public oid OID_Attr
        {
            get { return _OID_Attr; }
            set { _OID_Attr = value; }
        }
        public name Name_Attr
        {
            get { return _Name_Attr; }
            set { _Name_Attr = value; }
        }
        public YesOrNo Repeating_Attr
        {
            get { return _Repeating_Attr; }
            set { _Repeating_Attr = value; }
        }

        //set and get for element list
        public List<Item> Items_Ele
        {
            get { return _Items_Ele; }
            set { _Items_Ele = value; }
        }

        public ItemGroup()
        {
            _ItemGroupOID_Attr = new oidref();
            _OID_Attr = new oid();
            _Name_Attr = new name();
            _Mandatory_Attr = new YesOrNo();
            _Repeating_Attr = new YesOrNo();

            _Items_Ele = new List<Item>();
        }
        /// <summary>
        /// Compares the OID strings, like CaseReportForm.GetIGroup.
        /// </summary>
        public Item GetItem(oid oid)
        {
            // Matches on OID_Attr.OID, which the parser sets from an ItemDef, and returns the
            // first match or null.
            foreach (Item i in Items_Ele)
            {
                if (i.OID_Attr.OID.Equals(oid.OID))
                    return i;
            }
            return null;
        }
        public void SetItem(Item I)
        {
            foreach (Item i in _Items_Ele)
            {
                if (i.OIDref_Attr.OIDref.Equals(I.OIDref_Attr.OIDref))
                {
                    _Items_Ele.Remove(i);
                    // The break is required, because removing from a List while a foreach is still
                    // enumerating it makes the next step throw InvalidOperationException.
                    break;
                }
            }
            _Items_Ele.Add(I);
        }

    }//ItemGroup element
    #endregion

    #region MetaData section
    /// <summary>
    /// Flat lists of one metadata version's events, forms, groups and items, reached by reference
    /// OID through the Get/Set pairs below. CDISC_XMLparser.UpdateLists also uses the Set methods
    /// to move an existing entry to the end of its list.
    /// </summary>
    public class MetaDataVersion //Metadata section
    {
        private oid _OID_Attr;
        private name _Name_Attr;
        private List<StudyEvent> _StudyEvents;
        private List<CaseReportForm> _CRF_Ele;
        private List<ItemGroup> _ItemGroups_Ele;
        private List<Item> _Items_Ele;

        //set and get for attributes
        public oid OID_Attr
        {
            get { return _OID_Attr; }
            set { _OID_Attr = value; }
        }
        public name Name_Attr
        {
            get { return _Name_Attr; }
            set { _Name_Attr = value; }

        }

        //set and get for element list
        public List<StudyEvent> StudyEvents
        {
            get { return _StudyEvents; }
            set { _StudyEvents = value; }
        }
        /// <summary>
        /// Linear search on StudyEventOID_Attr, the StudyEventRef key. The parser passes a
        /// StudyEventDef's OID here to find the event its Protocol created, and gets the first
        /// match or null.
        /// </summary>
        public StudyEvent GetSE(oidref oid_Ref)
        {//element lists

            foreach (StudyEvent se in _StudyEvents)
            {
                if (se.StudyEventOID_Attr.OIDref.Equals(oid_Ref.OIDref))
                    return se;
            }
            return null;
        }
        /// <summary>
        /// Follows the same remove-then-append rule as ItemGroup.SetItem. Passing an event already
        /// in the list moves it to the end, so [A, B, C] with A gives [B, C, A].
        /// </summary>
        public void SetSE(StudyEvent SE)
        {//element lists
            foreach (StudyEvent se in _StudyEvents)
            {
                if (se.StudyEventOID_Attr.OIDref.Equals(SE.StudyEventOID_Attr.OIDref))
                {
                    _StudyEvents.Remove(se);
                    break;
                }
            }
            _StudyEvents.Add(SE);
        }
        public List<CaseReportForm> CRF_Ele
        {
            get { return _CRF_Ele; }
            set { _CRF_Ele = value; }
        }
        /// <summary>
        /// Matches the FormRef key. When two StudyEventDefs reference the same form, two distinct
        /// objects share that key, and only the first is returned.
        /// </summary>
        public CaseReportForm GetCRF(oidref oid_Ref)
        {//element lists

            foreach (CaseReportForm crf in CRF_Ele)
            {
                if (crf.FormOID_Attr.OIDref.Equals(oid_Ref.OIDref))
                    return crf;
            }
            return null;
        }
        /// <summary>
        /// Removes the first form sharing CRF's FormOID and appends CRF. The break is needed for
        /// the same enumeration reason as in ItemGroup.SetItem.
        /// </summary>
        public void SetCRF(CaseReportForm CRF)
        {//element lists
            foreach (CaseReportForm crf in _CRF_Ele)
            {
                if (crf.FormOID_Attr.OIDref.Equals(CRF.FormOID_Attr.OIDref))
                {
                    _CRF_Ele.Remove(crf);
                    break;
                }
            }
            _CRF_Ele.Add(CRF);
        }

        public List<ItemGroup> ItemGroups_Ele
        {
            get { return _ItemGroups_Ele; }
            set { _ItemGroups_Ele = value; }
        }
        /// <summary>
        /// Matches ItemGroupOID_Attr, the ItemGroupRef key, unlike CaseReportForm.GetIGroup, which
        /// matches definition OIDs.
        /// </summary>
        public ItemGroup GetIGroup(oidref oid_Ref)
        {//element lists

            foreach (ItemGroup ig in ItemGroups_Ele)
            {
                if (ig.ItemGroupOID_Attr.OIDref.Equals(oid_Ref.OIDref))
                    return ig;
            }

            return null;
        }
        public void SetIGroup(ItemGroup IG)
        {//element lists
            foreach (ItemGroup ig in _ItemGroups_Ele)
            {
                if (ig.ItemGroupOID_Attr.OIDref.Equals(IG.ItemGroupOID_Attr.OIDref))
                {
                    _ItemGroups_Ele.Remove(ig);
                    break;
                }
            }
            _ItemGroups_Ele.Add(IG);
        }
        public List<Item> Items_Ele
        {
            get { return _Items_Ele; }
            set { _Items_Ele = value; }
        }

        /// <summary>
        /// Matches the ItemRef key. When several groups reference the same ItemOID, only the first
        /// object found gets the ItemDef attributes.
        /// </summary>
        public Item GetItem(oidref oid_Ref)
        {//element lists

            foreach (Item i in Items_Ele)
            {
                if (i.OIDref_Attr.OIDref.Equals(oid_Ref.OIDref))
                    return i;
            }
            return null;
        }
        public void SetItem(Item I)
        {//element lists
            foreach (Item i in _Items_Ele)
            {
                if (i.OIDref_Attr.OIDref.Equals(I.OIDref_Attr.OIDref))
                {
                    _Items_Ele.Remove(i);
                    break;
                }
            }
            _Items_Ele.Add(I);
        }

        /// <summary>
        /// Creates all four lists empty, so the parser's Add and Set calls need no null checks.
        /// </summary>
        public MetaDataVersion()
        {
            _Name_Attr = new name();
            _OID_Attr = new oid();

            _StudyEvents = new List<StudyEvent>();
            _CRF_Ele = new List<CaseReportForm>();
            _ItemGroups_Ele = new List<ItemGroup>();
            _Items_Ele = new List<Item>();
        }
    }//MetaData Section
    #endregion
}
