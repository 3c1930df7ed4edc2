/*
 * Reads an ODM XML file into the OperationalDataModel tree, then reorders each metadata version's
 * lists. parse loads the document, checks the ODM root and its attributes, then walks Study,
 * MetaDataVersion and the version's children in document order. Reference elements (StudyEventRef,
 * FormRef, ItemGroupRef, ItemRef) create objects and add each to its parent and to the version's
 * flat list. The matching definition elements (StudyEventDef, FormDef, ItemGroupDef, ItemDef) look
 * those objects up by reference OID and fill in the rest. Most failures show a message box and
 * return null, and UpdateLists runs last.
 */
using CDISC_DataPalette.CDISC_DataTypes;
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TalroVel.MiForms.CDISC;

namespace CDISC_DataPalette
{
    public class CDISC_XMLparser
    {
        public CDISC_XMLparser()
        {
        }

        //Parse the CDISC XML

        public OperationalDataModel parse(string CDISC_XML_filePath)
        {
            // The model is filled as parsing proceeds and is returned only after UpdateLists has
            // run.
            OperationalDataModel ODM = new OperationalDataModel();
            // These locals hold the element currently being filled. Each is replaced by a new
            // object when its element starts, and the definition cases rebind them to objects
            // found by lookup.
            Study Stud = new Study();
            MetaDataVersion MDV = new MetaDataVersion();
            StudyEvent SE = new StudyEvent();
            CaseReportForm CRF = new CaseReportForm();
            ItemGroup IG = new ItemGroup();
            Item I = new Item();
            // Saved so that the finally block can restore the working directory.
            string originalPath = Environment.CurrentDirectory;
            try
            {
                // Changes the process-wide working directory to the file's folder. The finally
                // block below restores it on every path out of this method.
                Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(CDISC_XML_filePath);
                //open file,load the document to the node list

                XmlDocument xmlDoc = new XmlDocument();

                // The stream is closed as soon as the document is loaded, or fails to load.
                using (FileStream file = File.OpenRead(CDISC_XML_filePath))
                    xmlDoc.Load(file);
 
                XmlNode root = xmlDoc.DocumentElement;
                if (root != null)//first check for the root element
                {

                    // A well-formed document with another root name returns null without a
                    // message, unlike the missing-root case below.
                    if (!root.Name.Equals("ODM"))//check that root node is equal to ODM
                    {
                        return null;
                    }

                }//root != null
                else
                {
                    MessageBox.Show(Messages.Err_Parse_XML, Messages.Invalid_XML,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }
                //attributes for odm
                if (root.Attributes.GetNamedItem("FileOID") != null)
                    ODM.FileOID.OID = root.Attributes.GetNamedItem("FileOID").Value;
                else
                {
                    MessageBox.Show(Messages.Null_FileOID, Messages.Invalid_XML,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }


                // FileOID, FileType and CreationDateTime are required: GetNamedItem returns null
                // when one is absent, and its message is shown. Description is optional and reads
                // as empty when absent.
                if (root.Attributes.GetNamedItem("FileType") != null)
                    ODM.ODM_FileType.FileType_ = root.Attributes.GetNamedItem("FileType").Value;
                else
                {
                    MessageBox.Show(Messages.Null_FileType, Messages.Invalid_XML,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }
                if (!((XmlElement)root).GetAttribute("Description").Equals(null))
                    ODM.Description = ((XmlElement)root).GetAttribute("Description");
                else
                {
                    MessageBox.Show(Messages.Null_ODM_Desc, Messages.Invalid_XML,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }
                if (root.Attributes.GetNamedItem("CreationDateTime") != null)
                    ODM.CreationDateTime.DateTime = root.Attributes.GetNamedItem("CreationDateTime").Value;
                else
                {
                    MessageBox.Show(Messages.Null_CreationDateTime, Messages.Invalid_XML,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return null;
                }

                //start visiting elements
                XmlNodeList nodelist = root.ChildNodes;

                if (nodelist != null)
                {
                    // Any exception inside the element walk is caught below and shown as a parse
                    // error. One example is a missing required attribute: GetNamedItem returns
                    // null, so .Value throws.
                    try
                    {
                        foreach (XmlNode node in nodelist)
                        {
                            // Only root children named Study are read; all other root children are
                            // skipped.
                            if (node.Name.Equals("Study"))
                            {
                                Stud = new Study();
                                // The Study OID is required; if it is absent, the .Value access
                                // throws into the inner catch.
                                Stud.OID.OID = node.Attributes.GetNamedItem("OID").Value.ToString();

                                XmlNodeList childOfStud = node.ChildNodes;
                                //go through children of Study
                                foreach (XmlNode childNode in childOfStud)
                                {
                                    if (childNode.Name.Equals("MetaDataVersion"))
                                    {
                                        // A new MetaDataVersion for each element keeps lookups
                                        // separate, so a definition matches only references made
                                        // inside the same version.
                                        MDV = new MetaDataVersion();
                                        MDV.OID_Attr.OID = childNode.Attributes.GetNamedItem("OID").Value.ToString();
                                        MDV.Name_Attr.Name = childNode.Attributes.GetNamedItem("Name").Value.ToString();

                                        XmlNodeList childOfMDV = childNode.ChildNodes;
                                        //go through children of MetaDataVersion 
                                        foreach (XmlNode chEle in childOfMDV)
                                        {
                                            // These cases rely on document order. Each definition
                                            // looks up objects that a reference earlier in the
                                            // same version created: Protocol must come before
                                            // StudyEventDef, a StudyEventDef's FormRef before its
                                            // FormDef, and so on. A definition whose reference has
                                            // not been seen finds nothing, and its attributes are
                                            // not stored.
                                            switch (chEle.Name)
                                            {
                                                case "Protocol":
                                                    //go through children of protocol
                                                    foreach (XmlNode protocolNode in chEle.ChildNodes)
                                                    {
                                                        if (protocolNode.Name.Equals("StudyEventRef"))
                                                        {
                                                            // Each StudyEventRef gets its own event object,
                                                            // added with Add rather than SetSE, so repeated
                                                            // StudyEventOIDs produce separate entries.
                                                            SE = new StudyEvent();

                                                            // StudyEventOID becomes the key for every later
                                                            // event lookup; if it is absent, .Value throws and
                                                            // the whole parse fails.
                                                            SE.StudyEventOID_Attr.OIDref = protocolNode.Attributes.GetNamedItem("StudyEventOID").Value.ToString();
                                                            // OrderNumber is optional and stays 0 when absent. A
                                                            // non-numeric one throws, which the inner catch
                                                            // reports as a parse error.
                                                            if (protocolNode.Attributes.GetNamedItem("OrderNumber") != null)
                                                                SE.OrderNumber = Int32.Parse(protocolNode.Attributes.GetNamedItem("OrderNumber").Value);
                                                            SE.Mandatory_Attr.yesORno = protocolNode.Attributes.GetNamedItem("Mandatory").Value.ToString();
                                                            MDV.StudyEvents.Add(SE);
                                                        }//if StudyEventRef
                                                    }//foreach protocolNode...
                                                    break;

                                                case "StudyEventDef":
                                                    // The definition's OID goes into an oidref so it can
                                                    // be compared with the StudyEventOID keys that GetSE
                                                    // matches on.
                                                    CDISC_DataTypes.oidref se_ref = new CDISC_DataTypes.oidref();
                                                    se_ref.OIDref = chEle.Attributes.GetNamedItem("OID").Value.ToString();
                                                    // SE is rebound to the existing event object, so the
                                                    // writes below update the same instance the Protocol
                                                    // pass added.
                                                    SE = MDV.GetSE(se_ref);

                                                    if (SE != null)
                                                    {
                                                        SE.EventType_Attr.eventType = chEle.Attributes.GetNamedItem("Type").Value.ToString();
                                                        SE.OID_Attr.OID = chEle.Attributes.GetNamedItem("OID").Value.ToString();
                                                        SE.Repeating_Attr.yesORno = chEle.Attributes.GetNamedItem("Repeating").Value.ToString();
                                                        SE.Name_Attr.Name = chEle.Attributes.GetNamedItem("Name").Value.ToString();
                                                        foreach (XmlNode seNode in chEle.ChildNodes)
                                                        {//get children of StudyEventDef
                                                            if (seNode.Name.Equals("FormRef"))
                                                            {
                                                                // The same CaseReportForm object goes into the
                                                                // event's list and the version's list, so a later
                                                                // FormDef that fills it through GetCRF is seen from
                                                                // both.
                                                                CRF = new CaseReportForm();
                                                                CRF.FormOID_Attr.OIDref = seNode.Attributes.GetNamedItem("FormOID").Value.ToString();
                                                                CRF.Mandatory_Attr.yesORno = seNode.Attributes.GetNamedItem("Mandatory").Value.ToString();
                                                                //move CRF to SE element list
                                                                SE.CRF_Ele.Add(CRF);
                                                                //move CRF to MEtaDataVersion
                                                                MDV.CRF_Ele.Add(CRF);

                                                            }//if FormRef
                                                        }//foreach seNode
                                                    }//if se

                                                    //move SE to MetaDataVersion
                                                    MDV.SetSE(SE);
                                                    break;
                                                case "FormDef":
                                                    CDISC_DataTypes.oidref crf_ref = new CDISC_DataTypes.oidref();
                                                    crf_ref.OIDref = chEle.Attributes.GetNamedItem("OID").Value.ToString();
                                                    // Returns the first form with this FormOID. When
                                                    // several FormRefs named it, only that form gets the
                                                    // definition's name and item groups.
                                                    CRF = MDV.GetCRF(crf_ref);

                                                    if (CRF != null)
                                                    {
                                                        CRF.OID_Attr.OID = chEle.Attributes.GetNamedItem("OID").Value.ToString();
                                                        CRF.Repeating_Attr.yesORno = chEle.Attributes.GetNamedItem("Repeating").Value.ToString();
                                                        CRF.Name_Attr.Name = chEle.Attributes.GetNamedItem("Name").Value.ToString();

                                                        foreach (XmlNode fNode in chEle.ChildNodes)
                                                        {//get children of FormDef
                                                            if (fNode.Name.Equals("ItemGroupRef"))
                                                            {
                                                                // As with forms, one ItemGroup object is shared by
                                                                // the form's list and the version's list.
                                                                IG = new ItemGroup();
                                                                IG.ItemGroupOID_Attr.OIDref = fNode.Attributes.GetNamedItem("ItemGroupOID").Value.ToString();
                                                                IG.Mandatory_Attr.yesORno = fNode.Attributes.GetNamedItem("Mandatory").Value.ToString();
                                                                //move IG to CRF element list
                                                                CRF.ItemGroups_Ele.Add(IG);
                                                                //move IG to MEtaDataVersionable
                                                                MDV.ItemGroups_Ele.Add(IG);

                                                            }//if ItemGroupRef
                                                        }//foreach fNode

                                                    }//if crf

                                                    //move CRF to MetaDataVersion
                                                    MDV.SetCRF(CRF);
                                                    break;
                                                case "ItemGroupDef":
                                                    CDISC_DataTypes.oidref ig_ref = new CDISC_DataTypes.oidref();
                                                    ig_ref.OIDref = chEle.Attributes.GetNamedItem("OID").Value.ToString();
                                                    // Finds the first group created by an ItemGroupRef
                                                    // with this OID; its ItemRef children then become
                                                    // new Item objects.
                                                    IG = MDV.GetIGroup(ig_ref);
                                                    if (IG != null)
                                                    {
                                                        IG.OID_Attr.OID = chEle.Attributes.GetNamedItem("OID").Value.ToString();
                                                        IG.Repeating_Attr.yesORno = chEle.Attributes.GetNamedItem("Repeating").Value.ToString();
                                                        IG.Name_Attr.Name = chEle.Attributes.GetNamedItem("Name").Value.ToString();

                                                        foreach (XmlNode igNode in chEle.ChildNodes)
                                                        {//get children of ItemGroupDef
                                                            if (igNode.Name.Equals("ItemRef"))
                                                            {
                                                                // Each ItemRef creates a fresh Item, even when
                                                                // another group already references the same ItemOID.
                                                                I = new Item();
                                                                I.OIDref_Attr.OIDref = igNode.Attributes.GetNamedItem("ItemOID").Value.ToString();
                                                                I.Mandatory_Attr.yesORno = igNode.Attributes.GetNamedItem("Mandatory").Value.ToString();
                                                                // OrderNumber is optional and stays 0 when absent;
                                                                // Int32.Parse throws on a non-numeric one, failing
                                                                // the parse.
                                                                if (igNode.Attributes.GetNamedItem("OrderNumber") != null)
                                                                    I.OrderNumber = Int32.Parse(igNode.Attributes.GetNamedItem("OrderNumber").Value);
                                                                //move I to IG element list
                                                                IG.Items_Ele.Add(I);
                                                                //move I to MEtaDataVersion
                                                                MDV.Items_Ele.Add(I);

                                                            }//if ItemRef
                                                        }//foreach igNode

                                                    }//IG

                                                    //move IG to MetaDataVersion
                                                    MDV.SetIGroup(IG);
                                                    break;
                                                case "ItemDef":
                                                    CDISC_DataTypes.oidref i_ref = new CDISC_DataTypes.oidref();
                                                    i_ref.OIDref = chEle.Attributes.GetNamedItem("OID").Value.ToString();
                                                    I = MDV.GetItem(i_ref);
                                                    if (I != null)
                                                    {
                                                        I.OID_Attr.OID = chEle.Attributes.GetNamedItem("OID").Value.ToString();
                                                        I.Name_Attr.Name = chEle.Attributes.GetNamedItem("Name").Value.ToString();
                                                        // An unknown DataType string does not fail the
                                                        // parse: the DataType setter stores Error, which
                                                        // later reads as null.
                                                        I.DataType_Attr.Data_Type = chEle.Attributes.GetNamedItem("DataType").Value.ToString();

                                                    }
                                                    //move I to MetaDataVersion
                                                    MDV.SetItem(I);
                                                    break;
                                                default:
                                                    break;
                                            }//switch (chEle.Name)

                                        }//foreach chEle


                                        //move MetaDataVersion to Study
                                        Stud.MetaDataVersions.Add(MDV);
                                    }//if childnowde...

                                }//foreach childNode...

                                //move Study to ODM
                                ODM.StudyList_Ele.Add(Stud);

                            }//if node..
                        }//foreach node...

                    }
                    catch (Exception)
                    {
                        // Errors inside the walk show the same message as load errors and return
                        // null; the finally block still runs.
                        MessageBox.Show(Messages.Err_Parse_XML, Messages.Invalid_XML,
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return null;
                    }

                    //************************** **************************************
                    //**** Has to be at end  otherwise incomplete data will be moved and may generate an exception

                    //Finalize the metaDataVersions lists.
                    //meaning: moving Items to ItemGroups, moving ItemGroups to CaseReportForms, etc.
                    UpdateLists(ODM);
                    //************************** **************************************
                }//nodelist...
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // File and XML syntax errors end here with a message and null.
                MessageBox.Show(Messages.Err_Parse_XML, Messages.Invalid_XML,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return null;
            }
            finally
            {
                Environment.CurrentDirectory = originalPath;
            }
            // Reached only through the branch that called UpdateLists, so the returned model
            // already has its items tagged and its lists reordered.
            return ODM;
        }//parse
        /// <summary>
        /// Nothing calls this method. The string Remove result is discarded, so
        /// the OID is left unchanged.
        /// </summary>
        private void TrimIG_OIDs(bool OpenClinicaXML, MetaDataVersion mdv)
        {
            string formOID_noSE = "";
            int count = -1;
            if (OpenClinicaXML)
            {
                foreach (CaseReportForm CRF in mdv.CRF_Ele)
                {
                    formOID_noSE = CRF.FormOID_Attr.OIDref;
                    count = formOID_noSE.Length;

                    foreach (ItemGroup IG in CRF.ItemGroups_Ele)
                    {
                        if (IG.ItemGroupOID_Attr.OIDref.EndsWith(formOID_noSE))
                        {
                            IG.ItemGroupOID_Attr.OIDref.Remove(count);
                        }//foreach
                    }//foreach
                }//foreach
            }// if
        }

        /// <summary>
        /// Runs four passes per metadata version. None of them copies data, because the version
        /// lists hold the same objects as the child lists, but each Set call moves the matched
        /// entry to the end of its version list. With no studies it only shows Err_Update_odm, and
        /// parse then still returns the empty model.
        /// </summary>
        public void UpdateLists(OperationalDataModel ODM)
        {
            //************************** **************************************
            //**** Has to be at end  otherwise incomplete data will be moved and may generate an exception

            //Finalize the metaDataVersions lists.
            //meaning: moving Items to ItemGroups, moving ItemGroups to CaseReportForms, etc.

            if (ODM.StudyList_Ele.Count > 0)
            {
                foreach (Study stud in ODM.StudyList_Ele)
                {
                    //for every Study

                    foreach (MetaDataVersion mdv in stud.MetaDataVersions)
                    {
                        //for every MetadataVersion within study


                        foreach (ItemGroup ig in mdv.ItemGroups_Ele)
                        {
                            //for every ItemGroup within metadataversion
                            foreach (Item i in ig.Items_Ele)
                            {
                                //for every Item within metadataversion
                                i.ItemGroupOID = ig.ItemGroupOID_Attr.OIDref;
                                // Tags the item with its group's reference OID, then SetItem
                                // removes the first version entry sharing this ItemOID and appends
                                // this item. If group G1 lists B and G2 lists A, a version list
                                // [A, B] becomes [A, B] after B and [B, A] after A.
                                mdv.SetItem(i);
                            }//Items

                        }//itemGroup


                        foreach (ItemGroup igs in mdv.ItemGroups_Ele)
                        {
                            //for every ItemGroup within metadataversion
                            foreach (Item it in igs.Items_Ele)
                            {
                                //for every Item within metadataversion
                                foreach (Item itr in mdv.Items_Ele)
                                {
                                    // Finds the first version entry with this ItemOID and moves it
                                    // to the end. The break stops the inner foreach right after
                                    // its own list changed; otherwise the next step would throw
                                    // InvalidOperationException.
                                    if (it.OIDref_Attr.OIDref.Equals(itr.OIDref_Attr.OIDref))
                                    {
                                        mdv.SetItem(itr);
                                        break;
                                    }
                                }//foreach
                            }//foreach

                        }//ig


                        foreach (CaseReportForm crf in mdv.CRF_Ele)
                        {
                            //for every CaseReportForm within metadataversion

                            foreach (ItemGroup igroup in crf.ItemGroups_Ele)
                            {
                                foreach (ItemGroup md_igroup in mdv.ItemGroups_Ele)
                                {
                                    // Moves each referenced group to the end in the order the
                                    // forms reference them. For [G1, G2, G3], with a form
                                    // referencing G3 then G1, the list becomes [G1, G2, G3] and
                                    // then [G2, G3, G1].
                                    if (igroup.ItemGroupOID_Attr.OIDref.Equals(md_igroup.ItemGroupOID_Attr.OIDref))
                                    {
                                        mdv.SetIGroup(md_igroup);
                                        break;
                                    }
                                }
                                //ITEMS not associated at this step but at CRF level
                            }//ItemGroup

                        }//foreach


                        foreach (StudyEvent se in mdv.StudyEvents)
                        {
                            //for every studyEvent within metadataversion

                            foreach (CaseReportForm crf in se.CRF_Ele)
                            {
                                foreach (CaseReportForm md_crf in mdv.CRF_Ele)
                                {
                                    // Moves each form referenced by an event to the end of the
                                    // version's form list, in event order; the break guards the
                                    // modified enumeration as above.
                                    if (crf.FormOID_Attr.OIDref.Equals(md_crf.FormOID_Attr.OIDref))
                                    {
                                        mdv.SetCRF(md_crf);
                                        break;
                                    }
                                }
                                //ItemGroups not associated at this step but at FormDef lvl
                            }//CaseReportForm


                        }//foreach studyEvent

                    }//foreach MetadataVersion

                }//foreach Study

            }//ODM not empty

            else
            {
                // Shown when the model has no studies; the model is left unchanged.
                MessageBox.Show(Messages.Err_Update_odm, Messages.Invalid_XML,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }//if Count
            //************************** **************************************
        }//Complete parse

    }//class
}//namespace
