using System;
using System.Collections.Generic;
using System.Globalization;
using DrasaRia.PLFile;
using plcsim;

namespace plcsim.tests
{
    /// <summary>
    /// A host as far as tests can go: Init shows message boxes, so the datatypes are added here.
    /// </summary>
    internal class TestSim : PLCsim
    {
        public Dictionary<string, string> Config = new Dictionary<string, string>();
        public List<string> Log = new List<string>();
        public TestLangType Language;

        public TestSim() : base(IntPtr.Zero)
        {
            Cultures = new List<CultureInfo> { CultureInfo.InvariantCulture };
            Datatypes.Add(type_bool = new datatype_bool(this));
            Datatypes.Add(type_int = new datatype_int(this));
            Language = new TestLangType(this);
        }

        public override void SetConfigString(string key, string value) { Config[key] = value; }

        public prg AddPrg(string name)
        {
            prg p = new prg(Language);
            p.Name = name;
            Prgs.Add(p);
            return p;
        }
    }

    internal class TestLangType : lang_type
    {
        public TestLangType(TestSim Sim) : base(Sim) { }
        public override string Name { get { return "Test"; } }
        public override string Id { get { return "test"; } }
        public override lang Create(pou p) { return new TestLang(p, this); }
    }

    /// <summary>
    /// A language whose body is one string and whose cycle is logged by program name.
    /// </summary>
    internal class TestLang : lang
    {
        public string Body = "";
        public TestLang(pou p, lang_type Type) : base(p, Type) { }
        public override editWnd edit() { return null; }
        public override void save(plfile_save file) { file.writeString(Body); }
        public override void load(plfile_load file) { Body = file.readString(); }
        public override void simulate(double deltaT, object instData) { ((TestSim)Sim).Log.Add(ProgramBlock.Name); }
        public override object getInstData() { return null; }
        public override bool IsEmpty { get { return Body == ""; } }
    }

    /// <summary>
    /// A physical IO generator holding a fixed list of IO.
    /// </summary>
    internal class TestGenerator : physicalIOgenerator
    {
        public List<IO> IOs = new List<IO>();
        public TestGenerator(TestSim Sim) : base(Sim) { Sim.IO_generator.Add(this); }
        public override bool reservedName(string name) { return getIO(name) != null; }
        public override IO getIO(string name) { return IOs.Find(io => io.Name == name); }
        public override IO getIO(datatype type, dataArea area, uint nr) { return IOs.Find(io => io.Type == type && io.Area == area && io.Nr == nr); }
        public override void simulate(double deltaT) { ((TestSim)Sim).Log.Add("generator"); }
    }

    /// <summary>
    /// A physical word whose bit 0 is its alternate bool IO.
    /// </summary>
    internal class TestWord : IO_int
    {
        public IO_bool Bit;
        public TestWord(TestSim Sim, string Name, uint Nr) : base(Sim.Type_int, Name, dataArea.Input, Nr)
        {
            Bit = new IO_bool(Sim.Type_bool, Name + ".0", dataArea.Input, Nr);
        }
        public override IO getAlternateIO(datatype type) { return type == Bit.Type ? Bit : null; }
    }
}
