using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;

namespace plcsim
{
    /// <summary>
    /// Base class for member in a new datatype
    /// </summary>
    public class datatypeMember : PLCsimItem
    {
        private string name;
        private datatype type;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Sim">Containing PLCsim object</param>
        public datatypeMember(PLCsim Sim) : base(Sim) { }

        /// <summary>
        /// Name of the member (shown in effect editor)
        /// </summary>
        public string Name
        {
            get { return name; }
            set { if (name != value) { name = value; OnPropertyChanged("Name"); } }
        }

        /// <summary>
        /// The type of this member
        /// </summary>
        public datatype Type
        {
            get { return type; }
            set { if (type != value) { type = value; OnPropertyChanged("Type"); } }
        }
    }

    /// <summary>
    /// Base class for all physical and logical inputs and outputs
    /// </summary>
    public abstract class IO : PLCsimItem, IO_reference
    {
        private ObservableCollection<IO_reference> references = new ObservableCollection<IO_reference>();
        /// <summary>
        /// A list of objects that uses this IO
        /// </summary>
        public ObservableCollection<IO_reference> References { get { return references; } }

        private datatype type;
        /// <summary>
        /// The IO datatype
        /// </summary>
        public datatype Type { get { return type; } }

        private string name;
        /// <summary>
        /// Name of IO. If it is an empty string, an anonymous IO label is displayed instead
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // A rejected name leaves the IO unchanged and only shows a message box, so callers
                // get no exception and must reread Name to see whether the change took effect.
                if (name != value) // only if changed
                {
                    // Physical IO skip the reserved-name check because their own names come from
                    // the generators that reserve them.
                    if (!physical) // if it's not a physical IO, check physical IO names not to use the name
                        foreach (physicalIOgenerator g in Sim.IO_generator)
                            if (g.reservedName(value))
                            {
                                MessageBox.Show(Sim.Lng.GetString("Err_PhysicalIO")); return;
                            }
                    // An empty name can never be set through this property. Anonymous IO get their
                    // empty name from the constructor or from NameIsEmpty.
                    if (value == "") { MessageBox.Show(Sim.Lng.GetString("Err_EmptyIO")); return; }
                    ObservableCollection<IO> list = getList(); // get the list of IO's this instance belongs to. Used to check that the name is not reserved.
                    // The duplicate check runs only when this IO is already a member of its list.
                    // An IO that is only reachable as an alternate IO of another type is not
                    // checked against its siblings.
                    if (list != null && list.Contains(this))
                        foreach (IO i in list)
                            if (i != this && i.name == value)
                            {
                                MessageBox.Show(Sim.Lng.GetString("Err_DuplicateIO")); return;
                            }
                    // NameIsEmpty is raised only when the name leaves the empty state, because
                    // bindings on it only change then.
                    if (name == "") // notify name has been set. An empty name is shown as a .
                    {
                        name = value;
                        OnPropertyChanged("NameIsEmpty");
                    }
                    else name = value;
                    OnPropertyChanged("Name");
                    // References are told last, so that they read the new name when they react.
                    referenceNotify(Reference_Reason.nameChange);
                }
            }
        }

        /// <summary>
        /// Is the name empty?
        /// </summary>
        public bool NameIsEmpty
        {
            get { return name == ""; }
            set
            {
                // Clearing is ignored while anything references this IO, because saveRef and IOref
                // saving write the name, and an empty name could not be resolved again.
                if (value && name != "" && references.Count == 0)
                {
                    name = "";
                    OnPropertyChanged("Name");
                    OnPropertyChanged("NameIsEmpty");
                }
            }
        }

        private string comment = null;
        /// <summary>
        /// A comment to this IO
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set
            {
                // Only trailing CR and LF are stripped. For example, "abc\r\n" is stored as "abc",
                // and "\n" alone becomes an empty string, which saveProp then skips.
                if (value != null) // remove trailing linefeeds
                    while (value.Length > 0 && (value[value.Length - 1] == '\n' || value[value.Length - 1] == '\r'))
                        value = value.Substring(0, value.Length - 1);
                if (comment != value) { comment = value; OnPropertyChanged("Comment"); }
            }
        }

        /// <summary>
        /// Can this IO display itself as an on-off signal, e.g. boolean values
        /// </summary>
        public virtual bool DisplayAsOn { get { return false; } }

        /// <summary>
        /// What should be displayed as a text in the editor, e.g. boolean is 0 and 1
        /// </summary>
        public virtual object DisplayValue { get { return null; } }

        /// <summary>
        /// Was this IO defined as global or is it local in a pou
        /// </summary>
        public bool IsGlobal { get { return owner == null; } }

        /// <summary>
        /// Readonly, because InstData and IO_int.Value index owner.IOinst by instIndex, and a
        /// different owner would change which slot is read.
        /// </summary>
        readonly public pou owner; // The block that owns this (or null for a global IO)

        public IO parent; // Points to parent IO if this is a subindex of an array. Null if not.

        private bool physical;

        /// <summary>
        /// Is this a physical IO
        /// </summary>
        public bool Physical { get { return physical; } }

        private dataArea area;

        /// <summary>
        /// The physical category of this area or memory if it doesn't exist in one of the input/output categories
        /// </summary>
        public dataArea Area { get { return area; } }
        uint nr;

        /// <summary>
        /// The number of the IO if the IO is physical
        /// </summary>
        public uint Nr { get { return nr; } }
        /// <summary>
        /// Hidden byte member that is used to copy the state of boolean members in an I/O copy command
        /// </summary>
        public uint ioCopyValue;

        /// <summary>
        /// Hidden byte member for an I/O copy command, to handle multibyte datatypes
        /// </summary>
        public uint ioCopyMask;

        /// <summary>
        /// Hidden byte member for an I/O copy command, to handle multibyte datatypes
        /// </summary>
        public uint ioCopyNr;

        /// <summary>
        /// The variable this IO is linked to, or null if it isn't linked
        /// </summary>
        protected IO relatedIO;

        /// <summary>
        /// Gets or sets a variable which is copied in and out when calling this function/function block
        /// </summary>
        public IO RelatedIO
        {
            get { return relatedIO; }
            set
            {
                if (relatedIO != value)
                {
                    // The back-link in the old target's References is removed before the field
                    // changes, so each target lists this IO only while it is actually linked.
                    if (relatedIO != null) relatedIO.references.Remove(this);
                    relatedIO = value;
                    if (value != null) value.references.Add(this);
                    OnPropertyChanged("RelatedIO");
                    // Called after the link changes, so subclasses pull their value from the new
                    // related IO.
                    relatedIOchanged();
                }
            }
        }

        /// <summary>
        /// via a property instead of a method makes it easy to bind a visibility state to it
        /// </summary>
        private bool temporaryPhysical = false;

        /// <summary>
        /// Is this physical I/O a temporary physical I/O or does it point to a physical I/O (which are supposed to be lazily created when needed the first time)
        /// </summary>
        public bool TemporaryPhysical { get { return temporaryPhysical; } }

        /// <summary>
        /// Data instance index for blocks implemented in Lua that are using sub-indexes to store instance data in global vars
        /// </summary>
        protected int instIndex;

        private ObservableCollection<IO> sub_IO = new ObservableCollection<IO>();

        /// <summary>
        /// If the IO is a blockstate variable, this is a list of sub-IO's, i.e. instance variables for called blocks
        /// </summary>
        public ObservableCollection<IO> Sub_IO { get { return sub_IO; } }

        /// <summary>
        /// Get an alternate IO of another datatype for this IO
        /// </summary>
        /// <param name="type">The requested datatype</param>
        /// <returns>Null, if no alternate IO exists</returns>
        public virtual IO getAlternateIO(datatype type) { return null; }

        /// <summary>
        /// The data instance object or simply the object itself for i.e. datablocks
        /// </summary>
        protected object instData;

        /// <summary>
        /// The data instance object or simply the object itself for i.e. datablocks
        /// </summary>
        public object InstData
        {
            // Global IO keep their data in the field. Top-level locals use the owner's instance
            // array, and sub IO index into the parent's InstData, which must then be an object[].
            get { if (owner == null) return instData; if (parent == null) return owner.IOinst[instIndex]; else return ((object[])(parent.InstData))[instIndex]; }
            set
            {
                // The setter follows the same three-way storage rule as the getter, so a value
                // written here is read back from the same slot.
                if (owner == null) { instData = value; return; }
                if (parent == null) { owner.IOinst[instIndex] = value; return; }
                ((object[])(parent.InstData))[instIndex] = value;
            }
        }

        /// <summary>
        /// Check the instance data type for need of initialization
        /// </summary>
        /// <param name="index">The index in the data array for this particular block instance, where to put the instance data</param>
        public abstract void initInstData(int index);

        /// <summary>
        /// Reset undefined bits to zero and undefined boolean expressions to false, for direct I/Os.
        /// </summary>
        public abstract void clear();

        /// <summary>
        /// Constructor for a normal local or global IO, to be used by PLCsim construct when an IO is defined in a function/functionblock or in the global I/O list.
        /// </summary>
        /// <param name="Type">The datatype of the IO</param>
        /// <param name="Name">The name</param>
        /// <param name="Owner">The owning block</param>
        public IO(datatype Type, string Name, pou Owner) : base(Type.Sim) { type = Type; name = Name; physical = false; area = dataArea.Memory; nr = 0; owner = Owner; }

        /// <summary>
        /// Constructor for a physical IO, to be used by PLCsim construct when a physical I/O is referenced that doesn't exist.
        /// </summary>
        /// <param name="Type">The datatype of the IO, currently only atomic types on a byte boundary (including 64-byte signed/unsigned/BCD/float) can be used</param>
        /// <param name="Name">The name, currently only used for descriptive reasons</param>
        /// <param name="Area">The I/O area</param>
        /// <param name="Nr">The I/O number in the specified I/O area</param>
        public IO(datatype Type, string Name, dataArea Area, uint Nr) : base(Type.Sim) { type = Type; name = Name; physical = true; area = Area; nr = Nr; owner = null; }

        /// <summary>
        /// Reset all bits to zero in the local copy of all data types
        /// </summary>
        public virtual void IOcopyInChanged() { }

        /// <summary>
        /// Reset all bits to zero in the local copy for datatypes that can be used in datablocks and functions
        /// </summary>
        protected abstract void relatedIOchanged();

        /// <summary>
        /// Saves an IO definition in a project file (used for local variables)
        /// </summary>
        /// <param name="f">The project file to save to</param>
        public void save(DrasaRia.PLFile.plfile_save f)
        {
            // Anonymous IO are skipped entirely, so nothing is written for them, not even the type
            // id.
            if (this == null || name == "") return; // occurs only for anonymous IO for unassigned function output parameter
            f.writeId(type.TypeName);
            // The type id is already written before this check throws, so the file is left partly
            // written for a physical IO.
            if (physical) throw new InvalidOperationException("Physical IO can not be saved, only referenced");
            f.writeString(name);
            // Properties go into a nested block, so readers can skip ids they do not know (see
            // loadProp returning false).
            using (DrasaRia.PLFile.plfile_save sub = f.startBlock()) saveProp(sub);
        }

        /// <summary>
        /// Save a reference to an IO in a project file. If the IO is local, it can only be referenced by sibling variables (in the same IO list), since IO's marked as local can not be persisted.
        /// </summary>
        /// <param name="f">The project file to save the reference in</param>
        public void saveRef(DrasaRia.PLFile.plfile_save f)
        {
            // The literal "*" marks a missing IO and matches what IOref.save writes when its
            // reference is null.
            if (this == null) { f.writeLiterally("*"); return; } // no IO connected (or function's output param is not connected)
            f.writeId(type.TypeName);
            if (physical) // physical I/O in a project means that physical I/O is referenced
            {
                // A physical reference is stored as its area and number, not its name. The IO is
                // looked up again by these two values on load.
                f.writeId("physical"); f.writeId(area.ToString()); f.writeUI32(nr); return;
            }
            f.writeId("reference");
            // Locals are searched before globals, so a local name shadows a global with the same
            // name in the saved reference.
            if (owner != null)
                foreach (IO io in owner.LocalVariables)
                    if (io == this || io.type != type && io.getAlternateIO(type) == this) // is this found amongst the local variables?
                    {
                        f.writeId("local"); f.writeString(name); return;
                    }
            // If the IO is found in neither list, only the type id and "reference" are written,
            // with no scope or name after them.
            foreach (IO io in Sim.GlobalVariables)
                if (io == this || io.type != type && io.getAlternateIO(type) == this) // is this found amongst the global variables
                {
                    f.writeId("global"); f.writeString(name); return;
                }
        }

        /// <summary>
        /// When an IO reference object that uses this IO has changed, this method is called to get the list containing the IO or null if the IO isn't found amongst global or local I/O's
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<IO> getList()
        {
            // The list is resolved with the same local-then-global rule as saveRef, so name checks
            // use the same scope that saved references resolve in.
            if (owner != null)
                foreach (IO io in owner.LocalVariables)
                    if (io == this || io.type != type && io.getAlternateIO(type) == this) // is this found amongst the local variables?
                        return owner.LocalVariables;
            foreach (IO io in Sim.GlobalVariables)
                if (io == this || io.type != type && io.getAlternateIO(type) == this) // is this found amongst the global variables
                    return Sim.GlobalVariables;
            // Null means the IO is in neither list, for example while it is being created. The
            // Name setter then skips the duplicate check.
            return null;
        }

        /// <summary>
        /// Save properties in new format project file (text or binary). 
        /// </summary>
        /// <param name="f">The project file</param>
        public virtual void saveProp(DrasaRia.PLFile.plfile_save f) { if (relatedIO != null) { f.writeId("IO_related"); relatedIO.saveRef(f); } if (!String.IsNullOrWhiteSpace(comment)) { f.writeId("Comment"); f.writeString(comment); } }

        /// <summary>
        /// Load properties in new format project file (text or binary)
        /// </summary>
        /// <param name="id">The name of the property</param>
        /// <param name="f">The project file</param>
        /// <returns>True, if the property was handled, false if the property is unknown.</returns>
        public virtual bool loadProp(string id, DrasaRia.PLFile.plfile_load f)
        {
            switch (id)
            {
                case "IO_related":
                    // This goes through the RelatedIO setter, so loading also registers this IO in
                    // the target's References.
                    RelatedIO = Sim.getIO(f); break;
                case "Comment":
                    Comment = f.readString(); break;
                default:
                    // Returning false lets the caller or a subclass handle the id.
                    return false; //occurs if the file has an id that was not recognized as valid
            }
            return true;
        }

        /// <summary>
        /// Notify all IO references that the IO datatype, attributes or value have changed
        /// </summary>
        protected void referenceNotify(Reference_Reason reason)
        {
            // This IO's own references are notified first. For a sub IO, the parent and the
            // parent's references are then told, with this sub IO passed as the instance.
            foreach (IO_reference r in references) r.IO_notify(this, reason);
            if (parent != null) // a sub IO also notifies its parent and the parent's references
            {
                parent.IO_notify(this, reason); // notify the owner about this change
                foreach (IO_reference r in parent.references) r.IO_notify(this, reason);  // and the datablock must be notified as well about this subIO notification
            }
        }

        /// <summary>
        /// Create a physical I/O
        /// </summary>
        public void createPhysical()
        {
            // Nothing is created if the IO is already physical, already linked or unnamed. Calling
            // this again is therefore a no-op once linking succeeded.
            if (physical || relatedIO != null || name == "") return; // physical IO already existing or referencing another variable as RelatedIO, or no name has been given
            if (doCreatePhysical())
            {
                // The flag marks the link as auto-created, so only freePhysical may undo it. Links
                // set by hand do not set this flag.
                temporaryPhysical = true;
                OnPropertyChanged("TemporaryPhysical");
            }
            else throw new NotImplementedException(String.Format(Sim.Lng.GetString("Err_CreatePhysicalFailed"), name));
        }

        /// <summary>
        /// Create a physical I/O with auto generated name (overridable by subclasses)
        /// </summary>
        /// <returns>True if a physical I/O was created, otherwise false</returns>
        protected virtual bool doCreatePhysical()
        {
            foreach (physicalIOgenerator p in Sim.IO_generator)
                if ((RelatedIO = p.getIO(type, area)) != null) return true;
            return false;
        }

        /// <summary>
        /// Remove a temporary physical I/O from reference
        /// </summary>
        public void freePhysical()
        {
            // Links set by hand are left alone; only auto-created ones are freed.
            if (!temporaryPhysical) return; // no physical IO exists, or existing physical IO isn't automatically created
            RelatedIO = null; // physical I/O no longer exist
            temporaryPhysical = false; // all automatic created physical I/O is removed
            OnPropertyChanged("TemporaryPhysical");
        }

        /// <summary>
        /// When object that references this IO is deleted, this method is called
        /// </summary>
        public virtual void IO_deleted(IO instance) { if (instance == relatedIO) RelatedIO = null; }

        /// <summary>
        /// When object that references this IO has changed name or value, this method is called
        /// </summary>
        public virtual void IO_notify(IO instance, Reference_Reason reason) { if (instance == relatedIO && reason == Reference_Reason.valueChange) relatedIOchanged(); } // if this is a boolean expression with a physical input connection, then the effective value should now be recalculated
    }

    public class InvalidDatatypeException : Exception
    {
        public datatype Type1, Type2;
        /// <summary>
        /// Null types are shown as "(null)" in the message, so the exception can still be built
        /// when either type is missing.
        /// </summary>
        public InvalidDatatypeException(datatype type1, datatype type2) : base(string.Format("Type {0} does not match type {1}", type1 == null ? "(null)" : type1.TypeName, type2 == null ? "(null)" : type2.TypeName)) { Type1 = type1;  Type2 = type2; }
    }

    /// <summary>
    /// A generator for physical IO's
    /// </summary>
    public abstract class physicalIOgenerator : PLCsimItem
    {
        /// <summary>
        /// True, if the name is reserved by this physical IO generator, false otherwise
        /// </summary>
        /// <param name="name">The name to check</param>
        /// <returns>True, if the name is reserved by this physical IO generator, false otherwise</returns>
        public abstract bool reservedName(string name);

        /// <summary>
        /// Get the typed physical I/O by name
        /// </summary>
        /// <param name="name">The name</param>
        /// <returns>Null, if the IO doesn't exist</returns>
        public abstract IO getIO(string name);

        /// <summary>
        /// Get a physical IO of the specified type, area and number
        /// </summary>
        /// <param name="type">The data type</param>
        /// <param name="area">The I/O area</param>
        /// <param name="nr">The byte number in the specified I/O area. If the type has multiple bytes, then the subsequent I/O's will follow this IO in the area.</param>
        /// <returns>Null if the I/O doesn't exist.</returns>
        public abstract IO getIO(datatype type, dataArea area, uint nr);

        /// <summary>
        /// Construct a physical IO generator
        /// </summary>
        /// <param name="Sim">The owning PLCsim object</param>
        public physicalIOgenerator(PLCsim Sim) : base(Sim) { }

        /// <summary>
        /// Get an automatically created physical I/O, only if it exists. It does not return a fixed I/O or an I/O owned by a module.
        /// </summary>
        /// <param name="type">The type</param>
        /// <param name="area">The I/O area</param>
        /// <returns>Null, if the I/O doesn't exist.</returns>
        public virtual IO getIO(datatype type, dataArea area) { return null; } // by default this resolves to null

        /// <summary>
        /// Free all automatic created I/O's that aren't referenced anymore
        /// </summary>
        public virtual void resetUnusedPhysical() { }

        /// <summary>
        /// Start the execution of PLCsim and set this physical I/O in running state
        /// </summary>
        public virtual void startSim() { }

        /// <summary>
        /// Stop the execution and put this I/O in stopped state
        /// </summary>
        public virtual void stopSim() { }

        /// <summary>
        /// Change the I/O status
        /// </summary>
        /// <param name="deltaT">The time elapsed since last simulation, in seconds</param>
        public virtual void simulate(double deltaT) { }
    }

    /// <summary>
    /// Describes a series of physical I/Os that should be copied into a consequtive area in one statement
    /// </summary>
    public class IOcopyArea
    {
        private List<IO> items = new List<IO>();
        /// <summary>
        /// A list of I/O's in the area
        /// </summary>
        public List<IO> Items { get { return items; } }

        /// <summary>
        /// The flag only records the layout for the copy. This class does not reverse anything
        /// itself.
        /// </summary>
        private bool reversedAreas;
        /// <summary>
        /// If getting the inputs they are placed from the end of the area
        /// </summary>
        public bool ReversedAreas { get { return reversedAreas; } }

        private uint start;

        /// <summary>
        /// The start of I/O in the consequtive I/O area
        /// </summary>
        public uint Start { get { return start; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Start">Start of the consequtive I/O</param>
        /// <param name="ReversedAreas">For reversed areas</param>
        public IOcopyArea(uint Start, bool ReversedAreas) { start = Start; reversedAreas = ReversedAreas; }
    }
}
