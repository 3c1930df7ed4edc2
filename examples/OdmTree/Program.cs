/*
 * Reads the path of one ODM metadata file from the command line, hands it to CDISC_XMLparser.parse
 * and prints the returned model as a tree on standard output. Each level is indented two spaces
 * deeper than its parent: Study, MetaDataVersion, StudyEvent, form, ItemGroup, Item. The walk
 * follows the lists nested inside each parent, so forms are printed under the events that hold
 * them. The exit code is 2 for a wrong argument count, 1 when the parser returns null and 0 after
 * the tree is printed.
 */
using System;
using System.IO;
using CDISC_DataPalette;

namespace OdmTree
{
    /// <summary>
    /// Prints the model that CDISC_XMLparser reads from an ODM metadata file as an indented tree.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Any count other than exactly one path, whether none or several, prints the usage
            // line and stops.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: OdmTree <ODM metadata file>");
                return 2;
            }
            // The argument is turned into an absolute path here, so a relative name is resolved
            // against the current directory as it was at start-up.
            OperationalDataModel odm = new CDISC_XMLparser().parse(Path.GetFullPath(args[0]));
            // A null model means the parser refused the file, and nothing of the tree is printed.
            if (odm == null)
            {
                Console.Error.WriteLine("refused: " + args[0] + " is not a readable ODM metadata file");
                return 1;
            }

            // A missing Description attribute reads as an empty string, so the quotes then print
            // with nothing between them.
            Console.WriteLine("ODM {0} type={1} created={2} \"{3}\"", odm.FileOID.OID, odm.ODM_FileType.FileType_,
                odm.CreationDateTime.DateTime, odm.Description);
            foreach (Study study in odm.StudyList_Ele)
            {
                Console.WriteLine("  Study {0}", study.OID.OID);
                foreach (MetaDataVersion mdv in study.MetaDataVersions)
                {
                    Console.WriteLine("    MetaDataVersion {0} \"{1}\"", mdv.OID_Attr.OID, mdv.Name_Attr.Name);
                    foreach (StudyEvent se in mdv.StudyEvents)
                    {
                        // The event line starts with its OrderNumber, which reads as 0 when the
                        // file gives none, and then shows the event's OID reference.
                        Console.WriteLine("      Event {0}. {1} \"{2}\" type={3} repeating={4} mandatory={5}", se.OrderNumber,
                            se.StudyEventOID_Attr.OIDref, se.Name_Attr.Name, se.EventType_Attr.eventType,
                            se.Repeating_Attr.yesORno, se.Mandatory_Attr.yesORno);
                        foreach (CaseReportForm crf in se.CRF_Ele)
                        {
                            Console.WriteLine("        Form {0} \"{1}\" repeating={2} mandatory={3}", crf.FormOID_Attr.OIDref,
                                crf.Name_Attr.Name, crf.Repeating_Attr.yesORno, crf.Mandatory_Attr.yesORno);
                            foreach (ItemGroup ig in crf.ItemGroups_Ele)
                            {
                                Console.WriteLine("          ItemGroup {0} \"{1}\" repeating={2} mandatory={3}", ig.ItemGroupOID_Attr.OIDref,
                                    ig.Name_Attr.Name, ig.Repeating_Attr.yesORno, ig.Mandatory_Attr.yesORno);
                                foreach (Item item in ig.Items_Ele)
                                {
                                    // The group= field prints the OID that was stamped onto the
                                    // item, so it should match the OID on the enclosing ItemGroup
                                    // line.
                                    Console.WriteLine("            Item {0}. {1} \"{2}\" {3} mandatory={4} group={5}", item.OrderNumber,
                                        item.OIDref_Attr.OIDref, item.Name_Attr.Name, item.DataType_Attr.Data_Type,
                                        item.Mandatory_Attr.yesORno, item.ItemGroupOID);
                                }
                            }
                        }
                    }
                }
            }
            // Zero is returned even when the model holds no Study and the tree has only its ODM
            // line.
            return 0;
        }
    }
}
