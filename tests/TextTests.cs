/*
 * Checks that texts are looked up through the simulator's culture list with a marker for missing
 * keys, how the window title is made and how one view setting is stored in the configuration.
 */
using System.Collections.Generic;
using System.Globalization;
using Xunit;

namespace plcsim.tests
{
    public class TextTests
    {
        [Fact]
        public void TextsComeFromTheFirstCultureThatHasThemElseAMarker()
        {
            TestSim sim = new TestSim();
            sim.Cultures = new List<CultureInfo> { new CultureInfo("sv-SE"), CultureInfo.InvariantCulture };
            Assert.Equal("Program", sim.Lng.GetString("Program"));
            Assert.Equal("Unknown datatype real.", string.Format(sim.Lng["Err_LoadMissingDatatype"], "real"));
            // A missing key gives the key wrapped in <<< and @plcsim>>>.
            Assert.Equal("<<<NoSuchText@plcsim>>>", sim.Lng.GetString("NoSuchText"));

            sim.Cultures = new List<CultureInfo> { new CultureInfo("sv-SE") };
            // With sv-SE alone, Program becomes a marker, so the earlier hit came from the
            // invariant culture.
            Assert.Equal("<<<Program@plcsim>>>", sim.Lng.GetString("Program"));
        }

        [Fact]
        public void WindowTitleShowsFileAndCreator()
        {
            TestSim sim = new TestSim();
            Assert.Equal("PLC simulator", sim.WindowTitle);
            sim.FileName = "belt.lwplc";
            sim.OriginalCreatorName = "Eva";
            // The file name and creator are added only after the plain title, as " - file
            // (creator)".
            Assert.Equal("PLC simulator - belt.lwplc (Eva)", sim.WindowTitle);
        }

        [Fact]
        public void ShowingPhysicalIONamesIsStoredAsOneOrZero()
        {
            TestSim sim = new TestSim();
            sim.DisplayPhysicalIONamePrg = false;
            // TestSim records SetConfigString calls in Config, so the stored value can be read
            // there: false is stored as 0 and true as 1.
            Assert.Equal("0", sim.Config["PLCSIM_ViewPhysicalIONames"]);
            sim.DisplayPhysicalIONamePrg = true;
            Assert.Equal("1", sim.Config["PLCSIM_ViewPhysicalIONames"]);
        }
    }
}
