using System;
using System.Linq;
using System.Text;
    
namespace Autodesk.Electrical
{
    /// <summary>
    /// The NameParser class recognizes different forms of names for database tables and 
    /// strips information out of those names. This information includes the name, as
    /// well as the standard. Certain table types have associated material and wirestandard
    /// information that the parser can also harvest
    /// </summary>
    public class NameParser
    {

        /// <summary>
        /// Accepted table naming types
        /// </summary>
        public enum TableType
        {
            NONE, NAME_DESC ,NAME_MTR_WSTD_STD ,NAME_STD,MOTOR_I_SFX_STD
        }

        /// <summary>
        /// create an empty NameParser object
        /// </summary>
        public NameParser() 
        {
        }

        /// <summary>
        /// creates a NameParser object and immediatly set the FullName field
        /// </summary>
        /// <param name="tableName">name of the table to set FullName</param>
        public NameParser(string tableName) 
        {
            // Parsing does not happen here; call startParse before reading the other properties.
            this.fullname = tableName;
        }

        /// <summary>
        /// variables that stores the fullname of the name
        /// </summary>
        private string fullname;

        /// <summary>
        /// set/get fullname
        /// if the name of the tableName is already set, this will reset
        /// </summary>
        public string FullName
        {
            get { return fullname; }
            // Clears the earlier parse results first, so none of them carry over to the new name.
            // namingType is not cleared and keeps its old value until startParse runs again.
            set { reset(); this.fullname = value; }
        }

        /// <summary>
        /// reset all fields
        /// </summary>
        public void reset()
        {
            fullname = null;
            name = null;
            material = null;
            wirestandard = null;
            standard = null;
        }

        /// <summary>
        /// variable to store name of table
        /// </summary>
        private string name;
        
        /// <summary>
        /// return name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// variable to store naming convention
        /// </summary>
        private TableType namingType;

            /// <summary>
            /// return naming convention
            /// </summary>
        public TableType NamingType
        {
            get
            {
                return namingType;
            }
        }
        
        /// <summary>
        /// variable to store material
        /// </summary>
        private string material;

        /// <summary>
        /// return material
        /// </summary>
        public string Material
        {
            get
            {
                return material;
            }
        }

        /// <summary>
        /// variable to store wirestandard
        /// </summary>
        private string wirestandard;

        /// <summary>
        /// return wirestandard
        /// </summary>
        public string WireStandard
        {
            get
            {
                return wirestandard;
            }
        }

        /// <summary>
        /// variable to store standard
        /// </summary>
        private string standard;

        /// <summary>
        /// return standard
        /// </summary>
        public string Standard
        {
            get
            {
                return standard;
            }
        }

        /// <summary>
        /// start the parsing. This fills out all the private fields and stores the information
        /// Parsing is based off the type of table encountered
        /// </summary>
        public void startParse()
        {
            // With no name set, every field keeps its current value.
            if (fullname == null)
                return;

            // getNamingType upper-cases the name, but the part comparisons below are
            // case-sensitive. A name whose markers are not upper case runs past the last part and
            // ends in the catch as NONE.
            this.namingType = getNamingType(this.fullname);

            this.name = "";

            string[] names = fullname.Split('_');

            int position = 0;

            try
            {
                switch (namingType)
                {
                    case TableType.NONE:
                        name = fullname;
                        standard = AeDBEditor.RM.GetString("IDS_DEFAULTTABLE");
                        break;

                    case TableType.NAME_DESC:
                        // Leading parts that contain the localized copy marker are skipped before
                        // matching starts.
                        while (names[position].Contains(AeDBEditor.RM.GetString("IDS_COPY")))
                            position = position + 1;
                        // Slides a two-part window until it reads XL&R_DESC. Example:
                        // "XL&R_DESC_A" matches at part 0, position moves to 2, and the standard
                        // is "A".
                        do
                        {
                            name = "";
                            name = names[position++];
                            name = name + "_" + names[position];
                        } while (!name.Equals("XL&R_DESC"));
                        position++;

                        standard = determineStandard(position, names);
                        break;

                    case TableType.NAME_MTR_WSTD_STD:
                        while (names[position].Contains(AeDBEditor.RM.GetString("IDS_COPY")))
                            position = position + 1;
                        // Example: "AMP_A_B_C_D" matches AMP at part 0. Material is A,
                        // wirestandard is B and the standard is "C_D".
                        do
                        {
                            name = "";
                            name = names[position++];
                        } while (!(name.Equals("AMP") ||
                            name.Equals("AMPG") ||
                            name.Equals("XL&R") ||
                            name.Equals("INSUL")));

                        // Only this branch sets material and wirestandard. Other types leave them
                        // as they were, which is null after a FullName set.
                        material = names[position++];
                        wirestandard = names[position++];

                        standard = determineStandard(position, names);
                        break;

                    case TableType.MOTOR_I_SFX_STD:
                        while (names[position].Contains(AeDBEditor.RM.GetString("IDS_COPY")))
                            position = position + 1;
                        // Slides a three-part window. Example: "MOTOR_I_CALC_A" matches with
                        // position at 1, and the +2 below moves past CALC to "A".
                        do
                        {
                            name = "";
                            name = name + names[position++];
                            name = name + "_" + names[position];
                            name = name + "_" + names[position + 1];
                        } while (!(name.Equals("MOTOR_I_CALC") ||
                                    name.Equals("MOTOR_I_DESC") ||
                                    name.Equals("MOTOR_I_MAP")));
                        position = position + 2;

                        standard = determineStandard(position, names);
                        break;

                    case TableType.NAME_STD:
                        while (names[position].Contains(AeDBEditor.RM.GetString("IDS_COPY")))
                            position = position + 1;
                        // Example: "FEED_A" gives the name FEED and the standard "A".
                        do
                        {
                            name = "";
                            name = names[position++];
                        } while (!(name.Equals("FILL") ||
                                name.Equals("OPT") ||
                                name.Equals("MOTOR") ||
                                name.Equals("FEED")));

                        standard = determineStandard(position, names);

                        break;
                }

            }
            catch (IndexOutOfRangeException)
            {
                // Any window or field read past the last part lands here, and the whole name is
                // then treated as NONE.
                name = fullname;
                standard = AeDBEditor.RM.GetString("IDS_DEFAULTTABLE");
                namingType = TableType.NONE;
            }
        }

        /// <summary>
        /// internal function that strings the rest of the table name together to
        /// create the standard name.
        /// </summary>
        private string determineStandard(int i, string[] fullNameParts)
        {
            int total = fullNameParts.Length;

            string value = "";
            // Example: with parts [FEED, A, B], i = 1 gives "A_B", and i = 2 gives "B". An i past
            // the end gives the default table text.
            if (i > total - 1)
            {
                value = AeDBEditor.RM.GetString("IDS_DEFAULTTABLE");
            }
            else if (i == total - 1)
            {
                value = fullNameParts[i];
            }
            else if (i < total - 1)
            {
                value = "";
                for (int n = i; n < total; n++)
                {
                    if (n != i)
                    {
                        value = value + "_";
                    }
                    value = value + fullNameParts[n];
                }
            }
            return value;
        }

        /// <summary>
        /// returns the naming convention for the specified table name
        /// </summary>
        /// <param name="tableName">table name</param>
        /// <returns>used naming convention</returns>
        public static TableType getNamingType(string tableName)
        {
            TableType type = TableType.NONE;
            tableName = tableName.ToUpper();
 
            // These are substring tests, and the order of the branches decides the type. A name
            // containing AMP is never MOTOR_I_SFX_STD or NAME_STD, and XL&R_DESC overrides the AMP
            // family.
            if (tableName.Contains("AMP") ||
                tableName.Contains("INSUL") ||
                tableName.Contains("XL&R") ||
                 tableName.Contains("AMPG"))
            {
                type = TableType.NAME_MTR_WSTD_STD;

                //other case
                if (tableName.Contains("XL&R_DESC"))
                {
                    type = TableType.NAME_DESC;
                }
            }
            else if (tableName.Contains("MOTOR_I_CALC") ||
                    tableName.Contains("MOTOR_I_MAP") ||
                    tableName.Contains("MOTOR_I_DESC"))
            {
                type = TableType.MOTOR_I_SFX_STD;
            }
            else if (tableName.Contains("FILL") ||
                tableName.Contains("OPT") ||
                tableName.Contains("MOTOR") ||
                tableName.Contains("FEED"))
            {
                type = TableType.NAME_STD;
            }
            return type;
        }

        /// <summary>
        /// reutrns the group a table may fall under
        /// </summary>
        /// <param name="tableName">table name to use</param>
        /// <returns>returns the group of the table</returns>
        public static string getGroup(string tableName)
        {
            NameParser parse = new NameParser(tableName);
            parse.startParse();
            // The group is the upper-cased standard. A null name leaves Standard unset here.
            return parse.Standard.ToUpper();
        }
        
        /// <summary>
        /// return true if given two names, their respective groups do not match;
        /// false if group match
        /// </summary>
        /// <param name="first">first table</param>
        /// <param name="second">second table</param>
        /// <returns>true if groups are different</returns>
        public static bool isDifferentGroup(string first, string second)
        {
            string firstGroup = getGroup(first);
            string secondGroup = getGroup(second);

            // Names that yield no standard both get the default table text, so they count as the
            // same group.
            bool result = !firstGroup.Equals(secondGroup);
            
            return result;
        }
    
    }
}
