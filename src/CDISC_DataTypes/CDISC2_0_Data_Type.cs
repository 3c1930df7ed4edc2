/*
 * Wraps each ODM attribute value in a small class whose property checks what it stores. The oid,
 * oidref and name wrappers ignore null or empty assignments and report a fixed marker string while
 * unset. YesOrNo, EventType, DataType and FileType accept only their listed spellings and store
 * the word Error for anything else, which their getters then return as null. The text and datetime
 * wrappers store any string unchecked.
 */
using System;

namespace CDISC_DataPalette.CDISC_DataTypes
{
    public class oid //attribute type
    {      
        private string _OID;

        public string OID
        {
            get
            {
                // A null or empty stored value reads as a marker string, so the OID lookups always
                // get a non-null string to compare.
                if (!string.IsNullOrEmpty(_OID))
                    return _OID;
                else
                    return "ErrorWithOIDLength";
            }
            set
            {
                // Assigning null or empty is ignored and keeps the earlier value; on a new
                // instance the getter then keeps returning the marker.
                if (!string.IsNullOrEmpty(value))
                    _OID = value;
            }
        }
    }

    public class oidref //attribute type
    {        
        private string _OIDref;

        public string OIDref
        {
            get
            {
                if (!string.IsNullOrEmpty(_OIDref))
                    return _OIDref;
                else
                    return "ErrorWithOIDrefLength";
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    _OIDref = value;
            }
        }
    }

    public class name //Name attribute type
    {
        private string _Name;

        public string Name
        {
            get
            {
                // Follows the same rule as oid and returns the same marker text as oid does.
                if (!string.IsNullOrEmpty(_Name))
                    return _Name;
                else
                    return "ErrorWithOIDLength";
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    _Name = value;
            }
        }
    }

    public class YesOrNo //YesOrNo attribute type
    {
        private string _yesORno;

        public string yesORno
        {
            get
            {
                // Any stored value other than the two words, including the Error marker written by
                // the setter, reads as null.
                if (_yesORno.Equals("Yes") || _yesORno.Equals("No"))
                    return _yesORno;
                else
                    return null;
            }
            set
            {
                // Matching is exact and case-sensitive, so "yes" or "YES" is stored as Error and
                // later reads as null.
                if (value.Equals("Yes") || value.Equals("No"))
                {
                    _yesORno = value;
                }
                else
                {
                    _yesORno = "Error";
                }
            }
        }

    }

    public class text//text string Required Element type
    {
        private string _textString;

        public string textString
        {
            get
            {
                return _textString;
            }
            set
            {
                _textString = value;
            }
        }

    }

    public class EventType //EventType enumerated type
    {
        private string _eventType;

        public string eventType
        {
            get
            {
                // Accepts three exact spellings; anything else was stored as Error and reads as
                // null.
                if (_eventType.Equals("Scheduled") || _eventType.Equals("Unscheduled") || _eventType.Equals("Common"))
                    return _eventType;
                else
                    return null;
            }
            set
            {
                if (value.Equals("Scheduled") || value.Equals("Unscheduled") || value.Equals("Common"))
                {
                    _eventType = value;
                }
                else
                {
                    _eventType = "Error";
                }
            }
        }
    }

    public class DataType //datatype enumerated type
    {
        private string _DataType;

        public string Data_Type
        {
            get
            {
                // Only the six lowercase names pass. For example, "Integer" fails the exact match,
                // is stored as Error by the setter and reads back here as null.
                if (_DataType.Equals("integer") ||
                    _DataType.Equals("float") ||
                    _DataType.Equals("date") ||
                    _DataType.Equals("datetime") ||
                    _DataType.Equals("time") ||
                    _DataType.Equals("text"))
                    return _DataType;
                else
                    return null;
            }
            set
            {
                if (value.Equals("integer") ||
                    value.Equals("float") ||
                    value.Equals("date") ||
                    value.Equals("datetime") ||
                    value.Equals("time") ||
                    value.Equals("text"))
                {
                    _DataType = value;
                }
                else
                {
                    _DataType = "Error";
                }
            }
        }
    }

    public class FileType //FileType enumerated type
    {
        private string _FileType;

        public string FileType_
        {
            get
            {
                // Only Snapshot and Transactional pass; anything else reads as null.
                if (_FileType.Equals("Snapshot") || _FileType.Equals("Transactional"))
                    return _FileType;
                else
                    return null;
            }
            set
            {
                if (value.Equals("Snapshot") || value.Equals("Transactional"))
                {
                    _FileType = value;
                }
                else
                {
                    _FileType = "Error";
                }
            }
        }
    }

    public class datetime // datetime type
    {
        private string _DateTime;

        public string DateTime
        {
            get
            {
                // No format check is made, so any string, including null, is stored and returned
                // as is.
                return _DateTime;
            }
            set
            {
                _DateTime = value;
            }
        }
    }
}
