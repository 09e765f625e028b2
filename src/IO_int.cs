using System;
using System.Text;

namespace plcsim
{
    /// <summary>
    /// The data type of a signed 16-bit member
    /// </summary>
    public class datatype_int : datatype
    {
        /// <summary>
        /// Constructor for internal use
        /// </summary>
        /// <param name="Sim">Reference to PLCsim object</param>
        public datatype_int(PLCsim Sim) : base(Sim) { }

        /// <summary>
        /// Create a signed 16-bit variable
        /// </summary>
        /// <param name="Name">Variable name</param>
        /// <param name="Owner">Owning block</param>
        /// <returns>The local or global variable, typed as a signed 16-bit integer</returns>
        public override IO createIO(string Name, pou Owner) { return new IO_int(this, Name, Owner); }
        /// <summary>
        /// The KOP type name
        /// </summary>
        public override string TypeName { get { return "int"; } }

        /// <summary>
        /// The type name based on the selected language
        /// </summary>
        public override string Name { get { return Sim.Lng.GetString("int"); } }
    }

    /// <summary>
    /// A signed 16-bit integer
    /// </summary>
    public class IO_int : IO
    {
        /// <summary>
        /// For the Constant area this holds the constant itself, which is taken from Nr at
        /// construction.
        /// </summary>
        private short value;

        /// <summary>
        /// Signed 16 bit integer constructor
        /// </summary>
        /// <param name="Type">Signed 16 bit integer type</param>
        /// <param name="Name">Name</param>
        /// <param name="Owner">Containing block</param>
        public IO_int(datatype_int Type, string Name, pou Owner) : base(Type,Name, Owner) { }

        /// <summary>
        /// Signed 16 bit integer directly mapped constructor
        /// </summary>
        /// <param name="Type">Signed 16 bit integer type</param>
        /// <param name="Name">Name</param>
        /// <param name="Area">The PLC I/O area</param>
        /// <param name="Nr">The PLC I/O number</param>
        public IO_int(datatype_int Type, string Name, dataArea Area, uint Nr) : base(Type,Name, Area, Nr) { if (Area == dataArea.Constant) value = (short)Nr; }

        /// <summary>
        /// The current value of this integer
        /// </summary>
        public short Value
        {
            get
            {
                // Constants ignore any link and instance data, so they always return the value set
                // at construction.
                if (Area == dataArea.Constant) return value;
                // Reads refresh the cache from the link. A local without an instance array reads
                // 0.
                if (relatedIO != null) value = ((IO_int)relatedIO).Value; // Is this integer linked to another variable?
                else if (owner != null) { if (owner.IOinst != null) value = (short)owner.IOinst[instIndex]; else value = 0; } // EN and OUT are 0 if no ENO is connected
                return value;
            }
            set
            {
                // Writes to a constant are silently ignored.
                if (Area == dataArea.Constant) return;
                // As with bool, the comparison is against the cached value, so a write equal to a
                // stale cache is skipped.
                if (this.value != value) // only update if changed
                {
                    if (relatedIO != null)  ((IO_int)relatedIO).Value = value; // then update the linked physical input
                    else if (owner != null && owner.IOinst != null) owner.IOinst[instIndex] = value; // if this is a functionblock
                    // The cache is updated after the source, so a throwing write to the link or
                    // the instance data leaves the cache unchanged.
                    this.value = value;
                    notifyChanges();
                }
            }
        }

        /// <summary>
        /// The property change notification handling on the new value
        /// </summary>
        public void notifyChanges() { OnPropertyChanged("DisplayValue"); OnPropertyChanged("Value"); referenceNotify(Reference_Reason.valueChange); }

        /// <summary>
        /// Get the display value as a standard Int16
        /// </summary>
        public override object DisplayValue { get { return Value; } }

        /// <summary>
        /// An I/O-Copy function has copied new values to the local copy, with a notification this could indirectly should affect bool values of this integer
        /// </summary>
        public override void IOcopyInChanged() { Value = (short)ioCopyValue; }

        /// <summary>
        /// Initialize the instance data index and set instance data to int 0
        /// </summary>
        /// <param name="index">The index</param>
        public override void initInstData(int index) { instIndex = index; if (Area == dataArea.Constant) return; InstData = (short)0; }

        /// <summary>
        /// Clear input, output and memory areas
        /// </summary>
        public override void clear()
        {
            switch (Area)
            {
                // Constants are not in any listed area, so clear never resets them.
                case dataArea.Input: Value = 0; break;
                case dataArea.Output: Value = 0; break;
                case dataArea.Memory: Value = 0; break;
            }
        }

        /// <summary>
        /// Reading Value pulls the current value from the new link or from the instance data before
        /// notifying.
        /// </summary>
        protected override void relatedIOchanged() { value = Value; notifyChanges(); }
    }
}
