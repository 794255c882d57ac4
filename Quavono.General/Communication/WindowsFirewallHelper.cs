/*
 * Reads Windows Firewall rules from the registry to tell whether a local port is open. PortIsOpen
 * opens the rules key under HKEY_LOCAL_MACHINE, parses each of its values with the nested
 * FirewallRule class and stops at the first active Allow rule whose port and protocol match.
 * WindowsFirewallInUse only checks that the same key can be opened. Both methods open the key
 * afresh on each call and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;

namespace Quavono.General.Communication
{
    public static class WindowsFirewallHelper
    {
        private static readonly string FIREWALL_RULES_KEY = @"SYSTEM\CurrentControlSet\services\SharedAccess\Parameters\FirewallPolicy\FirewallRules";

        /// <summary>
        /// Parses one rule string into typed properties. Any field the string lacks keeps its
        /// default, so Port is 0, IsActive false and Action Allow.
        /// </summary>
        class FirewallRule
        {
            public FirewallRule(string registryValue)
            {
                // A value such as "v2.10|Action=Allow|Active=TRUE|Protocol=6|LPort=80|Name=Web"
                // splits into fields; "v2.10" has no '=' and is skipped, and the rest become
                // key/value pairs.
                foreach (var field in registryValue.Split('|'))
                {
                    if (field.Contains("="))
                    {
                        var valuePair = field.Split('=');

                        // Only the text between the first and second '=' is kept as the value, and
                        // when a key repeats, the first occurrence wins.
                        if (!_values.ContainsKey(valuePair[0]))
                            _values.Add(valuePair[0], valuePair[1]);
                    }
                }

                if (_values.ContainsKey(NAME))
                    Name = _values[NAME];

                if (_values.ContainsKey(ACTIVE))
                    IsActive = Boolean.Parse(_values[ACTIVE]);

                if (_values.ContainsKey(ACTION))
                    Action = _values[ACTION] == ACTION_ALLOW ? RuleAction.Allow : RuleAction.Deny;

                if (_values.ContainsKey(PROTOCOL))
                {
                    try
                    {
                        // The number is cast directly to the enum: 6 gives TCP, 17 gives UDP, and
                        // any other number is kept as is and equals neither member.
                        Protocol = (RuleProtocol)int.Parse(_values[PROTOCOL]);
                    }
                    catch (InvalidCastException)
                    {
                        Debug.WriteLine("Unknown protocol: " + _values[PROTOCOL]);
                    }
                }

                if (_values.ContainsKey(PORT))
                {
                    try
                    {
                        // Text that is not a single integer, such as "80,443", makes int.Parse
                        // throw. The catch leaves Port at 0, so the rule matches only a query for
                        // port 0.
                        Port = int.Parse(_values[PORT]);
                    }
                    catch (FormatException)
                    {
                        Debug.WriteLine("Bad port: " + _values[PORT]);
                    }
                }

                if (_values.ContainsKey(APPLICATION))
                    ApplicationName = _values[APPLICATION];
            }

            protected static readonly string ACTION = "Action";
            protected static readonly string ACTION_ALLOW = "Allow";
            protected static readonly string ACTION_DENY = "Deny";
            protected static readonly string ACTIVE = "Active";
            protected static readonly string PORT = "LPort";
            protected static readonly string PROTOCOL = "Protocol";
            protected static readonly string NAME = "Name";
            protected static readonly string APPLICATION = "App";

            private string _name;
            private RuleProtocol _protocol;
            private RuleAction _action;
            private bool _active;
            private int _port;
            private string _applicationName;

            public string Name
            {
                get { return _name; }
                private set { _name = value; }
            }
            public RuleProtocol Protocol
            {
                get { return _protocol; }
                private set { _protocol = value; }
            }
            public RuleAction Action
            {
                get { return _action; }
                private set { _action = value; }
            }
            public bool IsActive
            {
                get { return _active; }
                private set { _active = value; }
            }
            public int Port
            {
                get { return _port; }
                private set { _port = value; }
            }
            public string ApplicationName
            {
                get { return _applicationName; }
                private set { _applicationName = value; }
            }

            /// <summary>
            /// Its initializer runs before the constructor body, so the dictionary is ready when
            /// parsing starts. It also holds fields that no property reads.
            /// </summary>
            protected Dictionary<string, string> _values = new Dictionary<string, string>();
        }

        public static bool WindowsFirewallInUse()
        {
            var firewallKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(FIREWALL_RULES_KEY);
            return firewallKey != null;
        }


        public static bool PortIsOpen(int port, RuleProtocol protocol)
        {
            var firewallKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(FIREWALL_RULES_KEY);
            if (firewallKey != null)
            {
                //each "value" of the subkey represents an application or port rule
                foreach (string name in firewallKey.GetValueNames())
                {
                    var rule = firewallKey.GetValue(name).ToString();
                    var firewallRule = new FirewallRule(rule);
                    // Any active Allow rule with this local port and protocol counts, whatever its
                    // direction or profile. Deny rules are not checked.
                    if (firewallRule.Port == port && firewallRule.Protocol == protocol && firewallRule.IsActive && firewallRule.Action == RuleAction.Allow) //The port is open
                    {
                        return true;
                    }
                }
            }
            // Reached when the key is missing or no rule matched.
            return false;
        }
    }

    /// <summary>
    /// These values are compared with the rule's Protocol number (TCP is 6, UDP is 17).
    /// </summary>
    public enum RuleProtocol { UDP = 17, TCP = 6 }
    /// <summary>
    /// Allow is the first member, so it is what a FirewallRule holds when its string has no Action
    /// field.
    /// </summary>
    public enum RuleAction { Allow, Deny }
}
