using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace plcsim
{
    /// <summary>
    /// The data type of a boolean member
    /// </summary>
    public class datatype_bool : datatype
    {
        /// <summary>
        /// Constructor, should only be used by PLCsim object itself
        /// </summary>
        /// <param name="Sim">The PLCsim object container</param>
        public datatype_bool(PLCsim Sim) : base(Sim) { }

        /// <summary>
        /// Create a boolean IO
        /// </summary>
        /// <param name="name">Name of the IO</param>
        /// <param name="Owner">The owning pou, or null for a global IO</param>
        /// <returns>The created boolean object</returns>
        public override IO createIO(string name, pou Owner) { return new IO_bool(this, name, Owner); }

        /// <summary>
        /// The name used by KOP language for a boolean value
        /// </summary>
        public override string TypeName { get { return "bool"; } }

        /// <summary>
        /// The name of the type, translated to the selected language
        /// </summary>
        public override string Name { get { return Sim.Lng.GetString("bool"); } }
    }

    /// <summary>
    /// A boolean variable
    /// </summary>
    public class IO_bool : IO
    {
        /// <summary>
        /// This is the cached value. Value refreshes it from the link or from instance data on
        /// every read.
        /// </summary>
        private bool value;

        /// <summary>
        /// PLCsim, datablock and function constructor for a local/global IO of boolean type
        /// </summary>
        /// <param name="Type">The boolean type (use datatype_bool.Sim.typeBool to get)</param>
        /// <param name="Name">The name</param>
        /// <param name="Owner">The owning pou, or null for a global IO</param>
        public IO_bool(datatype_bool Type, string Name, pou Owner) : base(Type, Name, Owner) { }

        /// <summary>
        /// Setup a physical I/O or a boolean expression connected to a physical I/O
        /// </summary>
        /// <param name="Type">The boolean datatype</param>
        /// <param name="Name">A presentation name</param>
        /// <param name="Area">Physical I/O area</param>
        /// <param name="Nr">Physical I/O number</param>
        public IO_bool(datatype_bool Type, string Name, dataArea Area, uint Nr) : base(Type,Name, Area, Nr) { }

        /// <summary>
        /// All boolean values copied from an IO-copy should be notified with new values if new values were copied in
        /// </summary>
        public void notifyChanges() { OnPropertyChanged("DisplayAsOn"); OnPropertyChanged("DisplayValue"); OnPropertyChanged("Value"); referenceNotify(Reference_Reason.valueChange); ioCopyValue = value ? ioCopyMask : 0; }

        /// <summary>
        /// Gets the Boolean value of this expression
        /// </summary>
        public bool Value
        {
            get
            {
                // The source order is: linked IO first, then instance data, otherwise the cached
                // field. A read can therefore raise change events when the source differs from the
                // cache.
                bool v = value;
                if (relatedIO != null) v = ((IO_bool)relatedIO).Value; // Does this boolean expression have a physical input map?
                else if (InstData != null) v = (bool)InstData; // if this is a data structure?
                // Notifying inside the getter means bindings pick up changes made by the link or
                // the instance data, without a setter call.
                if (v != value) { value = v;  notifyChanges(); }
                return value;
            }
            set
            {
                // The change is compared against the cache, not the source, so a write equal to a
                // stale cache is dropped until the next read refreshes it.
                if (this.value != value)
                { 
                    this.value = value;
                    // A write is passed to the link first. Otherwise it goes to instance data, the
                    // same order the getter reads in.
                    if (relatedIO != null) ((IO_bool)relatedIO).Value = value; // then update the linked physical input
                    else if (InstData != null) InstData = value; // if this is a data structure
                    notifyChanges();
                } // only update if changed
            }
        }

        /// <summary>
        /// Display this boolean value as an on/off signal (as boolean type is)
        /// </summary>
        public override bool DisplayAsOn { get { return Value; } }

        /// <summary>
        /// Display this boolean value as 1 or 0 text
        /// </summary>
        public override object DisplayValue { get { if (!Value) return "0"; else return "1"; } }

        /// <summary>
        /// When an I/O-copy function has copied all inputs from physical I/O's to the local copy, notify the bool value is changed
        /// </summary>
        public override void IOcopyInChanged() { Value = ioCopyValue != 0; }

        /// <summary>
        /// When a boolean expression is linked to a physical I/O, and it has changed then notify the value is changed
        /// </summary>
        protected override void relatedIOchanged() { value = Value; notifyChanges();  }

        /// <summary>
        /// Initialize the instance data index and set instance data to false
        /// </summary>
        /// <param name="index">The index</param>
        public override void initInstData(int index) { instIndex = index; InstData = false; }

        /// <summary>
        /// Clear I/O area and memory area bits
        /// </summary>
        public override void clear()
        {
            // The listed areas are cleared to false. Other areas keep their value.
            switch (Area)
            {
                case dataArea.Input: Value = false; break;
                case dataArea.Output: Value = false; break;
                case dataArea.Memory: Value = false; break;
            }
        }
    }
}
