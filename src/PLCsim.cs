/*
 * Holds the whole state of a PLC simulation (data types, global variables, programs, tasks,
 * hardware slots, plugins and the run mode) and exposes it through change-notifying properties for
 * the UI. Init registers the bool and int types, then reads a configuration string that can switch
 * on advanced mode, create hardware slots or load plugin assemblies. fileNew or load then fill the
 * project, and save writes it back in the same block format. setRunMode moves between stop,
 * simulate and monitor, preparing or tearing down IO, programs and hardware modules, while
 * simulate steps IO generators and tasks by a time delta. Virtual members with empty or constant
 * bodies (run-mode requests, settings, creator and test identity, IO configuration) are left for a
 * subclass to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Globalization;

using System.Collections.ObjectModel;

using DrasaRia.PLFile;

namespace plcsim
{
    /// <summary>
    /// Class for overall class for PLC Simulator
    /// </summary>
    public class PLCsim : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Constructor for PLC Simulator Class
        /// </summary>
        /// <param name="parentWindow">The parent window for UI</param>
        public PLCsim(IntPtr parentWindow)
        {
            // The language resources are set up first, because the error texts and the window
            // title below are all fetched through Lng.
            lng = new LngInfo(this, "plcsim.res", typeof(PLCsim).Assembly);
            this.parentWindow = parentWindow;
        }

        /// <summary>
        /// Used only by openWnd, which hands it to MainWnd when it first creates the window.
        /// </summary>
        private IntPtr parentWindow;

        /// <summary>
        /// Parses the start-up configuration as a sequence of entries, each an identifier
        /// optionally followed by a {...} block. Plugin failures are collected in the parser and
        /// shown together in one message box at the end. Any other exception stops the rest of the
        /// parsing and is shown on its own.
        /// </summary>
        protected void Init(string init)
        {
            try
            {
                // The two built-in types are registered before any plugin entry is processed, so
                // plugin constructors can already find them through getDatatype or Type_bool and
                // Type_int.
                datatypes.Add(type_bool = new datatype_bool(this));
                datatypes.Add(type_int = new datatype_int(this));
                // With the base GetConfigString, which returns null, this comparison is false, so
                // the name display starts off; the DisplayPhysicalIONamePrg setter stores the
                // value back as "1" or "0" under the same key.
                displayPhysicalIONamePrg = GetConfigString("PLCSIM_ViewPhysicalIONames") == "1";

                plfile_load_string f = new plfile_load_string(init);

                string initName;
                plfile_load b;

                while (f.findNext())
                {
                    initName = f.readId();
                    // An entry without a block still gets an empty loader, so the branches below
                    // and the Close call at the end work the same either way.
                    b = (f.findNextChar() == '{') ? f.startBlock(true) : new plfile_load_string("");

                    if (initName == "_ADVANCED_")
                    {
                        SimpleMode = false;
                    }
                    else if (initName == "_HWCONFIG_")
                    {
                        // Replaces the slot list with one slot per index. The slot count is the
                        // first unsigned value in the block, and the slots are numbered from 0: a
                        // size of 4 gives slots 0, 1, 2 and 3.
                        HWConfig = true;
                        hwslots = new ObservableCollection<HWslot>();

                        uint size = b.readUI32();
                        for (uint a = 0; a < size; a++)
                        {
                            hwslots.Add(new HWslot(this, a));
                        }

                        IOcopyInput.Add(new IOcopyArea(hwConfigStartIn, false));
                        IOcopyOutput.Add(new IOcopyArea(hwConfigStartOut, false));
                    }
                    else
                    {
                        try
                        {
                            // Any other identifier names a plugin assembly. Its entry class must
                            // be plcsim.<name>.Main, matched case-sensitively and throwing if
                            // absent. It is built with this simulator and the entry's block as
                            // constructor arguments.
                            Assembly dll = Assembly.Load(initName);
                            if (dll == null)
                                throw new Exception(Lng.GetString("Err_DllNotFound"));

                            Type pluginType = dll.GetType("plcsim." + initName + ".Main", true, false);
                            PLCsimPlugin plugin = (PLCsimPlugin)Activator.CreateInstance(pluginType, new object[] { this, b });

                            // Bit 0 of status is the error flag. A plugin whose own block reported
                            // an error is constructed but not kept in the plugin list.
                            if (((b.status & 1) == 0))
                                plugins.Add(plugin);
                        }
                        catch (Exception e)
                        {
                            // The failure is recorded in the parser rather than thrown, so the
                            // remaining entries are still processed.
                            f.error(string.Format(Lng.GetString("Err_PluginFail"), initName, e.ToString()));
                        }
                    }

                    // Closed for every entry, including the empty loader of a block-less one.
                    b.Close();
                }

                // All errors recorded during parsing, plugin failures included, are shown at once.
                if ((f.status & 1) > 0)
                {
                    System.Windows.MessageBox.Show(f.errorText);
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format(lng.GetString("Err_InitFail"), e.ToString()));
            }
        }

        /// <summary>
        /// Hook run by fileNew right after clearing, so a subclass can put initial content in
        /// place; the base version adds nothing.
        /// </summary>
        protected virtual void fileNewLoad()
        {
        }

        public void fileNew()
        {
            clear();

            // If the hook throws, its partial content is cleared again, so the project starts
            // empty and the default below can still apply.
            try { fileNewLoad(); }
            catch (Exception) { clear(); }

            // Only when the project is still empty and exactly one language is registered are a
            // task named Task and a program named Program created, with language_types[0] as the
            // program's language.
            if (tasks.Count == 0 && prgs.Count == 0 && language_types.Count == 1)
            {
                task defaultTask = new task(this);
                prg defaultPrg = new prg(language_types[0]);

                defaultTask.Name = "Task";
                defaultPrg.Name = "Program";

                // The same program object goes into the project-wide Prgs list and into the task's
                // own list.
                Prgs.Add(defaultPrg);
                defaultTask.Prgs.Add(defaultPrg);

                tasks.Add(defaultTask);

                // The editor is opened only when a main window exists; otherwise openWnd opens it
                // later.
                if (wnd != null)
                    Editor = tasks[0].Prgs[0].Language.edit();
            }

            // A new project is stamped with the current creator and test identity from the hooks,
            // which return empty strings in the base class. FileName is blanked so WindowTitle
            // shows no file.
            OriginalCreatorId = CurrentCreatorId();
            OriginalCreatorName = CurrentCreatorName();
            OriginalTestId = CurrentTestId();
            FileName = "";

            UpdateTestOK();
        }

        /// <summary>
        /// Creates the main window on first use, and every plugin merges its resources into it
        /// once, at that creation; later calls reuse the same window.
        /// </summary>
        public void openWnd()
        {
            if (wnd == null)
            {
                wnd = new MainWnd(this, parentWindow);
                foreach (PLCsimPlugin plugin in plugins)
                    plugin.mergeResources(wnd);
            }

            // These run on every call, so an already open window is also brought to the front.
            wnd.Show();
            wnd.BringIntoView();
            wnd.Activate();

            // The first task's first program is reopened in the editor when there is one; the
            // message line is then cleared.
            if (tasks.Count > 0 && tasks[0].Prgs.Count > 0)
                Editor = tasks[0].Prgs[0].Language.edit();

            wnd.MsgText.Text = "";
        }

        public void closeWnd()
        {
            if (wnd != null)
                wnd.Close();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Hooks a host can override to veto or react to closing; the base versions always agree.
        /// </summary>
        public virtual bool allowClose()
        {
            return true;
        }

        public virtual bool notifyClose()
        {
            return true;
        }

        /// <summary>
        /// Project content. Tasks are emptied in place and programs replaced by clear, and both are
        /// refilled by fileNew or load; Init rebuilds the slot list when a hardware configuration
        /// is declared.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<task> tasks
            = new System.Collections.ObjectModel.ObservableCollection<task>();

        private System.Collections.ObjectModel.ObservableCollection<prg> prgs
            = new System.Collections.ObjectModel.ObservableCollection<prg>();

        private System.Collections.ObjectModel.ObservableCollection<HWslot> hwslots
            = new System.Collections.ObjectModel.ObservableCollection<HWslot>();

        private System.Collections.ObjectModel.ObservableCollection<HWmodule_type> hwmodule_types
            = new System.Collections.ObjectModel.ObservableCollection<HWmodule_type>();

        private string originalCreatorId = "";
        private string originalCreatorName = "";
        private string originalTestId = "";

        protected MainWnd wnd;
        public MainWnd Wnd
        {
            get { return wnd; }

            set
            {
                if (wnd != value)
                {
                    wnd = value;
                    OnPropertyChanged("Wnd");
                }
            }
        }

        protected editWnd editor;
        public editWnd Editor
        {
            get { return editor; }

            set
            {
                if (editor != value)
                {
                    editor = value;
                    OnPropertyChanged("Editor");
                }
            }
        }

        public List<physicalIOgenerator> IO_generator = new List<physicalIOgenerator>();
        /// <summary>
        /// Volatile so that the wait loop in setRunMode's stop case sees a change made by another
        /// thread.
        /// </summary>
        public volatile bool isSimulating = false;

        public enum runModes { stop, simulate, monitor };

        private runModes run = runModes.simulate;

        public runModes Run
        {
            get { return run; }
            // Setting Run only forwards the request to trySetRunMode, whose base version is empty;
            // the stored mode itself changes only through setRunMode.
            set
            {
                if (run != value)
                    trySetRunMode(value);
            }
        }

        public bool IsRunning
        {
            // Monitor counts as running, as does simulate.
            get { return run != runModes.stop; }
        }

        private bool allowRunUIchange = true;
        public bool AllowRunUIchange
        {
            // In monitor mode the UI may always change the run mode, whatever setRunMode last
            // allowed.
            get { return allowRunUIchange || run == runModes.monitor; }
        }

        /// <summary>
        /// Internal function to change run-mode
        /// </summary>
        /// <param name="runMode">Requested new mode</param>
        /// <param name="allowRunUI">Weater or not the user can override the change with the UI</param>
        public void setRunMode(runModes runMode, bool allowRunUI)
        {
            // The effective flag is captured before any change, so the notification at the end
            // fires only when the combined value (flag or monitor mode) really changed. Example:
            // with the flag false, monitor reads true; switching to stop with the flag still false
            // makes it false, and a change is raised.
            bool oldRunUIchange = AllowRunUIchange;

            if (allowRunUIchange != allowRunUI)
                allowRunUIchange = allowRunUI;

            if (run != runMode)
            {
                // When leaving monitor, for any target mode, monitoring on the loaded transfer
                // routine is ended first.
                if (run == runModes.monitor)
                    Current_transferRoutine.EndMonitor();

                switch (runMode)
                {
                    case runModes.stop:
                        // run is stored as stop before the wait, so IsRunning and PrintOrRun
                        // already read false. The loop then sleeps 1 ms at a time until
                        // isSimulating reads false, and only after that is any state reset.
                        run = runMode;
                        while (isSimulating) // Hack to stop simulation first
                            System.Threading.Thread.Sleep(1);

                        // Teardown resets global values, stops programs and IO generators, and
                        // clears every slot's error flag and the overall hardware error flag.
                        foreach (IO io in globalVariables)
                            io.clear();

                        foreach (prg p in prgs)
                            p.stopSim();

                        foreach (physicalIOgenerator ph in IO_generator)
                            ph.stopSim();

                        foreach (HWslot hws in hwslots)
                            hws.Error = false;

                        HWConfigError = false;

                        break;

                    case runModes.simulate:
                        // Focus is moved to the menu button when possible; any exception,
                        // including one from a missing window, is ignored.
                        try { FocusHelper.Focus(wnd.MenuButton); }
                        catch (Exception) { }

                        // Set-up order: generators start, global variables get fresh instance data
                        // with argument 0, and each program sets up its IO instances. run is set
                        // to simulate only after all of this, including the hardware check.
                        foreach (physicalIOgenerator ph in IO_generator)
                            ph.startSim();

                        foreach (IO io in globalVariables)
                            io.initInstData(0);

                        foreach (prg p in prgs)
                            p.initIOinst();

                        if (hwConfig)
                        {
                            try
                            {
                                // The ranges start empty, with start at uint.MaxValue and end at
                                // 0. The first module with IO in a direction sets both, and a
                                // direction with no IO keeps start greater than end.
                                hwConfigStartIn = hwConfigStartOut = uint.MaxValue;
                                hwConfigEndIn = hwConfigEndOut = 0;

                                // The IO configuration from IOConfig is read in slot order; each
                                // slot takes an optional module id and an optional block.
                                plfile_load_string hw = new plfile_load_string(IOConfig());
                                try
                                {
                                    foreach (HWslot hws in hwslots)
                                    {
                                        string module = hw.readOptionalId();
                                        // A slot without a block in the configuration gets an
                                        // empty loader, so startSim still has something to read.
                                        plfile_load s = (hw.findNextChar() == '{') ? hw.startBlock(false) : new plfile_load_string("");
                                        try
                                        {
                                            // An empty slot is an error only if the configuration
                                            // names a module for it. A module with no configured
                                            // id, or with a different type id, is marked and its
                                            // IO ranges are zeroed so it adds nothing to the
                                            // totals.
                                            if (hws.Module == null)
                                            {
                                                hws.Error = (module != null);
                                            }
                                            else if (module == null || module != hws.Module.Type.TypeId)
                                            {
                                                hws.Error = true;
                                                hws.Module.IOstartIn = 0;
                                                hws.Module.IOcountIn = 0;
                                                hws.Module.IOstartOut = 0;
                                                hws.Module.IOcountOut = 0;
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    hws.Error = false;
                                                    // A matching module starts simulating with its
                                                    // block. If that reports an error (status bit 0) or
                                                    // throws, the slot is marked and its ranges are
                                                    // zeroed the same way.
                                                    hws.Module.startSim(s);

                                                    if ((s.status & 1) == 0)
                                                    {
                                                        // The totals are the lowest start and the highest
                                                        // start plus count over all modules with IO in that
                                                        // direction. Example: inputs at 0 with count 8 and
                                                        // at 16 with count 4 give HWConfigStartIn 0 and
                                                        // HWConfigEndIn 20, one past the last address.
                                                        if (hws.Module.IOcountIn > 0)
                                                        {
                                                            if (hwConfigStartIn > hws.Module.IOstartIn) hwConfigStartIn = hws.Module.IOstartIn;
                                                            if (hwConfigEndIn < hws.Module.IOstartIn + hws.Module.IOcountIn) hwConfigEndIn = hws.Module.IOstartIn + hws.Module.IOcountIn;
                                                        }
                                                        if (hws.Module.IOcountOut > 0)
                                                        {
                                                            if (hwConfigStartOut > hws.Module.IOstartOut) hwConfigStartOut = hws.Module.IOstartOut;
                                                            if (hwConfigEndOut < hws.Module.IOstartOut + hws.Module.IOcountOut) hwConfigEndOut = hws.Module.IOstartOut + hws.Module.IOcountOut;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        hws.Error = true;
                                                        hws.Module.IOstartIn = 0;
                                                        hws.Module.IOcountIn = 0;
                                                        hws.Module.IOstartOut = 0;
                                                        hws.Module.IOcountOut = 0;
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    hws.Error = true;
                                                    hws.Module.IOstartIn = 0;
                                                    hws.Module.IOcountIn = 0;
                                                    hws.Module.IOstartOut = 0;
                                                    hws.Module.IOcountOut = 0;
                                                }
                                            }
                                        }
                                        finally { if (s != null) s.Dispose(); }

                                        // Any slot error raises the overall flag; within this
                                        // method it is never lowered again, only in the stop case.
                                        if (hws.Error)
                                            HWConfigError = true;
                                    }
                                }
                                finally { if (hw != null) hw.Dispose(); }
                            }
                            catch (Exception)
                            {
                                // If reading the configuration itself fails, the totals are reset
                                // to empty, empty slots are marked, and the overall flag is set.
                                // Slots with modules keep whatever state the loop had given them.
                                hwConfigStartIn = hwConfigStartOut = uint.MaxValue;
                                hwConfigEndIn = hwConfigEndOut = 0;

                                foreach (HWslot hws in hwslots)
                                    if (hws.Module == null)
                                        hws.Error = true;

                                HWConfigError = true;
                            }
                        }

                        run = runMode;
                        break;

                    case runModes.monitor:
                        run = runMode;
                        break;
                }

                // These notifications are raised only when the mode actually changed; PrintOrRun
                // depends on run as well as on IsPrinting.
                OnPropertyChanged("Run");
                OnPropertyChanged("IsRunning");
                OnPropertyChanged("PrintOrRun");
            }

            if (AllowRunUIchange != oldRunUIchange)
                OnPropertyChanged("AllowRunUIchange");
        }

        /// <summary>
        /// Hook for a subclass to accept or refuse a run-mode request made through Run; the base
        /// ignores it.
        /// </summary>
        public virtual void trySetRunMode(runModes runMode)
        {
        }

        private bool isPrinting = false;
        public bool IsPrinting
        {
            get { return isPrinting; }
            set
            {
                if (isPrinting != value)
                {
                    isPrinting = value;
                    OnPropertyChanged("IsPrinting");
                    OnPropertyChanged("PrintOrRun");
                }
            }
        }

        /// <summary>
        /// True while printing or in any mode but stop; both IsPrinting and setRunMode raise its
        /// change.
        /// </summary>
        public bool PrintOrRun
        {
            get { return isPrinting || (run != runModes.stop); }
        }

        /// <summary>
        /// Starts true and is cleared by an _ADVANCED_ entry in Init.
        /// </summary>
        private bool simpleMode = true;

        public bool SimpleMode
        {
            get { return simpleMode; }
            set
            {
                if (simpleMode != value)
                {
                    simpleMode = value;
                    OnPropertyChanged("SimpleMode");
                }
            }
        }

        /// <summary>
        /// Set by a _HWCONFIG_ entry in Init. It decides whether setRunMode checks hardware
        /// modules, whether save writes a hwconfig section, and whether load accepts one without an
        /// error.
        /// </summary>
        private bool hwConfig = false;
        public bool HWConfig
        {
            get { return hwConfig; }
            set
            {
                if (hwConfig != value)
                {
                    hwConfig = value;
                    OnPropertyChanged("HWConfig");
                }
            }
        }

        private bool hwConfigError = false;
        public bool HWConfigError
        {
            get { return hwConfigError; }
            set
            {
                if (hwConfigError != value)
                {
                    hwConfigError = value;
                    OnPropertyChanged("HWConfigError");
                }
            }
        }

        /// <summary>
        /// Hook that supplies the configuration setRunMode compares the slots against: for each
        /// slot in order, an optional module id and block. The base returns an empty string.
        /// </summary>
        public virtual string IOConfig()
        {
            return "";
        }

        /// <summary>
        /// Address totals computed on entering simulate. An end is one past the last address, and a
        /// start greater than its end means no IO in that direction.
        /// </summary>
        private uint hwConfigStartIn;
        public uint HWConfigStartIn { get { return hwConfigStartIn; } }
        private uint hwConfigEndIn;
        public uint HWConfigEndIn { get { return hwConfigEndIn; } }

        private uint hwConfigStartOut;
        public uint HWConfigStartOut { get { return hwConfigStartOut; } }
        private uint hwConfigEndOut;
        public uint HWConfigEndOut { get { return hwConfigEndOut; } }

        public string WindowTitle
        {
            get
            {
                StringBuilder s = new StringBuilder();
                // Built from the localized title, then " - " and the file name when one is set,
                // then the creator name in parentheses when known. With file a and creator B, it
                // reads: title - a (B).
                s.Append(Lng.GetString("WindowTitle"));

                if (!String.IsNullOrEmpty(FileName))
                {
                    s.Append(" - ");
                    s.Append(FileName);
                }

                if (!String.IsNullOrEmpty(OriginalCreatorName))
                {
                    s.Append(" (");
                    s.Append(OriginalCreatorName);
                    s.Append(")");
                }

                return s.ToString();
            }
        }

        public ObservableCollection<task> Tasks
        {
            get { return tasks; }
        }

        public ObservableCollection<prg> Prgs
        {
            get { return prgs; }
        }

        public ObservableCollection<HWslot> HWslots
        {
            get { return hwslots; }
        }

        public ObservableCollection<HWmodule_type> HWmodule_types
        {
            get { return hwmodule_types; }
        }

        public string OriginalCreatorId
        {
            get { return originalCreatorId; }

            set
            {
                if (originalCreatorId != value)
                {
                    originalCreatorId = value;
                    OnPropertyChanged("OriginalCreatorId");
                }
            }
        }

        public string OriginalCreatorName
        {
            get { return originalCreatorName; }

            set
            {
                if (originalCreatorName != value)
                {
                    originalCreatorName = value;
                    OnPropertyChanged("OriginalCreatorName");
                    OnPropertyChanged("WindowTitle");
                }
            }
        }

        public string OriginalTestId
        {
            get { return originalTestId; }

            set
            {
                if (originalTestId != value)
                {
                    originalTestId = value;
                    OnPropertyChanged("OriginalTestId");
                }
            }
        }

        /// <summary>
        /// Hooks for the identity that fileNew stamps on a new project; the base versions return
        /// empty strings.
        /// </summary>
        public virtual string CurrentCreatorId()
        {
            return "";
        }

        public virtual string CurrentCreatorName()
        {
            return "";
        }


        public virtual string CurrentTestId()
        {
            return "";
        }

        /// <summary>
        /// Hook run at the end of fileNew; the base does nothing.
        /// </summary>
        public virtual void UpdateTestOK()
        {
        }

        private System.Collections.ObjectModel.ObservableCollection<lang_type> language_types
            = new System.Collections.ObjectModel.ObservableCollection<lang_type>(); 

        public System.Collections.ObjectModel.ObservableCollection<lang_type> Language_types
        {
            get { return language_types; }
        }

        private transferRoutine current_transferRoutine = null;
        public transferRoutine Current_transferRoutine
        {
            get { return current_transferRoutine; }

            set
            {
                // Only one routine can be loaded. Once a value is set, any further assignment
                // throws, including null, so the routine can't be cleared through this setter.
                if (current_transferRoutine != null)
                    throw new InvalidOperationException("A transfer routine is already loaded");

                current_transferRoutine = value;
                OnPropertyChanged("Current_transferRoutine");
            }
        }

        private List<PLCsimPlugin> plugins = new List<PLCsimPlugin>();
        public List<PLCsimPlugin> Plugins
        {
            get { return plugins; }
        }

        private List<datatype> datatypes = new List<datatype>();
        public List<datatype> Datatypes
        {
            get { return datatypes; }
        }

        /// <summary>
        /// Linear search by TypeName; the first match wins, and null means the name is unknown.
        /// </summary>
        public datatype getDatatype(string name)
        {
            foreach (datatype type in datatypes)
            {
                if (type.TypeName == name)
                    return type;
            }
            return null;
        }

        public datatype getDatatype(plfile_load f)
        {
            // The name is consumed before it is resolved, so reading can go on after an unknown
            // type. That case is recorded as an error on f, and null is returned.
            string s = f.readId();

            datatype type = getDatatype(s);
            if (type == null)
            {
                f.error(Lng.GetString("Err_LoadUnknown") + " " + string.Format(Lng.GetString("Err_LoadMissingDatatype"), s));
            }

            return type;
        }

        protected datatype_bool type_bool;
        public datatype_bool Type_bool { get { return type_bool; } }

        protected datatype_int type_int;
        public datatype_int Type_int { get { return type_int; } }

        private List<IOcopyArea> iOcopyInput = new List<IOcopyArea>();
        public List<IOcopyArea> IOcopyInput { get { return iOcopyInput; } }

        private List<IOcopyArea> iOcopyOutput = new List<IOcopyArea>();
        public List<IOcopyArea> IOcopyOutput { get { return iOcopyOutput; } }

        private ObservableCollection<IO> globalVariables = new ObservableCollection<IO>();

        /// <summary>
        /// Search for IO
        /// </summary>
        /// <param name="type">Expected type</param>
        /// <param name="name">Name of IO</param>
        /// <returns>Found IO, or null if not found</returns>
        public IO getIO(datatype type, string name)
        {
            // The first global with the name decides: it is returned when its type matches,
            // otherwise its alternate view for the requested type, which may be null. No generator
            // is asked in that case.
            foreach (IO io in globalVariables)
                if (io.Name == name)
                {
                    if (io.Type == type)
                        return io;

                    return io.getAlternateIO(type);
                }

            // Only when no global has that name are the IO generators asked, in list order; the
            // first one that knows the name decides the same way.
            foreach (physicalIOgenerator gen in IO_generator)
            {
                IO io = gen.getIO(name);
                if (io != null)
                    return (io.Type == type) ? io : io.getAlternateIO(type);
            }

            return null;
        }

        /// <summary>
        /// Search from IO with one of several allowed types
        /// </summary>
        /// <param name="types">List of allowed types</param>
        /// <param name="name">Name of IO</param>
        /// <returns>Found IO, or null if not found</returns>
        public IO getIO(List<datatype> types, string name)
        {
            // Same search order as above, but any type in the list is accepted, a direct match
            // first and then alternates in list order. Example: a bool global asked for [int,
            // bool] returns itself; asked for [int], it returns its int alternate if one exists,
            // and null otherwise.
            foreach (IO io in globalVariables)
                if (io.Name == name)
                {
                    if (types.Contains(io.Type))
                        return io;

                    foreach (datatype typ in types)
                    {
                        IO newIO = io.getAlternateIO(typ);
                        if (newIO != null)
                            return newIO;
                    }

                    return null;
                }

            foreach (physicalIOgenerator gen in IO_generator)
            {
                IO io = gen.getIO(name);
                if (io != null)
                {
                    if (types.Contains(io.Type))
                        return io;

                    foreach (datatype typ in types)
                    {
                        IO newIO = io.getAlternateIO(typ);
                        if (newIO != null)
                            return newIO;
                    }

                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Loads reference about IO from file
        /// </summary>
        /// <param name="f">File to load from</param>
        /// <param name="locals">List of possible local IO values, or null if all IO should be looked in</param>
        /// <returns>Found IO, or null (and displays error message) if failed</returns>
        public IO getIO(plfile_load f, ObservableCollection<IO> locals)
        {
            // No IO
            if (f.findNextChar() == '*')
            {
                // The asterisk is consumed so the reader moves past the empty reference.
                f.readCharacter();
                return null;
            }

            // Find type
            datatype type = getDatatype(f);

            // Then load reference

            string s = f.readId();
            // The reference kind follows the type: "physical" or "reference".
            switch (s)
            {
                case "physical":
                    // Load physical IO
                    dataArea area = (dataArea)Enum.Parse(typeof(dataArea), f.readId());
                    // The area name and number are read before the type check, so the reader is
                    // past them even when the type is unknown. Enum.Parse throws for a name that
                    // isn't a dataArea member.
                    uint nr = f.readUI32();

                    // An unknown type is already recorded by getDatatype.
                    if (type == null)
                        return null;

                    // The first generator that provides IO of this type, area and number wins.
                    foreach (physicalIOgenerator gen in IO_generator)
                    {
                        IO io = gen.getIO(type, area, nr);
                        if (io != null)
                            return io;
                    }

                    // No generator matched; the message names the type, area and number.
                    f.error(Lng.GetString("Err_LoadUnknown") + " " + string.Format(Lng.GetString("Err_LoadCantFindIO"), type.TypeName, area, nr));
                    return null;

                case "reference":
                    // Load reference IO
                    ObservableCollection<IO> list;

                    s = f.readId();
                    switch (s)
                    {
                        case "local":
                            // With locals null, as when called from getIO(f), a local reference
                            // reaches the empty-list error below.
                            list = locals;
                            break;
                        case "global":
                            list = globalVariables;
                            break;
                        default:
                            f.error(Lng.GetString("Err_LoadUnknown") + " " + string.Format(Lng.GetString("Err_LoadUnknownRefType"), s));
                            return null;
                    }

                    if (list == null)
                    {
                        f.error(Lng.GetString("Err_LoadUnknown") + " " + Lng.GetString("Err_LoadEmptyRefType"));
                        return null;
                    }

                    string refName = f.readString();

                    // Unlike the lookup by name, a name match with no usable alternate doesn't end
                    // the search; later entries with the same name are still tried.
                    foreach (IO io in list)
                    {
                        if (io.Name == refName)
                        {
                            if (io.Type == type)
                                return io;

                            IO ioAlt = io.getAlternateIO(type);
                            if (ioAlt != null)
                                return ioAlt;
                        }
                    }

                    f.error(string.Format(Lng.GetString("Err_LoadCantFindRef"), refName));
                    return null;
            }

            // Any other kind ends here with null, and no error is recorded.
            return null;
        }

        /// <summary>
        /// Loads reference about IO from file
        /// </summary>
        /// <param name="f">File to load from</param>
        /// <returns>Found IO, or null (and displays error message) if failed</returns>
        public IO getIO(plfile_load f)
        {
            // Without a local list, only physical and global references can resolve.
            return getIO(f, null);
        }

        /// <summary>
        /// Loads reference about IO from file with an expected type
        /// </summary>
        /// <param name="Type">Expected type</param>
        /// <param name="f">File to load from</param>
        /// <param name="locals">List of possible local IO values, or null if all IO should be looked in</param>
        /// <returns>Found IO, or null (and displays error message) if failed</returns>
        public IO getIO(datatype Type, plfile_load f, ObservableCollection<IO> locals)
        {
            // The result is converted to the expected type where an alternate exists; a null from
            // the load passes through unchanged.
            IO io = getIO(f, locals);
            if (io == null || io.Type == Type)
                return io;

            // Just an additional check to make sure we got the expected value
            return io.getAlternateIO(Type);
        }

        public IO getIO(datatype Type, dataArea Area)
        {
            foreach (physicalIOgenerator gen in IO_generator)
            {
                // Generators are asked in list order, and the first non-null result is returned.
                IO io = gen.getIO(Type, Area);
                if (io != null)
                    return io;
            }

            return null;
        }

        public IO getIO(datatype Type, dataArea Area, uint nr)
        {
            foreach (physicalIOgenerator gen in IO_generator)
            {
                // Generators are asked in list order, and the first non-null result is returned.
                IO io = gen.getIO(Type, Area, nr);
                if (io != null)
                    return io;
            }

            return null;
        }

        public ObservableCollection<IO> GlobalVariables
        {
            get { return globalVariables; }
        }

        public void DisplayException(Exception e)
        {
            System.Windows.MessageBox.Show(string.Format(Lng.GetString("Err_Except"), e.ToString()));
        }

        public void simulate(double deltaT)
        {
            // Generators advance before tasks, so in each step every task runs after all
            // generators have been stepped by the same deltaT. Tasks then run in list order.
            foreach (physicalIOgenerator gen in IO_generator)
                gen.simulate(deltaT);

            foreach (task tsk in tasks)
                tsk.simulate(deltaT);
        }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set
            {
                if (fileName != value)
                {
                    fileName = value;
                    OnPropertyChanged("FileName");
                    OnPropertyChanged("WindowTitle");
                }
            }
        }

        // Saves variables from simulation
        public void save(plfile_save f)
        {
            // Header: a fixed type string, version 1 and a newline. load records an error for any
            // other string and for versions above 1.
            f.writeString("P&L PLC program");
            f.writeUI16(1); // Version
            f.writeLiterally("\n");

            // Sections follow as an id and then a block each: origin always, then symbols,
            // hwconfig, programs and tasks only when they have content. load takes sections in
            // file order and records an unknown id as an error.
            f.writeId("origin");
            using (plfile_save Origin = f.startBlock())
            {
                Origin.writeString(OriginalCreatorId); Origin.writeLiterally("\n");
                Origin.writeString(OriginalCreatorName); Origin.writeLiterally("\n");
                Origin.writeString(OriginalTestId);
            }

            if (globalVariables.Count > 0)
            {
                f.writeId("symbols");
                save_symbols(globalVariables, f);
            }

            // hwconfig is written only when hardware configuration is enabled and at least one
            // slot holds a module. Each occupied slot writes its number, its module type id and a
            // block with the module's own data.
            if (hwConfig)
            {
                bool hasConfig = false;
                foreach (HWslot slot in hwslots)
                    if (slot.Module != null)
                    {
                        hasConfig = true;
                        break;
                    }

                if (hasConfig)
                {
                    f.writeId("hwconfig");
                    using (plfile_save savefile = f.startBlock())
                    {
                        foreach (HWslot slot in hwslots)
                            if (slot.Module != null)
                            {
                                savefile.writeUI32(slot.slotNr);
                                savefile.writeId(slot.Module.Type.TypeId);
                                using (plfile_save moduleBlock = savefile.startBlock())
                                {
                                    slot.Module.save(moduleBlock);
                                }
                            }
                    }
                }
            }

            if (prgs.Count > 0)
            {
                f.writeId("programs");
                using (plfile_save save_progs = f.startBlock())
                {
                    foreach (prg prg in prgs)
                    {
                        prg.save(save_progs);
                    }
                }
            }

            if (tasks.Count > 0)
            {
                f.writeId("tasks");
                using (plfile_save save_tasks = f.startBlock())
                {
                    foreach (task tsk in tasks)
                    {
                        tsk.save(save_tasks);
                    }
                }
            }
        }

        /// <summary>
        /// Saves all the variables from simulation to a string
        /// </summary>
        /// <returns>The variables</returns>
        public string save()
        {
            // The text is read only after the using block has disposed the writer.
            StringBuilder ss = new StringBuilder();
            using (plfile_save_string f = new plfile_save_string(ss))
            {
                save(f);
            }
            return ss.ToString();
        }

        // Removes all the simulated files
        public void clear()
        {
            // Globals and programs get new collections, and their change notifications let
            // bindings switch to them; anyone holding the old collections keeps the old contents.
            // Tasks are emptied in place. Hardware slots remain, but each loses its module.
            globalVariables = new ObservableCollection<IO>();
            OnPropertyChanged("GlobalVariables");

            prgs = new ObservableCollection<prg>();
            OnPropertyChanged("Prgs");

            tasks.Clear();
            Editor = null;

            OriginalCreatorId = "";
            OriginalCreatorName = "";
            OriginalTestId = "";

            foreach (HWslot slot in hwslots)
                slot.Module = null;
        }

        // Loads values from a file
        public void load(plfile_load f)
        {
            // A wrong header or a newer version is recorded as an error, but reading continues,
            // and the project is cleared either way.
            if (f.readString() != "P&L PLC program")
                f.error(Lng.GetString("Err_LoadBadType"));

            if (f.readUI16() > 1)
                f.error(Lng.GetString("Err_LoadOldversion"));

            clear();
            bool hasErrorOnHWslot = false;

            // Sections are read in file order until none remain, each dispatched on its id.
            while (f.findNext())
            {
                string id = f.readId();

                switch (id)
                {
                    case "origin":
                        using (plfile_load rd = f.startBlock(true))
                        {
                            // The origin strings are read in the order save writes them: creator
                            // id, creator name, test id.
                            OriginalCreatorId = rd.readString();
                            OriginalCreatorName = rd.readString();
                            OriginalTestId = rd.readString();
                        }
                        break;

                    case "hwconfig":
                        using (plfile_load rd = f.startBlock(false))
                        {
                            // A hwconfig section without hardware configuration enabled is an
                            // error, yet its entries are still read below.
                            if (!hwConfig)
                                rd.error(Lng.GetString("Err_LoadNoHWConfig"));

                            while (rd.findNext())
                            {
                                // Each entry holds a slot number, a module type id and the
                                // module's block. A slot out of range or an unknown type id only
                                // sets the warning flag, and that block is left unread.
                                UInt16 whichSlot = rd.readUI16();
                                String whichModule = rd.readId();
                                using (plfile_load data = rd.startBlock(false))
                                {
                                    if (whichSlot < hwslots.Count)
                                    {
                                        HWmodule_type moduleType = null;
                                        foreach (HWmodule_type type in hwmodule_types)
                                            if (type.TypeId == whichModule)
                                            {
                                                moduleType = type;
                                                break;
                                            }

                                        if (moduleType == null)
                                            hasErrorOnHWslot = true;
                                        else
                                            hwslots[whichSlot].Module = moduleType.create(hwslots[whichSlot], data);
                                    }
                                    else
                                    {
                                        hasErrorOnHWslot = true;
                                    }
                                }
                            }

                            // An error inside the section's own reader also becomes the hardware
                            // warning.
                            if ((rd.status & 1) != 0)
                                hasErrorOnHWslot = true;
                        }
                        break;

                    case "symbols":
                        // Global symbols have no owning unit, hence the null owner.
                        load_symbols(globalVariables, f, null);
                        break;

                    case "programs":
                        using (plfile_load loadprog = f.startBlock(true))
                        {
                            while (loadprog.findNext())
                            {
                                // Each program entry begins with its language id, matched exactly
                                // against the registered language types. An unknown id is recorded
                                // as an error and no program is created for it.
                                string languageId = loadprog.readId();
                                lang_type language = null;
                                foreach (lang_type languageType in language_types)
                                {
                                    if (languageType.Id == languageId)
                                    {
                                        language = languageType;
                                        break;
                                    }
                                }

                                if (language == null)
                                    loadprog.error(Lng.GetString("Err_LoadUnknown") + " " + string.Format(Lng.GetString("Err_LoadUnknownPLCLanguage"), languageId));
                                else
                                {
                                    // The program is added to the list only after its entry has
                                    // been loaded.
                                    prg prg = new prg(language);
                                    prg.load(loadprog);
                                    prgs.Add(prg);
                                }
                            }
                        }
                        break;

                    case "tasks":
                        using (plfile_load loadtsk = f.startBlock(true))
                        {
                            while (loadtsk.findNext())
                            {
                                // Each task is built from its own entry. Files written by save
                                // have their programs section before the tasks.
                                tasks.Add(new task(this, loadtsk));
                            }
                        }
                        break;

                    default:
                        f.error(Lng.GetString("Err_LoadUnknown") + " " + string.Format(Lng.GetString("Err_LoadUnknownFileCmd"), id));
                        break;
                }
            }

            // As in fileNew, the first task's first program opens in the editor, but only when a
            // window exists.
            if (tasks.Count > 0 && tasks[0].Prgs.Count > 0 && wnd != null)
                Editor = tasks[0].Prgs[0].Language.edit();

            // The hardware warning goes through f.error only when no other error was recorded, so
            // callers see either the errors or that single warning.
            if ((f.status & 1) == 0) // No error
            {
                if (hasErrorOnHWslot)
                    f.error(Lng.GetString("Warn_LoadHWConfig")); // Is a warning
            }
        }

        // Loads values from a string
        public void load(string s)
        {
            using (plfile_load_string f = new plfile_load_string(s))
            {
                load(f);
            }
        }

        // Saves variables
        public void save_symbols(
            ObservableCollection<IO> list, plfile_save file)
        {
            // All variables are written inside one block, each by its own save.
            using (plfile_save savesymbols = file.startBlock())
            {
                foreach (IO var in list)
                    var.save(savesymbols);
            }
        }

        // Loads a list of variables
        public void load_symbols(
            ObservableCollection<IO> list, plfile_load file, pou Owner)
        {
            // The list is emptied first, so loading replaces the variables rather than appending
            // to them.
            list.Clear();
            using (plfile_load readvariables = file.startBlock(true))
            {
                while (readvariables.findNext())
                {
                    datatype type = getDatatype(readvariables);
                    string name = readvariables.readString();

                    // A variable is created only if its type and name were read without error. The
                    // status can't tell, as an error of an earlier variable stays set in it.
                    if (type != null && name != "")
                    {
                        // The variable is built by its type with the given owner; its properties
                        // follow in a nested block.
                        IO var = type.createIO(name, Owner);

                        using (plfile_load prop = readvariables.startBlock(true))
                        {
                            while (prop.findNext())
                            {
                                string propName = prop.readId();
                                // A property the variable doesn't recognize is recorded as an
                                // error, and reading goes on with the next one; the variable is
                                // still added.
                                if (!var.loadProp(propName, prop))
                                    readvariables.error(string.Format(Lng.GetString("Err_LoadIOprop"), propName, var.Name, type.TypeName));
                            }
                        }

                        list.Add(var);
                    }
                }
            }
        }

        private List<System.Globalization.CultureInfo> cultures;
        public List<System.Globalization.CultureInfo> Cultures
        {
            get { return cultures; }
            // Every assignment, even of the same list, raises both notifications and tells each
            // plugin that the language changed.
            set
            {
                cultures = value;
                OnPropertyChanged("Cultures");
                OnPropertyChanged("Lng");

                foreach (PLCsimPlugin plugin in plugins)
                    plugin.LanguageChanged();
            }
        }

        private LngInfo lng;
        public LngInfo Lng { get { return lng; } }

        /// <summary>
        /// Hooks for persistent settings; the base stores nothing and returns null for every key.
        /// </summary>
        public virtual void SetConfigString(string key, string value)
        {
        }

        public virtual string GetConfigString(string key)
        {
            return null;
        }

        private bool displayPhysicalIONamePrg = true;

        public bool DisplayPhysicalIONamePrg
        {
            get { return displayPhysicalIONamePrg; }
            set
            {
                // A change is stored under the same key that Init reads, as "1" or "0".
                if (value != displayPhysicalIONamePrg)
                {
                    displayPhysicalIONamePrg = value;
                    OnPropertyChanged("DisplayPhysicalIONamePrg");
                    SetConfigString("PLCSIM_ViewPhysicalIONames", value ? "1" : "0");
                }
            }
        }
    };
}
