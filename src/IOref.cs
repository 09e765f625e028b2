using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace plcsim
{
    /// <summary>
    /// A reference to an IO object. Not to be confused with function and functionblock parameter reference.
    /// </summary>
    /// <typeparam name="T">Any IO type</typeparam>
    public class IOref<T> : IO_reference, INotifyPropertyChanged where T : IO
    {
        protected T r;
        /// <summary>
        /// This property stores the referenced local or global chained I/O (static, flip-flop, etc), or the physical I/O that is connected directly to this parameter 
        /// </summary>
        public T R
        {
            get { return r; }
            set
            {
                if (r != value)
                {
                    // References are kept in both directions. The old target must drop this
                    // reference before the new one adds it, or IO_deleted and notifications would
                    // reach stale referrers.
                    if (r != null) r.References.Remove(this); // remove reference from existing IO, if there is one.
                    r = value; // set the I/O
                    if (r != null) r.References.Add(this);
                    OnPropertyChanged("R");
                    // modified runs after the reference is re-linked, so the handler sees the new
                    // R.
                    if (modified != null) modified();
                }
            }
        }

        /// <summary>
        /// Function to call when referenced IO, I/O state or value was changed
        /// </summary>
        public Action modified;

        public Action valuechange; // when referenced value was changed

        public IOref() { }
        public IOref(Action modified) { this.modified = modified; }

        /// <summary>
        /// Save an output reference; needs subclass to save its output state
        /// </summary>
        /// <param name="file">The I/O file to save in</param>
        /// <param name="id">An Id that will be saved before the reference if not null</param>
        public void save(DrasaRia.PLFile.plfile_save file, string id = null)
        {
            if (id != null) file.writeId(id); // write the parameter name before the kind of IO references where this is stored
            // "*" marks an unconnected parameter, the same marker IO.saveRef uses.
            if (r == null) { file.writeLiterally("*"); return; }
            r.saveRef(file);
        }

        /// <summary>
        /// Save an input reference; needs subclass to save its input state
        /// </summary>
        /// <param name="file">The assign file to save in</param>
        public void saveIfValid(DrasaRia.PLFile.plfile_save file, string id)
        {
            // Unlike save, nothing at all is written when unconnected, including the id.
            if (r != null) { file.writeId(id); r.saveRef(file); }
        }

        /// <summary>
        /// When object that references an IO is deleted, this method is called
        /// </summary>
        public void IO_deleted(IO instance) { if (instance == r) R = null; }

        /// <summary>
        /// When object that references an IO has changed name or value, this method is called
        /// </summary>
        public void IO_notify(IO instance, Reference_Reason reason)
        {
            if (instance == r)
                switch (reason)
                {
                    // Name changes go to modified, because saved references hold the name. Value
                    // changes go to valuechange.
                    case Reference_Reason.nameChange: if (modified != null) modified(); break;
                    case Reference_Reason.valueChange: if (valuechange != null) valuechange(); break;
                }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
    }

    public class IOref_int : IOref<IO_int> {
        public short defaultValue;

        public IOref_int() : base() { valuechange = valueChanged; }
        public IOref_int(Action modified) : base(modified) { valuechange = valueChanged; }

        /// <summary>
        /// Called through valuechange when the referenced value changes.
        /// </summary>
        void valueChanged() { OnPropertyChanged("Value"); }

        public short Value
        {
            // An unconnected parameter reads defaultValue.
            get { if (r == null) return defaultValue; return r.Value; }
            // Writes to an unconnected parameter are dropped, and defaultValue is left unchanged.
            set { if (r != null) r.Value = value; }
        }
    }
}
