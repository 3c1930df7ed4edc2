/*
 * Tests the model classes directly, without reading any file. UpdateLists is run on a model built
 * in code. Each MetaDataVersion lookup is checked for replacing an entry under the same OID and
 * returning null for an unknown one. The enumerated value types keep only their allowed words, and
 * the identifier types show placeholders until a value is set. The small helpers Ref and Oid wrap
 * strings in identifier objects, and the generic drivers CheckSetAndGet and CheckAllowed repeat
 * the same checks for each type.
 */
using System;
using System.Collections.Generic;
using CDISC_DataPalette.CDISC_DataTypes;
using Xunit;

namespace CDISC_DataPalette.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Wraps a string in an oidref, the key type that the MetaDataVersion getters take.
        /// </summary>
        private static oidref Ref(string value)
        {
            oidref r = new oidref();
            r.OIDref = value;
            return r;
        }

        /// <summary>
        /// Wraps a string in an oid, the key type that the ItemGroup and CaseReportForm getters
        /// take.
        /// </summary>
        private static oid Oid(string value)
        {
            oid o = new oid();
            o.OID = value;
            return o;
        }

        //two entries are set, the first is replaced by a new one under the same OID
        private static void CheckSetAndGet<T>(Func<string, T> make, Action<T> set, Func<string, T> get, List<T> list) where T : class
        {
            // newA carries the same OID as a but is a separate object, so the Same checks tell the
            // replacement apart from the original.
            T a = make("A"), b = make("B"), newA = make("A");
            set(a);
            set(b);
            Assert.Same(a, get("A"));
            set(newA);
            // After setting A, B and then the new A, the list reads b, newA. Setting an existing
            // OID therefore drops the old entry and appends the new one, instead of replacing it
            // where it stood.
            Assert.Equal(new[] { b, newA }, list);
            Assert.Same(newA, get("A"));
            // An OID that was never set gives null, not an exception.
            Assert.Null(get("X"));
        }

        [Fact]
        public void UpdateListsStampsItemsOfCallersModel()
        {
            // The item is placed both inside the group and in the version's own Items_Ele list,
            // which is the shape in which the parser's tests see a parsed model.
            OperationalDataModel odm = new OperationalDataModel();
            Study study = new Study();
            MetaDataVersion mdv = new MetaDataVersion();
            ItemGroup group = new ItemGroup();
            Item item = new Item();
            group.ItemGroupOID_Attr.OIDref = "IG.1";
            item.OIDref_Attr.OIDref = "I.1";
            group.Items_Ele.Add(item);
            mdv.ItemGroups_Ele.Add(group);
            mdv.Items_Ele.Add(item);
            study.MetaDataVersions.Add(mdv);
            odm.StudyList_Ele.Add(study);

            // UpdateLists works on the model it is given, so the asserts read the same objects
            // that were built above.
            new CDISC_XMLparser().UpdateLists(odm);

            // The owning group's OID reference is copied onto the item.
            Assert.Equal("IG.1", item.ItemGroupOID);
            // The version's item list still holds the one item once, so the update adds no
            // duplicate.
            Assert.Equal(new[] { item }, mdv.Items_Ele);
        }

        [Fact]
        public void MetaDataVersionFindsAndReplacesByOidRef()
        {
            MetaDataVersion mdv = new MetaDataVersion();
            // Each factory sets only the OID reference, which is the key that both the
            // MetaDataVersion Set and Get methods compare.
            CheckSetAndGet(o => { StudyEvent se = new StudyEvent(); se.StudyEventOID_Attr.OIDref = o; return se; },
                mdv.SetSE, o => mdv.GetSE(Ref(o)), mdv.StudyEvents);
            CheckSetAndGet(o => { CaseReportForm crf = new CaseReportForm(); crf.FormOID_Attr.OIDref = o; return crf; },
                mdv.SetCRF, o => mdv.GetCRF(Ref(o)), mdv.CRF_Ele);
            CheckSetAndGet(o => { ItemGroup ig = new ItemGroup(); ig.ItemGroupOID_Attr.OIDref = o; return ig; },
                mdv.SetIGroup, o => mdv.GetIGroup(Ref(o)), mdv.ItemGroups_Ele);
            CheckSetAndGet(o => { Item i = new Item(); i.OIDref_Attr.OIDref = o; return i; },
                mdv.SetItem, o => mdv.GetItem(Ref(o)), mdv.Items_Ele);
        }

        [Fact]
        public void FormAndGroupFindByOidString()
        {
            ItemGroup group = new ItemGroup();
            // Both OID and OID reference get the same value, so the check holds whichever of the
            // two fields SetItem and GetItem compare.
            CheckSetAndGet(o => { Item i = new Item(); i.OID_Attr.OID = o; i.OIDref_Attr.OIDref = o; return i; },
                group.SetItem, o => group.GetItem(Oid(o)), group.Items_Ele);

            CaseReportForm form = new CaseReportForm();
            // The group is added straight to the form's list, and the lookup then matches on the
            // group's OID string.
            group.OID_Attr.OID = "IG.1";
            form.ItemGroups_Ele.Add(group);
            Assert.Same(group, form.GetIGroup(Oid("IG.1")));
            Assert.Null(form.GetIGroup(Oid("IG.2")));
        }

        //every allowed value reads back; any other value reads as null
        private static void CheckAllowed(Action<string> set, Func<string> get, string other, params string[] allowed)
        {
            // Each allowed word must read back unchanged after it is set.
            foreach (string value in allowed)
            {
                set(value);
                Assert.Equal(value, get());
            }
            set(other);
            // A word outside the list leaves the getter returning null. For YesOrNo the rejected
            // word is lowercase yes, so the match is case-sensitive.
            Assert.Null(get());
        }

        [Fact]
        public void EnumeratedTypesKeepOnlyAllowedValues()
        {
            YesOrNo yesNo = new YesOrNo();
            CheckAllowed(v => yesNo.yesORno = v, () => yesNo.yesORno, "yes", "Yes", "No");
            EventType eventType = new EventType();
            CheckAllowed(v => eventType.eventType = v, () => eventType.eventType, "Other", "Scheduled", "Unscheduled", "Common");
            DataType dataType = new DataType();
            // Only the listed words are kept, so string is rejected while text is accepted.
            CheckAllowed(v => dataType.Data_Type = v, () => dataType.Data_Type, "string", "integer", "float", "date", "datetime", "time", "text");
            FileType fileType = new FileType();
            CheckAllowed(v => fileType.FileType_ = v, () => fileType.FileType_, "Full", "Snapshot", "Transactional");
        }

        [Fact]
        public void IdentifiersIgnoreEmptyValuesAndReadPlaceholderWhenUnset()
        {
            oid id = new oid();
            oidref reference = new oidref();
            name label = new name();
            // An unset identifier reads as a placeholder text rather than null, and name uses the
            // same placeholder as oid.
            Assert.Equal("ErrorWithOIDLength", id.OID);
            Assert.Equal("ErrorWithOIDrefLength", reference.OIDref);
            Assert.Equal("ErrorWithOIDLength", label.Name);

            id.OID = "A";
            // Setting an empty string or null is ignored, so each field keeps the value set just
            // before.
            id.OID = "";
            reference.OIDref = "B";
            reference.OIDref = null;
            label.Name = "C";
            label.Name = "";
            Assert.Equal("A", id.OID);
            Assert.Equal("B", reference.OIDref);
            Assert.Equal("C", label.Name);
        }
    }
}
