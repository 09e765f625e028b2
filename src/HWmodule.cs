/*
 * Defines the hardware model. A module type acts as a factory that creates a module for a slot,
 * either new or loaded from a plfile. A module keeps references to its type and slot, its IO range
 * and its IO copy hooks. A slot holds at most one module and raises change notifications.
 * Slot.Module and Module.Slot are separate properties, so code that moves a module must set both
 * sides.
 */
using System;
using System.ComponentModel;
using System.Dynamic;
using System.Windows;

using DrasaRia.PLFile;

namespace plcsim
{
    public abstract class HWmodule_type : PLCsimItem
    {
        public HWmodule_type(PLCsim sim) : base (sim) { }
        public abstract HWmodule create(HWslot Slot);
        public abstract HWmodule create(HWslot Slot, plfile_load f);
        public abstract string TypeId { get; }
        public abstract string DisplayName { get; }
    }

    public abstract class HWmodule : PLCsimItem
    {
        /// <summary>
        /// The module takes its simulator from its type.
        /// </summary>
        public HWmodule(HWmodule_type Type, HWslot Slot) : base(Type.Sim)
        {
            type = Type;
            slot = Slot;
        }

        public virtual void save(plfile_save f) { }

        public abstract System.Windows.FrameworkElement Settings { get; }

        public HWmodule_type Type { get { return type; } }

        public virtual string DisplayIOBase { get { return ""; } }

        public HWslot Slot
        {
            get { return slot; }
            set
            { 
                // The notification is raised only on an actual change, so assigning the same slot
                // again is silent.
                if (slot != value)
                {
                    slot = value;
                    OnPropertyChanged("Slot");
                }
            }
        }

        private HWmodule_type type;
        private HWslot slot;

        public uint IOstartIn;
        public uint IOcountIn;
        public uint IOstartOut;
        public uint IOcountOut;

        /// <summary>
        /// These default to doing nothing, so a module without process data need not override them.
        /// </summary>
        public virtual void IOCopyIn(byte[] data, int offset) { }
        public virtual void IOCopyOut(byte[] data, int offset) { }

        public abstract void startSim(plfile_load fs);
    }

    public class HWslot : PLCsimItem
    {
        public HWslot(PLCsim sim, uint SlotNr) : base(sim)
        {
            slotNr = SlotNr;
        }

        public bool Error
        {
            get { return error; }
            set
            {
                if (value != error)
                {
                    error = value;
                    OnPropertyChanged("Error");
                }
            }
        }

        public HWmodule Module
        {
            get { return module; }
            set
            {
                // A reference comparison means reassigning the same module raises no Module
                // notification.
                if (value != module)
                {
                    module = value;
                    OnPropertyChanged("Module");
                }
            }
        }

        public uint SlotNr { get { return slotNr; } }

        private bool error  = false;
        private HWmodule module = null;

        /// <summary>
        /// This value is fixed at construction; the move commands use it as the slot's position in
        /// Sim.HWslots.
        /// </summary>
        public readonly uint slotNr;
    }
}
