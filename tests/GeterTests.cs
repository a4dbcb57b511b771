/*
 * Drives Geter through one house. Add inserts or updates by GeterID, and GeterForHouse lists that
 * house's geters of the default type. Cancel takes a geter off that list, and LastestGeterID
 * answers with the newest id.
 */
using System;
using System.Data;
using System.Linq;
using Selnotec.Validate;
using Xunit;
using static Security.Tests.Helpers;

namespace Security.Tests
{
    public class GeterTests
    {
        /// <summary>Add or update, cancel, list a house's geters and its latest id.</summary>
        [Fact]
        public void AddCancelListAndLatest()
        {
            Geter picker = new Geter { GeterID = "G01", GeterName = "Picker", HouseCode = "H1" };
            Assert.True(picker.Add());
            picker.GeterName = "Renamed";
            // A second Add with an existing GeterID returns false and updates the row, as the
            // renamed name read back below shows.
            Assert.False(picker.Add());
            new Geter { GeterID = "G02", GeterName = "Packer", HouseCode = "H1", GeterType = Geter.GeterTypeEnum.pack }.Add();
            new Geter { GeterID = "G03", GeterName = "Picker3", HouseCode = "H1" }.Add();

            // G02 is of the pack type and is not listed, so only default-type geters appear, in id
            // order.
            DataTable pickers = new Geter { HouseCode = "H1" }.GeterForHouse();
            Assert.Equal(new[] { "G01", "G03" }, Column(pickers, "GeterID"));
            Assert.Equal("Renamed", pickers.Rows[0]["GeterName"]);
            new Geter { GeterID = "G03" }.Cancel();
            Assert.Equal(1, new Geter { HouseCode = "H1" }.GeterForHouse().Rows.Count);

            // The cancelled G03 still counts as latest. A house with none gives an empty string,
            // and a missing HouseCode throws Exception.
            Assert.Equal("G03", new Geter { HouseCode = "H1" }.LastestGeterID());
            Assert.Equal("", new Geter { HouseCode = "H2" }.LastestGeterID());
            Assert.Throws<Exception>(() => new Geter().LastestGeterID());
        }
    }
}
