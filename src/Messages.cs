namespace TalroVel.MiForms.CDISC
{
    /// <summary>
    /// Message texts and the caption that the parser shows in its message boxes.
    /// </summary>
    public static class Messages
    {
        /// <summary>
        /// Tests expect this text as the caption of every box the parser shows, whether the file is
        /// unreadable or has no Study.
        /// </summary>
        public const string Invalid_XML = "Invalid CDISC ODM XML file";
        public const string Err_Parse_XML = "The ODM XML file could not be read or parsed.";
        public const string Null_FileOID = "The ODM element has no FileOID attribute.";
        public const string Null_FileType = "The ODM element has no FileType attribute.";
        public const string Null_ODM_Desc = "The ODM element has no Description attribute.";
        public const string Null_CreationDateTime = "The ODM element has no CreationDateTime attribute.";
        public const string Err_Update_odm = "The ODM file contains no Study, so there is nothing to update.";
    }//Messages
}//namespace
