/*
 * Saves globals, a program, a task and a whole encoded file through the simulator's save and load
 * methods, then reads each back into fresh objects and compares them. Each test writes through a
 * plfile_save over a string or stream and reads with the matching plfile_load. Links between
 * variables are checked to resolve to the reading side's own objects. The last test checks that
 * load errors set bit 0 of status and add their text to errorText while loading goes on.
 */
using System.IO;
using System.Text;
using DrasaRia.PLFile;
using Xunit;

namespace plcsim.tests
{
    public class PersistenceTests
    {
        [Fact]
        public void GlobalsReadBackWithTypeCommentAndLinks()
        {
            TestSim sim = new TestSim();
            // The second simulator gets its own generator with an IO of the same name, area and
            // number, so the link of n can be found again on load and must resolve to input2, not
            // to the first simulator's input.
            TestGenerator gen = new TestGenerator(sim);
            IO_int input = new IO_int(sim.Type_int, "IW3", dataArea.Input, 3);
            gen.IOs.Add(input);

            IO_bool a = new IO_bool(sim.Type_bool, "a", null);
            // The comment holds quotes and a trailing CRLF; the read-back comment keeps the quotes
            // but not the line break.
            a.Comment = "start \"button\"\r\n";
            IO_bool b = new IO_bool(sim.Type_bool, "b", null);
            // A link to another global, which must read back as the very object loaded for a, not
            // a copy.
            b.RelatedIO = a;
            IO_int n = new IO_int(sim.Type_int, "n", null);
            n.RelatedIO = input;
            sim.GlobalVariables.Add(a);
            sim.GlobalVariables.Add(b);
            sim.GlobalVariables.Add(n);

            StringBuilder text = new StringBuilder();
            using (plfile_save f = new plfile_save_string(text))
                sim.save_symbols(sim.GlobalVariables, f);

            TestSim sim2 = new TestSim();
            TestGenerator gen2 = new TestGenerator(sim2);
            IO_int input2 = new IO_int(sim2.Type_int, "IW3", dataArea.Input, 3);
            gen2.IOs.Add(input2);
            using (plfile_load f = new plfile_load_string(text.ToString()))
            {
                sim2.load_symbols(sim2.GlobalVariables, f, null);
                // Only bit 0 of status is checked here, so other bits may be set without failing
                // the test.
                Assert.Equal(0u, f.status & 1);
            }

            Assert.Equal(3, sim2.GlobalVariables.Count);
            IO a2 = sim2.GlobalVariables[0], b2 = sim2.GlobalVariables[1], n2 = sim2.GlobalVariables[2];
            Assert.Equal(new[] { "a", "b", "n" }, new[] { a2.Name, b2.Name, n2.Name });
            Assert.IsType<IO_bool>(a2);
            Assert.IsType<IO_int>(n2);
            Assert.Equal("start \"button\"", a2.Comment);
            Assert.True(a2.IsGlobal);
            Assert.Same(a2, b2.RelatedIO);
            Assert.Same(input2, n2.RelatedIO);
        }

        [Fact]
        public void ProgramReadsBackWithLocalsAndBody()
        {
            TestSim sim = new TestSim();
            IO_bool g = new IO_bool(sim.Type_bool, "g", null);
            sim.GlobalVariables.Add(g);
            prg p = sim.AddPrg("Main");
            p.Comment = "conveyor";
            ((TestLang)p.Language).Body = "LD g";
            p.LocalVariables.Add(new IO_int(sim.Type_int, "count", p));
            IO_bool flag = new IO_bool(sim.Type_bool, "flag", p);
            flag.RelatedIO = g;
            p.LocalVariables.Add(flag);

            StringBuilder text = new StringBuilder();
            using (plfile_save f = new plfile_save_string(text))
                p.save(f);

            // The new program uses the same simulator, so the link of flag resolves to the
            // existing global g.
            prg p2 = new prg(sim.Language);
            using (plfile_load f = new plfile_load_string(text.ToString()))
            {
                // The saved text starts with the language id, which the caller reads before
                // prg.load; load then reads the rest.
                Assert.Equal("test", f.readId());
                p2.load(f);
                // Here the whole status must be zero, not only bit 0.
                Assert.Equal(0u, f.status);
            }

            Assert.Equal("Main", p2.Name);
            Assert.Equal("conveyor", p2.Comment);
            Assert.Equal("LD g", ((TestLang)p2.Language).Body);
            Assert.Equal(2, p2.LocalVariables.Count);
            Assert.Equal("count", p2.LocalVariables[0].Name);
            Assert.IsType<IO_int>(p2.LocalVariables[0]);
            Assert.Same(p2, p2.LocalVariables[1].owner);
            Assert.Same(g, p2.LocalVariables[1].RelatedIO);
        }

        [Fact]
        public void TaskReadsBackItsProgramsInOrder()
        {
            TestSim sim = new TestSim();
            prg a = sim.AddPrg("A"), b = sim.AddPrg("B");
            task t = new task(sim);
            t.Name = "Cyclic";
            // Added as B then A, the reverse of creation order, so the read-back check proves the
            // task keeps its own order.
            t.Prgs.Add(b);
            t.Prgs.Add(a);

            StringBuilder text = new StringBuilder();
            using (plfile_save f = new plfile_save_string(text))
                t.save(f);

            task t2;
            using (plfile_load f = new plfile_load_string(text.ToString()))
            {
                // The task is read in its constructor, and its programs come back as the prg
                // objects this simulator already holds.
                t2 = new task(sim, f);
                Assert.Equal(0u, f.status);
            }
            Assert.Equal("Cyclic", t2.Name);
            Assert.Equal(new[] { b, a }, t2.Prgs);
        }

        [Fact]
        public void FileIsEncodedAndReadsBackThroughTheStreamChain()
        {
            TestSim sim = new TestSim();
            task t = new task(sim);
            t.Name = "Task";
            t.Prgs.Add(sim.AddPrg("Program"));
            sim.Tasks.Add(t);
            sim.OriginalCreatorName = "Åsa";

            MemoryStream stream = new MemoryStream();
            // The writer chain is filter over crypt over stream; the bytes end up in the
            // MemoryStream.
            using (plfile_save file = new plfile_save_filter(new plf_save_crypt(new plf_save_stream(stream))))
            {
                sim.save(file);
                // Status is read after Close and still inside the using.
                file.Close();
                Assert.Equal(0u, file.status);
            }
            byte[] bytes = stream.ToArray();
            byte[] clear = Encoding.UTF8.GetBytes(sim.save());
            // The encoded bytes have the same length as the UTF-8 text of sim.save(), yet differ
            // from it, and the header string is not visible in them.
            Assert.Equal(clear.Length, bytes.Length);
            Assert.NotEqual(clear, bytes);
            Assert.DoesNotContain("P&L PLC program", Encoding.UTF8.GetString(bytes));

            using (plfile_load file = new plfile_load_filter(new plf_load_crypt(new plf_load_stream(new MemoryStream(bytes)))))
            {
                // Read order of the file: header string, version 1 as UI16, an origin block, then
                // the programs entry.
                Assert.Equal("P&L PLC program", file.readString());
                Assert.Equal(1, file.readUI16());
                Assert.Equal("origin", file.readId());
                using (plfile_load origin = file.startBlock(true))
                {
                    // The first string of the origin block is skipped; the second is the creator
                    // name, and its non-ASCII letter survives the chain.
                    origin.readString();
                    Assert.Equal("Åsa", origin.readString());
                }
                Assert.Equal("programs", file.readId());
                Assert.Equal(0u, file.status);
            }
        }

        [Fact]
        public void LoadErrorsSetBitZeroWithTheirText()
        {
            TestSim sim = new TestSim();

            // An unknown datatype is an error, and the variable is not added.
            using (plfile_load f = new plfile_load_string("{ real \"x\" { } }"))
            {
                sim.load_symbols(sim.GlobalVariables, f, null);
                Assert.Equal(1u, f.status & 1);
                Assert.Contains("Error in file: Unknown datatype real.", f.errorText);
            }
            Assert.Empty(sim.GlobalVariables);

            // x has a link of unknown datatype: x is kept without a link, and loading carries on
            // to y.
            using (plfile_load f = new plfile_load_string("{ bool \"x\" { IO_related real physical Input 3 } bool \"y\" { } }"))
            {
                sim.load_symbols(sim.GlobalVariables, f, null);
                Assert.Contains("Error in file: Unknown datatype real.", f.errorText);
            }
            Assert.Null(sim.GlobalVariables[0].RelatedIO);
            Assert.Equal("y", sim.GlobalVariables[1].Name);

            // An unknown entry in a program block is reported by name.
            using (plfile_load f = new plfile_load_string("{ name \"P\" speed 3 }"))
            {
                new prg(sim.Language).load(f);
                Assert.Equal(1u, f.status & 1);
                Assert.Contains("Error in file: Unknown entry speed in a program.", f.errorText);
            }

            sim.AddPrg("A");
            // Program A resolves and Z does not; both this error and the unknown entry every are
            // collected in one errorText, and the task keeps only A.
            using (plfile_load f = new plfile_load_string("{ name \"T\" prg \"A\" prg \"Z\" every 10 }"))
            {
                task t = new task(sim, f);
                Assert.Equal(1u, f.status & 1);
                Assert.Contains("Error in file: A task runs the program Z, which does not exist.", f.errorText);
                Assert.Contains("Error in file: Unknown entry every in a task.", f.errorText);
                Assert.Equal(new[] { sim.Prgs[0] }, t.Prgs);
            }
        }
    }
}
