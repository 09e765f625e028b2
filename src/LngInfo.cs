/*
 * Looks up localized strings by trying each culture in the simulator's culture list in order. Each
 * culture gets its own resource set from the given assembly. The first value found is returned; if
 * none is found, a visible marker naming the key and assembly is returned instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Resources;
using System.Globalization;
using System.Windows;
using System.Reflection;

namespace plcsim
{
    public class LngInfo : INotifyPropertyChanged
    {
        PLCsim sim;
        Assembly assembly;
        string baseName;
        public LngInfo(PLCsim Sim,string BaseName,Assembly Assembly) {
            sim=Sim;
            baseName=BaseName;
            assembly = Assembly;
        }

        public List<System.Globalization.CultureInfo> Cultures
        {
            get
            {
                return sim.Cultures;
            }
        }

        /// <summary>
        /// Keyed by culture name and filled lazily, so each resource set is created at most once
        /// and then reused on later lookups.
        /// </summary>
        private Dictionary<string, ResourceManager> resourceMan = new Dictionary<string, ResourceManager>();
        public string GetString(string name) {
            foreach (CultureInfo Info in sim.Cultures) {
                // An empty culture name maps to the plain base name; any other culture maps to the
                // base name plus "-" and the culture name.
                if (!resourceMan.ContainsKey(Info.Name))
                    resourceMan.Add(Info.Name,new ResourceManager((Info.Name == "" ? baseName : baseName + "-" + Info.Name), assembly));
                try
                {
                    // A culture whose resource set is missing or lacks the key is skipped, and the
                    // next culture in the list is tried.
                    string Value = resourceMan[Info.Name].GetString(name, System.Globalization.CultureInfo.InvariantCulture);
                    if (Value != null) return Value;
                }
                catch (MissingManifestResourceException) { }
            }
            // For key "Start" in an assembly whose full name begins "plcsim, Version=…", this
            // yields "<<<Start@plcsim>>>".
            return "<<<" + name + "@" + assembly.FullName.Split(new char[] { ',' })[0] + ">>>";
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string this[string name]
        {
            get { return GetString(name); }
        }

    }
}
