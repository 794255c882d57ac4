/*
 * Builds the list of OID tree nodes for one MIB file. The constructor first seeds the fixed
 * iso.org.dod.internet.private.enterprises chain. It then reads every line and hands the shrinking
 * list to MibDefinition.FromLines until the list is empty. Each parsed node is added in file
 * order, so later nodes can find earlier ones as parents. ResolveParents then links forward
 * references, and GetOid looks a node up by name.
 */
using System.Collections.Generic;
using System.IO;

namespace VelleLia.Common.Communication.Snmp.Mib
{
    public class MibParser
    {
        public MibParser(string path)
        {
            this.MibDefinitions = new List<MibDefinition>();
            // Seeding must come before parsing, because FromLines matches parent names only
            // against nodes already in the list.
            this.SetupMibRoot();
            // A missing file throws FileNotFoundException, so the constructor never completes
            // without a parsed file.
            if (File.Exists(path))
            {
                m_mibFile = new FileInfo(path);
                ParseFile();
            }
            else
                throw new FileNotFoundException(string.Format("Failed to find {0}.", path));
        }

        private void SetupMibRoot()
        {
            //setup the internet branch of the oid tree
            MibDefinition iso = new MibDefinition("iso", 1);
            MibDefinition org = new MibDefinition("org", 3, iso);
            MibDefinition dod = new MibDefinition("dod", 6, org);
            MibDefinition internet = new MibDefinition("internet", 1, dod);
            MibDefinition _private = new MibDefinition("private", 4, internet);
            MibDefinition enterprise = new MibDefinition("enterprises", 1, _private);
            this.MibDefinitions.Add(iso);
            this.MibDefinitions.Add(org);
            this.MibDefinitions.Add(dod);
            this.MibDefinitions.Add(internet);
            this.MibDefinitions.Add(_private);
            this.MibDefinitions.Add(enterprise);
        }

        FileInfo m_mibFile = null;
       
        private void ParseFile()
        {
            List<string> lines = new List<string>(File.ReadAllLines(m_mibFile.FullName));
              
            // The loop ends because each FromLines call removes at least one line. A null result
            // means only non-definition lines were left.
            while (lines.Count > 0)
            {
                MibDefinition current = MibDefinition.FromLines(lines, this.MibDefinitions);
                if (current != null)
                    this.MibDefinitions.Add(current);
            }

            MibDefinition.ResolveParents(this.MibDefinitions);
        }

        public List<MibDefinition> MibDefinitions
        {
            get;
            private set;
        }

        /// <summary>
        /// A linear, case-sensitive search by name that returns the first match's dotted OID, or an
        /// empty string when no node has that name.
        /// </summary>
        public string GetOid(string name)
        {
            foreach (MibDefinition d in this.MibDefinitions)
            {
                if (string.Compare(d.Name, name) == 0)
                {
                    return d.Signal;
                }
            }
            return string.Empty;
        }
    }
}
