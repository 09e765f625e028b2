/*
 * Runs a modal dialog for creating a variable, where the user picks a datatype, whether the
 * variable is local or global, and optionally a physical I/O name. The typed constructor fills the
 * list of types the user can switch to, and DoModal shows the dialog and returns cancel, global or
 * local. While the dialog is open, leaving the I/O box or picking a type from the menu resolves
 * the typed name into RelatedIO through the simulator's I/O generators. The local/global choice is
 * a static field, so it carries over from one dialog to the next.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;

namespace plcsim
{
	// Dialog for creation of a new variable
	public partial class CreateVariableDlg : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Result of DoModal; cancel is also what comes back when the window is closed without OK.
		/// </summary>
		public enum returnValues
		{
			cancel = 0,
			global = 1,
			local = 2
		}

		public CreateVariableDlg()
		{
			InitializeComponent();

			LocalOK = true;
			GlobalOK = true;
		}
		
		/// <summary>
		/// Binds the title, makes the dialog its own binding source, and preselects Type with name
		/// filled in.
		/// </summary>
		public CreateVariableDlg(datatype Type, string name)
		{
			InitializeComponent();

			SetBinding(TitleProperty, LngConv.GetBinding(Type.Sim, "Lng", "CreateVariableTitle"));
			DataContext = this;

			LocalOK = true;
			GlobalOK = true;

			selType = type = Type;
			// The fields raise nothing, and the data context is already set.
			OnPropertyChanged("SelType");
			OnPropertyChanged("Type");

			// Type always comes first, followed by every other datatype that
			// canGetAlternateIO(Type) accepts, so Type itself is never listed twice.
			List<datatype> typeList = new List<datatype>();
			typeList.Add(Type);
			foreach (datatype t in Type.Sim.Datatypes)
				if ((t != Type) && t.canGetAlternateIO(Type))
					typeList.Add(t);
			types = typeList;
			OnPropertyChanged("types");

			Name.Text = name;
 		}

		public returnValues returnValue;

		/// <summary>
		/// Callers may set LocalOK and GlobalOK before this call; those auto-properties raise
		/// nothing, so the notifications here refresh the bindings that depend on them.
		/// </summary>
		public returnValues DoModal()
		{
			// Reset first, so a dialog closed by Cancel or the window frame returns cancel.
			returnValue = returnValues.cancel;

			OnPropertyChanged("LocalOK");
			OnPropertyChanged("GlobalOK");
			OnPropertyChanged("ShowLocalGlobal");
			OnPropertyChanged("GlobalIsSelected");

			// The physical I/O box only matters for a global variable, so it only gets the focus
			// then.
			if (GlobalIsSelected)
				FocusHelper.Focus(PhysicalEdit);

			ShowDialog();

			return returnValue;
		}

		datatype type;
		public datatype Type
		{
			get { return type; }
		}

		public List<datatype> types { get; set; }

		public bool LocalOK { get; set; }

		public bool GlobalOK { get; set; }

		/// <summary>
		/// The local/global choice is offered only when both kinds are allowed and the simulator is
		/// not in SimpleMode.
		/// </summary>
		public bool ShowLocalGlobal
		{
			get { return LocalOK && GlobalOK && !Type.Sim.SimpleMode; }
		}


		/// <summary>
		/// Static, so every dialog instance reads and writes the same choice.
		/// </summary>
		static int localGlobalSelect;

		public int LocalGlobalSelect
		{
			get { return localGlobalSelect; }
			set
			{
				if (localGlobalSelect != value)
				{
					localGlobalSelect = value;
					OnPropertyChanged("LocalGlobalSelect");
					OnPropertyChanged("GlobalIsSelected");
				}
			}
		}

		/// <summary>
		/// With the choice shown, global means localGlobalSelect == 1. Otherwise GlobalOK alone
		/// decides; for example, in SimpleMode with GlobalOK true the variable is global.
		/// </summary>
		public bool GlobalIsSelected
		{
			get { return ShowLocalGlobal ? localGlobalSelect == 1 : GlobalOK; }
		}

		datatype selType;
		public datatype SelType
		{
			get { return selType; }
			set
			{
				if (selType != value)
				{
					selType = value;
					OnPropertyChanged("SelType");
				}
			}
		}

		IO relatedIO;
		public IO RelatedIO
		{
			get { return relatedIO; }
			set
			{
				if (relatedIO != value)
				{
					relatedIO = value;
					OnPropertyChanged("RelatedIO");
				}
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		/// <summary>
		/// Resolves PhysicalEdit.Text against the generators in order, and the first one that
		/// returns an I/O decides. An exact type match is used as it is. Otherwise the I/O's
		/// alternate for selType is used, and if there is none, a message naming both types is
		/// shown and the result is null. An empty box clears RelatedIO silently.
		/// </summary>
		private void findRelatedIO()
		{
			if (PhysicalEdit.Text == "")
			{
				RelatedIO = null;
				return;
			}

			foreach (physicalIOgenerator gen in type.Sim.IO_generator)
			{
				IO io = gen.getIO(PhysicalEdit.Text);
				if (io != null)
				{
					if (io.Type == selType)
						RelatedIO = io;
					else
					{
						IO alt = io.getAlternateIO(selType);
						if (alt != null)
							RelatedIO = alt;
						else
						{
							MessageBox.Show(string.Format("Det I/O du angav har fel datatyp ({0}) för denna variabel ({1})", io.Type.Name, selType.Name), "Fel datatyp");
							RelatedIO = null;
						}
					}
					return;
				}
			}
			// Reached only when no generator knows the name.
			MessageBox.Show("Det finns inget I/O med det angivna namnet");
			RelatedIO = null;
		}

		private void PhysicalEdit_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				findRelatedIO();
			}
			catch (Exception ex)
			{
				type.Sim.DisplayException(ex);
			}
		}

		private void TypeName_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				ContextMenu menu = (ContextMenu)((FrameworkElement)sender).FindName("TypeMenu");
				menu.PlacementTarget = (UIElement)((FrameworkElement)sender).FindName("TypeName");
				menu.IsOpen = true;
			}
			catch (Exception ex)
			{
				type.Sim.DisplayException(ex);
			}
		}

		private void TypeMenu_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Menu item headers hold datatype objects, and the I/O is resolved again because a
				// new type can change which alternate fits.
				SelType = (datatype)((MenuItem)e.OriginalSource).Header;
				findRelatedIO();
			}
			catch (Exception ex)
			{
				type.Sim.DisplayException(ex);
			}
		}

		private void OK_Click(object sender, RoutedEventArgs e)
		{
			// A local variable never keeps an I/O link, so the text and RelatedIO are cleared
			// before closing.
			returnValue = GlobalIsSelected ? returnValues.global : returnValues.local;
			if (returnValue == returnValues.local)
			{
				PhysicalEdit.Text = "";
				RelatedIO = null;
			}
			this.Close();
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void TypeNameBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Opens the type menu anchored on the TypeName element, both looked up by name
				// from the sender's name scope, exactly as the mouse-up handler does.
				ContextMenu menu = (ContextMenu)((FrameworkElement)sender).FindName("TypeMenu");
				menu.PlacementTarget = (UIElement)((FrameworkElement)sender).FindName("TypeName");
				menu.IsOpen = true;
			}
			catch (Exception ex)
			{
				type.Sim.DisplayException(ex);
			}
		}
	}
}
