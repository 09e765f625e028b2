/*
 * Checks the order in which simulate runs generators and programs, how getIO finds IO by name,
 * type, number or file reference, and how linked IO and IOref pass values on. TestLang and
 * TestGenerator append to the simulator's Log on each cycle, so that log shows the run order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

namespace plcsim.tests
{
    public class SimulationTests
    {
        [Fact]
        public void SimulateRunsGeneratorsThenEachTasksProgramsInOrder()
        {
            TestSim sim = new TestSim();
            new TestGenerator(sim);
            prg a = sim.AddPrg("A"), b = sim.AddPrg("B"), c = sim.AddPrg("C");
            task t1 = new task(sim), t2 = new task(sim);
            t1.Prgs.Add(b);
            t1.Prgs.Add(a);
            t2.Prgs.Add(c);
            sim.Tasks.Add(t1);
            sim.Tasks.Add(t2);

            // Generators run first, then each task in list order, and each task's programs in that
            // task's order, giving generator, B, A, C.
            sim.simulate(0.1);

            Assert.Equal(new[] { "generator", "B", "A", "C" }, sim.Log);
        }

        [Fact]
        public void GetIOFindsGlobalsBeforePhysicalIOAndFallsBackToAlternates()
        {
            TestSim sim = new TestSim();
            TestGenerator gen = new TestGenerator(sim);
            TestWord word = new TestWord(sim, "IW0", 0);
            IO_bool physicalX = new IO_bool(sim.Type_bool, "x", dataArea.Input, 1);
            gen.IOs.Add(word);
            gen.IOs.Add(physicalX);
            IO_int x = new IO_int(sim.Type_int, "x", null);
            sim.GlobalVariables.Add(x);

            Assert.Same(x, sim.getIO(sim.Type_int, "x"));
            // The global decides: it has no bool alternate, and the physical bool is not asked.
            Assert.Null(sim.getIO(sim.Type_bool, "x"));
            // The list form of the lookup gives the same null for the global x.
            Assert.Null(sim.getIO(new List<datatype> { sim.Type_bool }, "x"));
            Assert.Same(word, sim.getIO(sim.Type_int, "IW0"));
            // IW0 exists only as physical IO; asking for bool gives the word's bit through
            // getAlternateIO.
            Assert.Same(word.Bit, sim.getIO(sim.Type_bool, "IW0"));
            Assert.Same(word.Bit, sim.getIO(new List<datatype> { sim.Type_bool }, "IW0"));
            // With both types in the list, the word itself is returned, though bool comes first in
            // the list.
            Assert.Same(word, sim.getIO(new List<datatype> { sim.Type_bool, sim.Type_int }, "IW0"));
            Assert.Null(sim.getIO(sim.Type_int, "nothing"));
            // Lookup by type, area and number finds the word without its name.
            Assert.Same(word, sim.getIO(sim.Type_int, dataArea.Input, 0));
        }

        [Fact]
        public void GetIOReadsReferencesAndRecordsWhatItCannotFind()
        {
            TestSim sim = new TestSim();
            TestGenerator gen = new TestGenerator(sim);
            IO_bool input = new IO_bool(sim.Type_bool, "I0.2", dataArea.Input, 2);
            gen.IOs.Add(input);
            IO_bool g = new IO_bool(sim.Type_bool, "g", null);
            sim.GlobalVariables.Add(g);

            DrasaRia.PLFile.plfile_load f = new DrasaRia.PLFile.plfile_load_string(
                "* bool physical Input 2 bool reference global \"g\" bool reference local \"g\"");
            // The star reads as null without setting status.
            Assert.Null(sim.getIO(f));
            Assert.Same(input, sim.getIO(f));
            Assert.Same(g, sim.getIO(f));
            // Status is checked before the local read, so the first three reads raised no error.
            Assert.Equal(0u, f.status);
            // Without local variables a local reference gives null and an error.
            Assert.Null(sim.getIO(f));
            Assert.Contains("Error in file: A local variable is referenced where no local variables exist.", f.errorText);
        }

        [Fact]
        public void LinkedValuesFollowTheirSourceAndConstantsStay()
        {
            TestSim sim = new TestSim();
            IO_bool input = new IO_bool(sim.Type_bool, "I0", dataArea.Input, 0);
            IO_bool b = new IO_bool(sim.Type_bool, "b", null);
            b.RelatedIO = input;
            input.Value = true;
            // Reading b gives the value of its linked input, and DisplayValue shows true as 1.
            Assert.True(b.Value);
            Assert.Equal("1", b.DisplayValue);
            // Writing b writes through to the input.
            b.Value = false;
            Assert.False(input.Value);

            IO_int constant = new IO_int(sim.Type_int, "", dataArea.Constant, 42);
            constant.Value = 5;
            // For a Constant the number is its value: set to 5, clear restores 42, and n linked to
            // it reads 42.
            constant.clear();
            Assert.Equal((short)42, constant.Value);
            IO_int n = new IO_int(sim.Type_int, "n", null);
            n.RelatedIO = constant;
            Assert.Equal((short)42, n.Value);

            IO_int counter = new IO_int(sim.Type_int, "c", dataArea.Memory, 0);
            counter.Value = 7;
            counter.clear();
            // A Memory IO clears to 0.
            Assert.Equal((short)0, counter.Value);
        }

        [Fact]
        public void IOrefFollowsItsIOAndTellsValueChanges()
        {
            TestSim sim = new TestSim();
            IO_int n = new IO_int(sim.Type_int, "n", null);
            int modified = 0;
            IOref_int r = new IOref_int(() => modified++);
            List<string> changed = new List<string>();
            r.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Without R, Value is defaultValue: 0, then 9 after it is set.
            Assert.Equal((short)0, r.Value);
            r.defaultValue = 9;
            Assert.Equal((short)9, r.Value);
            r.R = n;
            // Setting R registers r in the IO's References; IO_deleted removes it and clears R.
            Assert.Contains(r, n.References);
            r.Value = 3;
            Assert.Equal((short)3, n.Value);
            Assert.Contains("Value", changed);

            r.IO_deleted(n);
            Assert.Null(r.R);
            Assert.Empty(n.References);
            // Over setting defaultValue, R, Value and the deletion, the callback is expected twice
            // in all.
            Assert.Equal(2, modified);
        }
    }
}
