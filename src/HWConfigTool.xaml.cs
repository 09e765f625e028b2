/*
 * Provides the tool window for a hardware configuration editor. A list of module types decides
 * which module the owner's selected slot holds. Three commands (delete, move left, move right) act
 * on that slot. After each change, updateTools re-evaluates every command's Enable state. The
 * mouse handlers make a button fire only when it is pressed and released without leaving it, and
 * any exception is passed to owner.Sim.DisplayException.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace plcsim
{
    public partial class HWConfigTool : toolWnd
    {
        public HWConfigTool() { InitializeComponent(); }

        public HWConfigTool(HWConfig Owner)
        {
            owner = Owner;
            // The DataContext is set before InitializeComponent so that bindings such as
            // All_buttons resolve against this instance.
            this.DataContext = this;

            InitializeComponent();

            // The owner field is assigned first because each command is constructed around it.
            all_buttons.Add(new HWConfig_cmd_delete(owner));
            all_buttons.Add(new HWConfig_cmd_moveleft(owner));
            all_buttons.Add(new HWConfig_cmd_moveright(owner));

            // This sets the initial Enable state of each command for whatever slot is already
            // selected.
            updateTools();
        }

        private HWConfig owner;
        private ObservableCollection<HWConfig_command> all_buttons = new ObservableCollection<HWConfig_command>();

        public override editWnd Owner
        {
            get { return owner; }
        }

        void SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // With no slot selected, a change of type selection has nothing to apply to and is
            // ignored.
            HWslot slot = (HWslot)owner.slots.SelectedItem;

            if (slot == null)
                return;

            HWmodule_type selectedType = (HWmodule_type)list.SelectedItem;
            HWmodule_type moduleType = slot.Module == null ? null : slot.Module.Type;

            // Comparing with the current module's type keeps an existing module and its settings
            // when the same type is reselected. A different type replaces the module with a newly
            // created one, and a null type empties the slot.
            if (selectedType != moduleType)
            {
                slot.Module = selectedType == null ? null : selectedType.create(slot);
            }

            updateTools();
        }

        public override void updateTools()
        {
            foreach (HWConfig_command t in all_buttons)
                t.updateTool();
        }

        public ObservableCollection<HWConfig_command> All_buttons
        {
            get { return all_buttons; }
        }

        /// <summary>
        /// Marks the command as pressed, but only if it is enabled; a disabled command never
        /// reaches Click.
        /// </summary>
        private void Cmd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (((HWConfig_command)((FrameworkElement)sender).Tag).Enable)
                    ((HWConfig_command)((FrameworkElement)sender).Tag).Press = true;
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }

        /// <summary>
        /// Leaving the element cancels a pending press, so a later button release elsewhere does
        /// not trigger Click.
        /// </summary>
        private void Cmd_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                ((HWConfig_command)((FrameworkElement)sender).Tag).Press = false;
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }

        private void Cmd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Click runs only if the press started on this element and was not cancelled by
                // leaving it.
                if (((HWConfig_command)((FrameworkElement)sender).Tag).Press)
                {
                    ((HWConfig_command)((FrameworkElement)sender).Tag).Press = false;
                    ((HWConfig_command)((FrameworkElement)sender).Tag).Click();
                }
            }
            catch (Exception ex)
            {
                owner.Sim.DisplayException(ex);
            }
        }
    }

    public class HWConfig_cmd_delete : HWConfig_command
    {
        public HWConfig_cmd_delete(HWConfig Owner) : base(Owner) { }
        
        /// <summary>
        /// Clears the type list's selection rather than the slot itself. The module is removed when
        /// SelectionChanged maps the null type to a null module.
        /// </summary>
        public override void Click()
        {
            (((HWConfigTool)owner.ToolWnd).list).SelectedItem = null;
        }

        public override void updateTool()
        {
            Enable = owner.slots.SelectedItem != null && ((HWslot)owner.slots.SelectedItem).Module != null;
        }

    }

    public class HWConfig_cmd_moveleft : HWConfig_command
    {
        public HWConfig_cmd_moveleft(HWConfig Owner) : base(Owner) { }

        public override void Click()
        {
            // Swaps modules with the slot at index slotNr - 1 in Sim.HWslots, so slot numbers are
            // used as list positions. For example, if slot 3 holds module A and slot 2 is empty,
            // then slot 2 gets A, slot 3 becomes empty, and the selection moves to slot 2.
            HWslot cur = (HWslot)owner.slots.SelectedItem;
            HWslot n = owner.Sim.HWslots[(int)cur.slotNr - 1];

            HWmodule tmp = n.Module;
            n.Module = cur.Module;
            cur.Module = tmp;

            // Each module's Slot back-reference is rewritten after the swap; without this, a
            // module would still point at its old slot.
            if (n.Module != null)
                n.Module.Slot = n;

            if (cur.Module != null)
                cur.Module.Slot = cur;

            owner.slots.SelectedItem = n;

            owner.ToolWnd.updateTools();
        }

        public override void updateTool()
        {
            HWslot cur = (HWslot)owner.slots.SelectedItem;

            if (cur == null)
            {
                Enable = false;
                return;
            }

            // Slot 0 is disabled, so Click never indexes position -1.
            Enable = cur.slotNr > 0 && cur.Module != null;
        }
    }

    public class HWConfig_cmd_moveright : HWConfig_command
    {
        public HWConfig_cmd_moveright(HWConfig Owner) : base(Owner) { }

        public override void Click()
        {
            HWslot cur = (HWslot)owner.slots.SelectedItem;
            // This mirrors the move-left swap, but uses the slot at index slotNr + 1.
            HWslot n = owner.Sim.HWslots[(int)cur.slotNr + 1];

            HWmodule tmp = n.Module;
            n.Module = cur.Module;
            cur.Module = tmp;

            if (n.Module != null)
                n.Module.Slot = n;

            if (cur.Module != null)
                cur.Module.Slot = cur;

            owner.slots.SelectedItem = n;

            owner.ToolWnd.updateTools();
        }

        public override void updateTool()
        {
            HWslot cur = (HWslot)owner.slots.SelectedItem;

            if (cur == null)
            {
                Enable = false;
                return;
            }

            // The last slot is disabled; with 8 slots, slot 7 cannot move right, so Click never
            // indexes past the end.
            Enable = cur.slotNr < owner.Sim.HWslots.Count - 1 && cur.Module != null;
        }
    }
}
