using System.Text;
using DrasaRia.PLFile;
using Xunit;

namespace plcsim.tests
{
    public class PLFileTests
    {
        [Fact]
        public void WrittenTokensReadBackOneByOne()
        {
            StringBuilder text = new StringBuilder();
            using (plfile_save f = new plfile_save_string(text))
            {
                f.writeId("a.b_1");
                f.writeUI32(4000000000);
                f.writeString("say \"hi\" \\ {x}");
                using (plfile_save block = f.startBlock())
                {
                    block.writeUI16(7);
                    block.writeLiterally("*");
                }
                f.writeId("end");
            }

            plfile_load l = new plfile_load_string(text.ToString());
            Assert.Equal("a.b_1", l.readId());
            Assert.Equal(4000000000u, l.readUI32());
            Assert.Equal("say \"hi\" \\ {x}", l.readString());
            Assert.Null(l.readOptionalId());
            using (plfile_load block = l.startBlock(true))
            {
                Assert.Equal(7, block.readUI16());
                Assert.Equal('*', block.findNextChar());
                block.readCharacter();
                Assert.False(block.findNext());
            }
            Assert.Equal("end", l.readOptionalId());
            Assert.False(l.findNext());
            Assert.Equal(0u, l.status);
        }

        [Fact]
        public void ClosingABlockSkipsItsRestAndKeepsItsErrorsUnlessAsked()
        {
            plfile_load l = new plfile_load_string("{ x { \"}\" } 70000 } { y } next");
            using (plfile_load first = l.startBlock(false))
            {
                first.readId();
                first.startBlock(false).Close();
                Assert.Equal(0, first.readUI16());
                Assert.Equal(1u, first.status & 1);
                Assert.Equal(0u, l.status);
            }
            using (plfile_load second = l.startBlock(true))
            {
                second.readString();
                Assert.Equal(1u, l.status & 1);
                Assert.Contains("A string was expected", l.errorText);
            }
            Assert.Equal("next", l.readId());

            plfile_load broken = new plfile_load_string("{ \"open");
            broken.startBlock(false).Close();
            Assert.Equal(0u, broken.status);
            Assert.Equal(0u, broken.readUI32());
            Assert.Equal(1u, broken.status & 1);
        }
    }
}
