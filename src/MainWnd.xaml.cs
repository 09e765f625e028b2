/*
 * Code-behind for the simulator's main WPF window. It reads and writes all its state through the
 * shared PLCsim instance. Tree selections and the simple-mode controls choose which editor the
 * simulator shows. Three image-pair buttons act only on a press and release that stay on the
 * button. Program files begin with a six-byte header, followed by data that passes through a chain
 * of stream, crypt and filter wrappers. Handlers send unexpected exceptions to
 * Sim.DisplayException, so a failing action shows an error instead of ending the application.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DrasaRia.PLFile;
using Microsoft.Win32;
using System.IO;


namespace plcsim
{
    /// <summary>
    /// Interaction logic for MainWnd.xaml
    /// </summary>
    public partial class MainWnd : Window
    {
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, long dwNewLong);

	/// <summary>
	/// The simulator this window works on; the Sim property returns this same reference.
	/// </summary>
	private PLCsim sim;

	public MainWnd(PLCsim sim, IntPtr parent)
	{
		this.sim = sim;
		InitializeComponent();
		// Setting the native parent handle as Owner ties this WPF window to a window that WPF does
		// not manage.
		WindowInteropHelper helper = new WindowInteropHelper(this);
		helper.Owner = parent;

		Closing += new System.ComponentModel.CancelEventHandler(MainWnd_Closing);
		Closed += new EventHandler(MainWnd_Closed);
		// Menu bindings resolve their paths against the simulator.
		Menu.DataContext = Sim;
	}

	private void MainWnd_Closed(object sender, EventArgs e)
	{
		try
		{
			// Clears the simulator's reference to this window once it has closed.
			sim.Wnd = null;
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	private void MainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
	{
		try
		{
			// Closing is cancelled every time. When notifyClose returns true the window is hidden,
			// so the same instance can be shown again; when it returns false the window stays
			// visible.
			e.Cancel = true;
			if (sim.notifyClose())
			{
				Visibility = Visibility.Hidden;
			}
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}


	public PLCsim Sim
	{
		get
		{
			return sim;
		}
	}

	public void MergeResourceDictionary(string dictionaryUri)
	{
		Uri Resources = new Uri(dictionaryUri, UriKind.Relative);
		// LoadComponent loads the compiled XAML at the relative URI, and merging it makes its keys
		// available to resource lookups in this window.
		ResourceDictionary Res = (ResourceDictionary)Application.LoadComponent(Resources);
		this.Resources.MergedDictionaries.Add(Res);
	}

	private void EditSelect_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
	{
		try
		{
			// Fixed tree nodes are TreeViewItems told apart by Name; other selections arrive as
			// data objects such as task or pou_subitem. For example, selecting the node named
			// "Tasks" installs a TaskListEdit, and any unmatched selection clears the editor.
			TreeViewItem SelectedItem = e.NewValue as TreeViewItem;
			if (SelectedItem != null)
			{
				if (SelectedItem.Name == "Globals")
				{
					Sim.Editor = new Symbolic(Sim, null, Sim.GlobalVariables);
				}
				else if (SelectedItem.Name == "Tasks")
				{
					Sim.Editor = new TaskListEdit(Sim);
				}
				else if (SelectedItem.Name == "POU")
				{
					Sim.Editor = new PrgListEdit(Sim);
				}
				else if (SelectedItem.Name == "HWconfig")
				{
					Sim.Editor = new HWConfig(Sim);
				}
				else
				{
					Sim.Editor = null;
				}
			}
			else
			{
				task Task = e.NewValue as task;
				if (Task != null)
				{
					Sim.Editor = new TaskEdit(Sim, Task);
				}
				else
				{
					pou_subitem pou_subitem = e.NewValue as pou_subitem;
					if (pou_subitem != null)
					{
						Sim.Editor = pou_subitem.edit();
					}
					else
					{
						Sim.Editor = null;
					}
				}
			}
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	/// <summary>
	/// Set on press and cleared on leave, so a release opens the menu only when the press began on
	/// this button and the pointer never left it. The run and save buttons follow the same pattern.
	/// </summary>
	private bool menuButtonPress;
	private void MenuButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		menuButtonPress = true;
		MenuButton_active.Visibility = Visibility.Visible;
		MenuButton_inactive.Visibility = Visibility.Hidden;
	}

	private void MenuButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
	{
		menuButtonPress = false;
		MenuButton_inactive.Visibility = Visibility.Visible;
		MenuButton_active.Visibility = Visibility.Hidden;
	}

	private void MenuButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		if (menuButtonPress)
		{
			menuButtonPress = false;
			MenuButton_inactive.Visibility = Visibility.Visible;
			MenuButton_active.Visibility = Visibility.Hidden;
			Menu.IsOpen = true;
		}
	}

	private bool runButtonPress;
	private void RunButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		try
		{
			// A press registers only while run changes are allowed. The flag is checked again at
			// release because it may change in between.
			if (Sim.AllowRunUIchange)
			{
				runButtonPress = true;
				RunButton_active.Visibility = Visibility.Visible;
				RunButton_inactive.Visibility = Visibility.Hidden;
			}
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	private void RunButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
	{
		try
		{
			runButtonPress = false;
			RunButton_inactive.Visibility = Visibility.Visible;
			RunButton_active.Visibility = Visibility.Hidden;
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	private void RunButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		try
		{
			if (runButtonPress)
			{
				runButtonPress = false;
				RunButton_inactive.Visibility = Visibility.Visible;
				RunButton_active.Visibility = Visibility.Hidden;
				if (Sim.AllowRunUIchange)
				{
					// Any mode other than stop switches to stop; only stop switches to simulate.
					Sim.Run = Sim.Run == PLCsim.runModes.stop ? PLCsim.runModes.simulate : PLCsim.runModes.stop;
				}
			}
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	private bool saveButtonPress;
	private void SaveButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		try
		{
			saveButtonPress = true;
			SaveButton_active.Visibility = Visibility.Visible;
			SaveButton_inactive.Visibility = Visibility.Hidden;
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	private void SaveButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
	{
		try
		{
			saveButtonPress = false;
			SaveButton_inactive.Visibility = Visibility.Visible;
			SaveButton_active.Visibility = Visibility.Hidden;
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	private void SaveButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		try
		{
			if (saveButtonPress)
			{
				saveButtonPress = false;
				SaveButton_inactive.Visibility = Visibility.Visible;
				SaveButton_active.Visibility = Visibility.Hidden;
				Menu_File_Save_Click(sender, e);
			}
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}

	}

	private void Menu_File_Open_Click(object sender, RoutedEventArgs e)
	{
		OpenFileDialog diag = new OpenFileDialog();
		diag.AddExtension = true;
		diag.DefaultExt = ".lwplc";
		diag.CheckFileExists = true;
		// The filter's description text is localized; the pattern stays *.lwplc.
		diag.Filter = Sim.Lng.GetString("PLCprogram") + " (*.lwplc)|*.lwplc";
		if (diag.ShowDialog().Value)
		{
			Stream f = null;
			try
			{
				f = diag.OpenFile();
				int i;
				for (i = 0; i < 6; i++)
				{
					char c = (char)f.ReadByte();
					if ("P&LPLC"[i] != c)
					{
						// A first byte of '"' marks the older format, which gets its own message.
						if (i == 0 && c == '"')
						{
							MessageBox.Show(Sim.Lng.GetString("Err_LoadOldFormat"));
						}
						else
						{
							MessageBox.Show(Sim.Lng.GetString("Err_LoadUnknownFormat"));
						}
						return;
					}
				}
				if (i == 6)
				{
					// Sim.load reads through the outer filter, which sits on the crypt layer,
					// which sits on the stream over f. The file is closed before status is
					// checked, and bit 0 of status flags an error; in that case errorText is shown
					// and FileName keeps its previous value.
					using (plfile_load file = new plfile_load_filter(new plf_load_crypt(new plf_load_stream(f))))
					{
						Sim.load(file);
						file.Close();
						if ((file.status & 1u) != 0)
						{
							MessageBox.Show(file.errorText);
						}
						else
						{
							sim.FileName = diag.FileName;
						}
					}
				}
			}
			catch (System.IO.IOException ex)
			{
				MessageBox.Show(String.Format(Sim.Lng.GetString("Err_Load"), ex.Message));
			}
			catch (Exception Ex)
			{
				Sim.DisplayException(Ex);
			}
			finally
			{
				// Also where the header is rejected or its read throws.
				if (f != null)
					f.Close();
			}
		}
		// Runs after every open attempt, including a cancelled dialog, a rejected header or a
		// failed load.
		sim.UpdateTestOK();
	}

	private void Menu_File_Save_Click(object sender, RoutedEventArgs e)
	{
		// With no current file name, Save behaves as Save As.
		if (sim.FileName == null || sim.FileName == "")
		{
			Menu_File_SaveAs_Click(sender, e);
		}
		else
		{
			try
			{
				// FileMode.Create truncates any existing file. The header is written raw before
				// the wrapper chain, matching what the open path checks.
				Stream f = new FileStream(sim.FileName, FileMode.Create, FileAccess.Write);
				for (int i = 0; i < 6; i++)
				{
					f.WriteByte((byte)("P&LPLC"[i]));
				}
				using (plfile_save file = new plfile_save_filter(new plf_save_crypt(new plf_save_stream(f))))
				{
					Sim.save(file);
					file.Close();
					if ((file.status & 1u) != 0)
					{
						MessageBox.Show(file.errorText);
					}
				}
			}
			catch (System.IO.IOException ex)
			{
				MessageBox.Show(String.Format(Sim.Lng.GetString("Err_Save"), ex.Message));
			}
			catch (Exception Ex)
			{
				Sim.DisplayException(Ex);
			}
		}
	}

	private void Menu_File_SaveAs_Click(object sender, RoutedEventArgs e)
	{
		SaveFileDialog diag = new SaveFileDialog();
		diag.AddExtension = true;
		diag.DefaultExt = ".lwplc";
		diag.CheckPathExists = true;
		diag.Filter = "PLC-program (*.lwplc)|*.lwplc";
		if (diag.ShowDialog().Value)
		{
			try
			{
				Stream f = diag.OpenFile();
				for (int i = 0; i < 6; i++)
				{
					f.WriteByte((byte)("P&LPLC"[i]));
				}
				using (plfile_save file = new plfile_save_filter(new plf_save_crypt(new plf_save_stream(f))))
				{
					Sim.save(file);
					file.Close();
					if ((file.status & 1u) != 0)
					{
						MessageBox.Show(file.errorText);
					}
					else
					{
						// FileName changes only on a successful save, so later Save commands write
						// to the new file.
						sim.FileName = diag.FileName;
					}
				}
			}
			catch (System.IO.IOException ex)
			{
				MessageBox.Show(String.Format(Sim.Lng.GetString("Err_Save"), ex.Message));
			}
			catch (Exception Ex)
			{
				Sim.DisplayException(Ex);
			}
		}
	}

	private void Menu_File_Print_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			Sim.Editor.print();
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	private void PLCsim_Mainwnd_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
	{
		try
		{
			if (!e.Handled)
			{
				// Modifiers must be exactly Control, so Ctrl+Shift+S does not match. Unmatched
				// keys go to the current editor's tool window, and this method leaves e.Handled
				// unchanged for them.
				if (e.Key == System.Windows.Input.Key.O && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control)
				{
					Menu_File_Open_Click(sender, e);
					e.Handled = true;
				}
				else if (e.Key == System.Windows.Input.Key.S && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control)
				{
					Menu_File_Save_Click(sender, e);
					e.Handled = true;
				}
				else if (e.Key == System.Windows.Input.Key.N && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control)
				{
					Menu_File_New_Click(sender, e);
					e.Handled = true;
				}
				else if ((sim.Editor != null) && (sim.Editor.ToolWnd != null))
				{
					sim.Editor.ToolWnd.Tool_KeyDown(sender, e);
				}
			}
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	private void Menu_File_New_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			// A new program is started only when the user answers Yes.
			if (MessageBox.Show(Sim.Lng.GetString("NewProgramText"), Sim.Lng.GetString("NewProgramTitle"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				sim.fileNew();
			}
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	private void SimpleMode_Program_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		try
		{
			// The clicked element's Tag must hold a prg; any other Tag makes the cast throw, which
			// the catch reports.
			prg p = (prg)((FrameworkElement)sender).Tag;
			Sim.Editor = p.Language.edit();
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}


	}

	private void SimpleMode_GlobalVar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		try
		{
			Sim.Editor = new Symbolic(Sim, null, Sim.GlobalVariables);
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}

	private void Menu_Transfer_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			// Sends the transfer to whichever transfer routine the simulator currently selects.
			Sim.Current_transferRoutine.Transfer();
		}
		catch (Exception Ex)
		{
			Sim.DisplayException(Ex);
		}
	}
    }
}
