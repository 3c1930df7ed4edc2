/*
 * Runs CDISC_XMLparser.parse end to end through ParseRunner, which closes each message box the
 * parser shows and records its caption. Every test can therefore check both the returned model and
 * which messages appeared. The sample study.xml next to the test binaries is read as it is, or
 * edited as text and written to a new temporary folder. The tests cover a full parse, files that
 * are refused, broken content, an ODM root with no Study, a Study with no MetaDataVersion and the
 * restoring of the working directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalroVel.MiForms.CDISC;
using Xunit;

namespace CDISC_DataPalette.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// The sample file is found through the assembly's base folder, not the current directory,
        /// because the parser changes the working directory while it runs.
        /// </summary>
        private static readonly string StudyFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "study.xml");

        [Fact]
        public void ParsesMetadataFileIntoLinkedModel()
        {
            List<string> captions = new List<string>();
            OperationalDataModel odm = ParseRunner.Parse(StudyFile, captions);

            // No message box is shown for a valid file.
            Assert.Empty(captions);
            Assert.Equal("ODM.DEMO.1", odm.FileOID.OID);
            Assert.Equal("Snapshot", odm.ODM_FileType.FileType_);
            Assert.Equal("Demo study metadata", odm.Description);
            Assert.Equal("2026-01-15T09:30:00", odm.CreationDateTime.DateTime);
            Study study = Assert.Single(odm.StudyList_Ele);
            Assert.Equal("S.DEMO", study.OID.OID);
            MetaDataVersion mdv = Assert.Single(study.MetaDataVersions);
            Assert.Equal("MDV.1", mdv.OID_Attr.OID);
            Assert.Equal("Version 1", mdv.Name_Attr.Name);

            // Events keep the order in which they appear in the file, so index 1 below is
            // SE.VISIT.
            Assert.Equal(new[] { "SE.SCREEN", "SE.VISIT" }, mdv.StudyEvents.Select(se => se.OID_Attr.OID));
            StudyEvent visit = mdv.StudyEvents[1];
            Assert.Equal(2, visit.OrderNumber);
            Assert.Equal("No", visit.Mandatory_Attr.yesORno);
            Assert.Equal("Follow-up visit", visit.Name_Attr.Name);
            Assert.Equal("Unscheduled", visit.EventType_Attr.eventType);
            Assert.Equal("Yes", visit.Repeating_Attr.yesORno);
            Assert.Equal(1, mdv.StudyEvents[0].OrderNumber);

            // The form is reached through the first event's own form list, not through the
            // version's flat list.
            CaseReportForm demog = Assert.Single(mdv.StudyEvents[0].CRF_Ele);
            Assert.Equal("Demographics", demog.Name_Attr.Name);
            Assert.Equal("Yes", demog.Mandatory_Attr.yesORno);
            ItemGroup group = Assert.Single(demog.ItemGroups_Ele);
            Assert.Equal("Subject", group.Name_Attr.Name);
            Assert.Equal(new[] { "I.BIRTHDATE", "I.SEX" }, group.Items_Ele.Select(i => i.OID_Attr.OID));
            Item sex = group.Items_Ele[1];
            Assert.Equal(2, sex.OrderNumber);
            Assert.Equal("Sex", sex.Name_Attr.Name);
            Assert.Equal("text", sex.DataType_Attr.Data_Type);
            Assert.Equal("No", sex.Mandatory_Attr.yesORno);
            // Each item carries the OID of the group it sits in, here IG.DEMOG for the
            // demographics items and IG.VS for weight.
            Assert.Equal("IG.DEMOG", sex.ItemGroupOID);
            Item weight = mdv.StudyEvents[1].CRF_Ele[0].ItemGroups_Ele[0].Items_Ele[0];
            Assert.Equal("float", weight.DataType_Attr.Data_Type);
            Assert.Equal("IG.VS", weight.ItemGroupOID);

            // The version also keeps flat lists of every form, group and item, with 2, 2 and 3
            // entries for the sample file, and the item reached through the tree is found in the
            // flat list.
            Assert.Equal(2, mdv.CRF_Ele.Count);
            Assert.Equal(2, mdv.ItemGroups_Ele.Count);
            Assert.Equal(3, mdv.Items_Ele.Count);
            Assert.Contains(sex, mdv.Items_Ele);
            //the file is closed after parse
            File.Open(StudyFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

            //Description and OrderNumber are optional
            string optional = File.ReadAllText(StudyFile).Replace(" Description=\"Demo study metadata\"", "")
                .Replace(" OrderNumber=\"2\"", "");
            // ParseRunner.Write puts the edited text in a fresh folder, so the sample file itself
            // stays unchanged.
            odm = ParseRunner.Parse(ParseRunner.Write(optional), captions);
            Assert.Empty(captions);
            // An absent Description reads as an empty string, not null.
            Assert.Equal("", odm.Description);
            mdv = odm.StudyList_Ele[0].MetaDataVersions[0];
            // An absent OrderNumber reads as 0.
            Assert.Equal(0, mdv.StudyEvents[1].OrderNumber);
            // The text replace removed every OrderNumber equal to 2, so I.SEX lost its number
            // along with SE.VISIT and also reads 0.
            Assert.Equal(0, mdv.StudyEvents[0].CRF_Ele[0].ItemGroups_Ele[0].Items_Ele[1].OrderNumber);
        }

        [Fact]
        public void RefusesWhatIsNotAnOdmFile()
        {
            List<string> captions = new List<string>();
            // A well-formed file whose root is not ODM gives null without any message.
            Assert.Null(ParseRunner.Parse(ParseRunner.Write("<Study OID=\"S.1\"/>"), captions));
            Assert.Empty(captions);

            //unreadable files are refused with a message
            string[] paths =
            {
                ParseRunner.Write("<ODM FileOID=\"F.1\""),
                Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "missing.xml")
            };
            // A truncated root element and a path in a folder that does not exist are each refused
            // with one Invalid_XML caption.
            foreach (string path in paths)
            {
                captions.Clear();
                Assert.Null(ParseRunner.Parse(path, captions));
                Assert.Equal(new[] { Messages.Invalid_XML }, captions);
            }
        }

        [Fact]
        public void BrokenStudyContentShowsParseErrorAndReturnsNull()
        {
            // The XML stays well formed, but the item's OrderNumber is no longer a number.
            string broken = File.ReadAllText(StudyFile).Replace(
                "ItemOID=\"I.SEX\" OrderNumber=\"2\"", "ItemOID=\"I.SEX\" OrderNumber=\"first\"");
            List<string> captions = new List<string>();

            Assert.Null(ParseRunner.Parse(ParseRunner.Write(broken), captions));
            // Bad content inside a Study also gives null, with the same single caption as an
            // unreadable file.
            Assert.Equal(new[] { Messages.Invalid_XML }, captions);
        }

        [Fact]
        public void OdmWithoutStudyShowsMessageAndReturnsEmptyModel()
        {
            List<string> captions = new List<string>();
            // The ODM root has every required attribute but no Study inside it.
            OperationalDataModel odm = ParseRunner.Parse(ParseRunner.Write(ParseRunner.Odm("")), captions);

            // Unlike a refused file, this case returns a model, whose study list is empty, while
            // the Invalid_XML caption is still shown.
            Assert.NotNull(odm);
            Assert.Empty(odm.StudyList_Ele);
            Assert.Equal(new[] { Messages.Invalid_XML }, captions);
        }

        [Fact]
        public void FirstStudyWithoutMetaDataVersionStillParses()
        {
            // The first Study is empty and the second one has a MetaDataVersion.
            string xml = ParseRunner.Odm("<Study OID=\"S.A\"/><Study OID=\"S.B\"><MetaDataVersion OID=\"M.1\" Name=\"n\"/></Study>");
            List<string> captions = new List<string>();
            OperationalDataModel odm = ParseRunner.Parse(ParseRunner.Write(xml), captions);

            Assert.Empty(captions);
            // Both studies are kept in file order, and the empty one does not stop the parse or
            // show a message.
            Assert.Equal(new[] { "S.A", "S.B" }, odm.StudyList_Ele.Select(s => s.OID.OID));
            Assert.Empty(odm.StudyList_Ele[0].MetaDataVersions);
        }

        [Fact]
        public void ParseRestoresWorkingDirectoryOnEveryPath()
        {
            // The working directory is read first so that it can be compared after a successful
            // parse and after a failed one.
            string before = Environment.CurrentDirectory;
            List<string> captions = new List<string>();

            Assert.NotNull(ParseRunner.Parse(ParseRunner.Write(ParseRunner.Odm("<Study OID=\"S.1\"/>")), captions));
            Assert.Equal(before, Environment.CurrentDirectory);
            // A file that cannot be parsed must leave the working directory as it found it, just
            // as a successful parse does.
            Assert.Null(ParseRunner.Parse(ParseRunner.Write("<ODM"), captions));
            Assert.Equal(before, Environment.CurrentDirectory);
        }
    }
}
