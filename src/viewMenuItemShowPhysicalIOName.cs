/*
 * Checkable menu item that toggles the simulator's DisplayPhysicalIONamePrg flag, with its header
 * bound through LngConv to the ShowPhysicalIOName text.
 */
using System;
using System.Windows.Controls;
using System.Windows;



namespace plcsim
{
	public class viewMenuItemShowPhysicalIOName: MenuItem
	{
		private editWnd Owner
		{
			get;
			set;
		}

		public viewMenuItemShowPhysicalIOName(editWnd owner)
		{
			Owner = owner;
			this.SetBinding(HeaderedItemsControl.HeaderProperty, LngConv.GetBinding(Owner.Sim, "Lng", "ShowPhysicalIOName"));
			IsChecked = Owner.Sim.DisplayPhysicalIONamePrg;
		}

		protected override void OnClick()
		{
			base.OnClick();
			try
			{
				// Inverts the flag and then sets the check mark to the same new value.
				IsChecked = Owner.Sim.DisplayPhysicalIONamePrg = !Owner.Sim.DisplayPhysicalIONamePrg;
			}
			catch (Exception Ex)
			{
				Owner.Sim.DisplayException(Ex);
			}
		}
	}
}
