/*
 * Models one node of an SNMP object-identifier tree and parses such nodes out of MIB source text.
 * FromLines consumes one definition from the front of a shared line list and records its name,
 * SYNTAX type, index and parent. If an earlier definition has the parent's name, FromLines links
 * it at once. Otherwise it keeps only the parent's name, and ResolveParents links the node after
 * the whole file has been read. Setting Parent also sets that parent's Child, and Signal walks the
 * Parent links upward to build the dotted OID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelleLia.Common.Configuration.Signals;

namespace VelleLia.Common.Communication.Snmp.Mib
{
    public class MibDefinition
    {
        static private string Imports = "IMPORTS";
        static private string ObjectType = "OBJECT-TYPE";
        static private string ObjectIdentity = "OBJECT-IDENTITY";
        static private string ModuleIdentity = "MODULE-IDENTITY";
        static private string ObjectIdentifier = "OBJECT IDENTIFIER";
        static private string Syntax = "SYNTAX";
        static private string MaxAccess = "MAX-ACCESS";
        static private string EndOfDefinition = ":=";

        private MibDefinition m_parent;
        public MibDefinition()
        {

        }
        public MibDefinition(string nodeName, int index)
        {
            this.Name = nodeName;
            this.Index = index;
        }
        public MibDefinition(string nodeName, int index, MibDefinition parent)
            : this(nodeName, index)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Removes lines from the front of the caller's list as it reads, so repeated calls walk
        /// through a file. It returns null only when the list runs out before a definition header
        /// is found.
        /// </summary>
        static public MibDefinition FromLines(List<string> lines, List<MibDefinition> previousDefinitions)
        {
            MibDefinition result = new MibDefinition();
            bool inImportsBlock = false;
            // Skips lines until one holds a definition keyword. It keeps skipping through the
            // IMPORTS block, whose lines also list keywords such as OBJECT-TYPE; that block ends
            // at the first line holding a semicolon.
            while (!IsMibDefinition(lines[0]) || inImportsBlock || lines[0].Contains(Imports))
            {

                if (lines[0].Contains(Imports))
                    inImportsBlock = true;
                if (inImportsBlock && lines[0].Contains(";"))
                    inImportsBlock = false;
                lines.RemoveAt(0);

                if (lines.Count == 0)
                    return null;
            }
            // The name is the text before the first space, so the header must start at column
            // zero; for example, "sysName OBJECT-TYPE" gives "sysName".
            result.Name = lines[0].Split(' ')[0];
            while (!lines[0].Contains(Syntax) && !lines[0].Contains(EndOfDefinition))
            {
                //ditch lines until next relevalent lines
                lines.RemoveAt(0);
            }
            string syntaxString = string.Empty;
            // Joins the SYNTAX line and any continuation lines up to MAX-ACCESS. A definition
            // without SYNTAX reaches the ":=" line at once, which leaves the string empty and
            // SnmpType null.
            while (!lines[0].Contains(MaxAccess) && !lines[0].Contains(EndOfDefinition))
            {
                syntaxString += ' ' + lines[0];
                lines.RemoveAt(0);
            }
            syntaxString = syntaxString.Trim();
            if (!string.IsNullOrEmpty(syntaxString))
                result.SnmpType = SnmpTypeFactory.GetSnmpType(syntaxString);
            while (!lines[0].Contains(EndOfDefinition))
            {
                //ditch lines until next relevalent lines
                lines.RemoveAt(0);
            }
            //get the oid line
            int begin = lines[0].IndexOf('{');
            int end = lines[0].IndexOf('}');
            string oidDataString = lines[0].Substring(begin + 1, end - begin - 1).Trim();
            // The oid line is consumed too, since in a one-line OBJECT IDENTIFIER assignment it is
            // also the header line.
            lines.RemoveAt(0);
            string[] oidData = oidDataString.Split(' ');
            result.Index = int.Parse(oidData[1]);
            // The comparison is case-sensitive. There is no break, so if several earlier
            // definitions share the name, the last one in the list becomes the parent.
            foreach (MibDefinition d in previousDefinitions)
            {
                if (string.Compare(d.Name, oidData[0], false) == 0)
                    result.Parent = d;
            }
            // A parent defined later in the file is not in the list yet, so its name is kept for
            // ResolveParents.
            if (result.Parent == null)
            {
                result.ParentNodeName = oidData[0];
            }
            return result;
        }

        static private bool IsMibDefinition(string line)
        {
            return line.Contains(ObjectType) || line.Contains(ObjectIdentity) || line.Contains(ModuleIdentity) || line.Contains(ObjectIdentifier);
        }
        public MibDefinition Parent
        {
            get
            {
                return this.m_parent;
            }
            // Assigning a parent also points the parent's Child back to this node. A parent with
            // several children therefore keeps only the child linked last.
            private set
            {
                this.m_parent = value;
                value.Child = this;
            }
        }
        public string ParentNodeName
        {
            get;
            private set;
        }
        public MibDefinition Child
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Built recursively from the root. For example, the seeded chain iso 1, org 3, dod 6,
        /// internet 1, private 4, enterprises 1 gives "1.3.6.1.4.1" for enterprises. A node with
        /// index 1234 under enterprises gives "1.3.6.1.4.1.1234".
        /// </summary>
        public string Signal
        {
            get
            {
                if (this.Parent != null)
                    return string.Format("{0}.{1}", this.Parent.Signal, this.Index);
                else
                    return this.Index.ToString();
            }
        }
        
        public int Index
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }

        public ISignalDataType SnmpType
        {
            get;
            private set;
        }

        public override string ToString()
        {
            return Name + " [" + Signal + "]";
        }

        /// <summary>
        /// Second pass over all parsed nodes. Each node that still has no parent but has a recorded
        /// parent name is linked to the first node carrying that name. Nodes whose parent was set
        /// in FromLines, or that have no parent name such as the seeded root, are left alone.
        /// </summary>
        internal static void ResolveParents(List<MibDefinition> mibDefinitions)
        {
            List<string> result = new List<string>();
            foreach (MibDefinition d in mibDefinitions)
            {
                if ((d.Parent == null) && (!string.IsNullOrEmpty(d.ParentNodeName)))
                {
                    foreach (MibDefinition d2 in mibDefinitions)
                    {
                        if (string.Compare(d.ParentNodeName, d2.Name, false) == 0)
                        {
                            d.Parent = d2;
                            break;
                        }
                    }
                    // Unmatched names are collected rather than thrown one at a time, so a single
                    // exception lists every missing parent name.
                    if (d.Parent == null)
                        result.Add(d.ParentNodeName);
                }
            }
            if (result.Count > 0)
            {
                string message = "Missing nodes names in ADS.mib:";
                foreach (string s in result)
                {
                    message = message + " " + s;
                }
                throw new Exception(message);
            }
        }
    }
}
